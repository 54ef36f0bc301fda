<%@ Page Language="C#" AutoEventWireup="true" Inherits="lansavia.sms_test" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SMS test</title>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>SMS test</h2>
    <table>
        <tr>
            <td>Mobile no.</td>
            <td>
                <asp:TextBox ID="txtPhone" runat="server" MaxLength="10"></asp:TextBox>
                <asp:RequiredFieldValidator ID="req_txtPhone" runat="server" ControlToValidate="txtPhone"
                    ErrorMessage="Enter the mobile no." Display="Dynamic">Enter the mobile no.</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txtPhone" runat="server" ControlToValidate="txtPhone"
                    ValidationExpression="^\d{10}$" ErrorMessage="Enter a 10-digit mobile no." Display="Dynamic">Enter a 10-digit mobile no.</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Message</td>
            <td>
                <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="4" Columns="40"></asp:TextBox>
                <asp:RequiredFieldValidator ID="req_txtMessage" runat="server" ControlToValidate="txtMessage"
                    ErrorMessage="Enter the message" Display="Dynamic">Enter the message</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnSend" runat="server" Text="Send" OnClick="btnSend_Click" /></td>
        </tr>
    </table>
    <asp:Label ID="Label1" runat="server"></asp:Label>
    </form>
</body>
</html>
