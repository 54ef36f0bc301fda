<%@ Page Title="Unlock user" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.unlock_password" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Unlock a locked-out user</h2>
    <table>
        <tr>
            <td>User</td>
            <td>
                <asp:DropDownList ID="ddlUser" runat="server"></asp:DropDownList>
                <asp:RequiredFieldValidator ID="req_ddlUser" runat="server" ControlToValidate="ddlUser" InitialValue="-1"
                    ErrorMessage="Select a user" Display="Dynamic" ValidationGroup="unlock">Select a user</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnUnlock" runat="server" Text="Unlock" ValidationGroup="unlock" OnClick="btnUnlock_Click" /></td>
        </tr>
    </table>
    <asp:Label ID="lblMsg" runat="server"></asp:Label>
</asp:Content>
