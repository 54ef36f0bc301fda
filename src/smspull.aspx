<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.smspull" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SMS pull</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
