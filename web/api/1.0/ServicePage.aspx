<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.Api.Web.ServicePage" %>
