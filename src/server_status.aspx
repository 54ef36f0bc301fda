<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.server_status" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Server status</title>
</head>
<body>
    <form id="form1" runat="server">
    <h2>Server status</h2>
    <table>
        <tr>
            <td>Application server time</td>
            <td><asp:Label ID="lbl_app_server" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Database server time</td>
            <td><asp:Label ID="lbl_db_server" runat="server"></asp:Label></td>
        </tr>
    </table>
    </form>
</body>
</html>
