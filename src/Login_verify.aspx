<%@ Page Title="Staff sign-in" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.Login_verify" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/pwd.js"></script>
    <h2>Staff sign-in</h2>
    <table>
        <tr>
            <td>User name</td>
            <td>
                <asp:TextBox ID="txt_user" runat="server" MaxLength="256"></asp:TextBox>
                <asp:RequiredFieldValidator ID="req_user" runat="server" ControlToValidate="txt_user"
                    ErrorMessage="Enter the user name" Display="Dynamic" ValidationGroup="login">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Password</td>
            <td>
                <asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                <asp:HiddenField ID="hid_pwd" runat="server" />
                <asp:RequiredFieldValidator ID="req_pwd" runat="server" ControlToValidate="txt_pwd"
                    ErrorMessage="Enter the password" Display="Dynamic" ValidationGroup="login">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_login" runat="server" Text="Sign in" ValidationGroup="login" OnClick="btn_login_Click" /></td>
        </tr>
    </table>
    <asp:Label ID="lbl_msg" runat="server"></asp:Label>
    <p>A guide without an account: <a href="guide_registration.aspx">Guide registration</a></p>
</asp:Content>
