<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.DotNet.wap.wapMain" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>论坛 WAP</title></head>
<body>
<mobile:Form id="wapIndex" runat="server">
	<mobile:Label id="Label1" runat="server" Text="论坛列表" />
	<mobile:List id="ListBoard" runat="server" ItemsAsLinks="true" />
	<mobile:Label id="Label2" runat="server" Text="主题列表" />
	<mobile:List id="ListTopic" runat="server" ItemsAsLinks="true" />
	<mobile:Link id="LinkPrevPage" runat="server" Text="上一页" />
	<mobile:Link id="LinkNextPage" runat="server" Text="下一页" />
	<mobile:Link id="LinkPrev" runat="server" Text="返回上级" />
	<mobile:Link id="LinkHome" runat="server" Text="论坛首页" />
</mobile:Form>
</body>
</html>
