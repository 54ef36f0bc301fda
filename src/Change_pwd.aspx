<%@ Page Title="Change password" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.Change_pwd" ClientIDMode="Predictable" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <script type="text/javascript" src="js/pwd.js"></script>
    <h2>Change password</h2>
    <div id="div_chgpwd" runat="server">
        <table>
            <tr>
                <td>User name</td>
                <td>
                    <asp:Label ID="lbl_user_name" runat="server"></asp:Label>
                    <asp:HiddenField ID="hid_user" runat="server" ClientIDMode="Predictable" />
                </td>
            </tr>
            <tr>
                <td>Old password</td>
                <td>
                    <asp:TextBox ID="txt_old_pwd" runat="server" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                    <asp:HiddenField ID="txt_old_hidden" runat="server" ClientIDMode="Predictable" />
                    <asp:RequiredFieldValidator ID="Req_txt_old_pwd" runat="server" ControlToValidate="txt_old_pwd"
                        ErrorMessage="Enter the old password" Display="Dynamic" ValidationGroup="chgpwd">*</asp:RequiredFieldValidator>
                </td>
            </tr>
            <tr>
                <td>New password</td>
                <td>
                    <asp:TextBox ID="txt_new_pwd" runat="server" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                    <asp:HiddenField ID="txt_hidden" runat="server" ClientIDMode="Predictable" />
                    <asp:RequiredFieldValidator ID="Req_txt_new_pwd" runat="server" ControlToValidate="txt_new_pwd"
                        ErrorMessage="Enter the new password" Display="Dynamic" ValidationGroup="chgpwd">*</asp:RequiredFieldValidator>
                </td>
            </tr>
            <tr>
                <td>Retype new password</td>
                <td>
                    <asp:TextBox ID="txt_re_pwd" runat="server" ClientIDMode="Predictable" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                    <asp:HiddenField ID="hid_pwd_complexity" runat="server" ClientIDMode="Predictable" />
                    <asp:HiddenField ID="hid_validate" runat="server" ClientIDMode="Predictable" />
                    <asp:RequiredFieldValidator ID="Req_txt_re_pwd" runat="server" ControlToValidate="txt_re_pwd"
                        ErrorMessage="Retype the new password" Display="Dynamic" ValidationGroup="chgpwd">*</asp:RequiredFieldValidator>
                </td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="btn_Change" runat="server" Text="Change password" ValidationGroup="chgpwd" OnClick="btn_Change_Click" /></td>
            </tr>
        </table>
        <p>The password must have at least 8 characters with a letter, a digit and a special character.</p>
        <asp:ValidationSummary ID="vs_chgpwd" runat="server" ValidationGroup="chgpwd" />
        <asp:Label ID="lbl_msg" runat="server"></asp:Label>
    </div>
</asp:Content>
