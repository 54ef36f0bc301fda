<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.tst" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Payment gateway test</title>
</head>
<body>
    <form id="form1" runat="server">
    <h2>Payment gateway test</h2>
    <asp:Button ID="Button1" runat="server" Text="Send test payment" OnClick="Button1_Click" />
    <div id="div_status" runat="server"></div>
    </form>
</body>
</html>
