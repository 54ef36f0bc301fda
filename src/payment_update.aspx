<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.payment_update" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Payment update from the bank's XML file</title>
</head>
<body>
    <form id="form1" runat="server">
    <h2>Payment update from the bank's XML file</h2>
    <table>
        <tr>
            <td>XML file</td>
            <td>
                <asp:FileUpload ID="upXML" runat="server" />
                <asp:RegularExpressionValidator ID="reg_upXML" runat="server" ControlToValidate="upXML"
                    ValidationExpression="^.+\.(xml|XML)$" ErrorMessage="Only .xml files are allowed" Display="Dynamic">Only .xml files are allowed</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnSubmit" runat="server" Text="Upload and update" OnClick="btnSubmit_Click" /></td>
        </tr>
    </table>
    <asp:Label ID="lblMsg" runat="server"></asp:Label>
    <div id="div_grid" runat="server">
        <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="true" EmptyDataText="No records"></asp:GridView>
    </div>
    </form>
</body>
</html>
