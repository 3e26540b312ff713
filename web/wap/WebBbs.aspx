<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.DotNet.wap.WebBbs" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>论坛 WAP</title></head>
<body>
<mobile:Form id="wapContent" runat="server">
	<mobile:TextView id="TextContent" runat="server" />
	<mobile:Link id="LinkReturn" runat="server" Text="返回" />
</mobile:Form>
</body>
</html>
