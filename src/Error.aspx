<%@ Page Language="C#" AutoEventWireup="true" Inherits="ZALVALIN.Error" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Error</title>
</head>
<body>
    <form id="form1" runat="server">
    <h2>Error</h2>
    <p><asp:Label ID="lbl_msg" runat="server" Text="You are not allowed to open this page."></asp:Label></p>
    <p><asp:LinkButton ID="link_home" runat="server" OnClick="link_home_Click">Sign in</asp:LinkButton></p>
    </form>
</body>
</html>
