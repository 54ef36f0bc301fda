<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.print_permission" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Permission letter</title>
</head>
<body>
    <form id="form1" runat="server">
    <div id="div_permission" runat="server"></div>
    <div id="div_msg" runat="server" style="color:red"></div>
    <p><input type="button" value="Print" onclick="window.print();" /></p>
    </form>
</body>
</html>
