<%@ Page Title="Manage users" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.remove_user" ClientIDMode="Predictable" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <script type="text/javascript" src="js/pwd.js"></script>
    <h2>Manage users</h2>
    <asp:Label ID="Msg" runat="server"></asp:Label>
    <table>
        <tr>
            <td>User</td>
            <td>
                <asp:DropDownList ID="ddl_user" runat="server" ClientIDMode="Predictable" DataTextField="UserName" DataValueField="UserName"
                    AutoPostBack="true" OnSelectedIndexChanged="ddl_user_SelectedIndexChanged"></asp:DropDownList>
                <asp:Button ID="btn_remove_user" runat="server" Text="Remove user" CausesValidation="false"
                    OnClientClick="return confirm('Remove the selected user?');" OnClick="btn_remove_user_Click" />
            </td>
        </tr>
        <tr>
            <td>New password</td>
            <td>
                <asp:TextBox ID="PasswordTextbox" runat="server" ClientIDMode="Predictable" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                <asp:HiddenField ID="txt_hidden" runat="server" ClientIDMode="Predictable" />
                <asp:RequiredFieldValidator ID="PasswordRequiredValidator" runat="server" ControlToValidate="PasswordTextbox"
                    ErrorMessage="Enter the new password" Display="Dynamic" ValidationGroup="pwd">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Confirm password</td>
            <td>
                <asp:TextBox ID="PasswordConfirmTextbox" runat="server" ClientIDMode="Predictable" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                <asp:HiddenField ID="hid_validate" runat="server" ClientIDMode="Predictable" />
                <asp:RequiredFieldValidator ID="PasswordConfirmRequiredValidator" runat="server" ControlToValidate="PasswordConfirmTextbox"
                    ErrorMessage="Confirm the new password" Display="Dynamic" ValidationGroup="pwd">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:Button ID="Button1" runat="server" Text="Change password" ValidationGroup="pwd" OnClick="Button1_Click"
                    OnClientClick="PwdEncrypt('ContentPlaceHolder1_PasswordTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_txt_hidden');PwdEncrypt('ContentPlaceHolder1_PasswordConfirmTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_hid_validate');" />
                <asp:Button ID="btn_change_pwd" runat="server" Text="Reset password" ValidationGroup="pwd" OnClick="btn_change_pwd_Click"
                    OnClientClick="PwdEncrypt('ContentPlaceHolder1_PasswordTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_txt_hidden');PwdEncrypt('ContentPlaceHolder1_PasswordConfirmTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_hid_validate');" />
            </td>
        </tr>
    </table>
    <asp:ValidationSummary ID="vs_pwd" runat="server" ValidationGroup="pwd" />
    <asp:Label ID="lbl_msg" runat="server"></asp:Label>
</asp:Content>
