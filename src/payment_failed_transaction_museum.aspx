<%@ Page Title="Failed card transaction (museum)" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.payment_failed_transaction_museum" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>Record a card payment whose terminal response was lost (museum)</h2>
    <div id="div_search" runat="server">
        <table>
            <tr>
                <td>Registration No.</td>
                <td>
                    <asp:TextBox ID="txt_reg_no" runat="server" MaxLength="20"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="Req_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Enter the registration No." Text="*" ValidationGroup="search"></asp:RequiredFieldValidator>
                    <asp:RegularExpressionValidator ID="Reg_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Registration No. may hold letters, digits and /" Text="*" ValidationExpression="^[A-Za-z0-9/]{1,20}$" ValidationGroup="search"></asp:RegularExpressionValidator>
                    <cc1:ValidatorCalloutExtender ID="Val_txt_Paddress1" runat="server" TargetControlID="Reg_txt_reg_no" />
                </td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="btn_search" runat="server" Text="Search" ValidationGroup="search" OnClick="btn_search_Click" /></td>
            </tr>
        </table>
    </div>
    <div id="div_submit" runat="server" visible="false">
        <table>
            <tr>
                <td>Registration No.</td>
                <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
            </tr>
            <tr>
                <td>RRN (from the terminal slip)</td>
                <td>
                    <asp:TextBox ID="txt_rrn" runat="server" MaxLength="20"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="Req_txt_rrn" runat="server" ControlToValidate="txt_rrn" Display="Dynamic" ErrorMessage="Enter the RRN" Text="*" ValidationGroup="submit"></asp:RequiredFieldValidator>
                    <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txt_rrn" Display="Dynamic" ErrorMessage="RRN may hold digits only" Text="*" ValidationExpression="^[0-9]{6,20}$" ValidationGroup="submit"></asp:RegularExpressionValidator>
                    <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="RegularExpressionValidator1" />
                </td>
            </tr>
            <tr>
                <td>Amount (Rs.)</td>
                <td>
                    <asp:TextBox ID="txt_amount" runat="server" MaxLength="9"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="Req_txt_amount" runat="server" ControlToValidate="txt_amount" Display="Dynamic" ErrorMessage="Enter the amount" Text="*" ValidationGroup="submit"></asp:RequiredFieldValidator>
                    <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txt_amount" Display="Dynamic" ErrorMessage="Enter the amount in rupees" Text="*" ValidationExpression="^[0-9]{1,6}(\.[0-9]{1,2})?$" ValidationGroup="submit"></asp:RegularExpressionValidator>
                    <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="RegularExpressionValidator2" />
                </td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="btn_submit" runat="server" Text="Submit" ValidationGroup="submit" OnClick="btn_submit_Click" /></td>
            </tr>
        </table>
    </div>
    <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
</asp:Content>
