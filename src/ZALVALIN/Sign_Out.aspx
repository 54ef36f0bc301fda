<%@ Page Language="C#" AutoEventWireup="true" Inherits="ZALVALIN.Sign_Out" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Signed out</title>
</head>
<body>
    <form id="Form1" runat="server">
    <h2>You have signed out.</h2>
    <p><asp:LinkButton ID="lnk_main" runat="server" OnClick="lnk_main_Click">Home</asp:LinkButton></p>
    </form>
</body>
</html>
