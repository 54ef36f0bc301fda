<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.visitor_info2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Visitor information</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
