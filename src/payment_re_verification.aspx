<%@ Page Title="Payment re-verification" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.payment_re_verification" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <h2>Payment re-verification</h2>
    <table>
        <tr>
            <td>Registration no.</td>
            <td><asp:TextBox ID="txtRegNo" runat="server" MaxLength="20"></asp:TextBox></td>
        </tr>
        <tr>
            <td>Name</td>
            <td><asp:TextBox ID="txtName" runat="server" MaxLength="100"></asp:TextBox></td>
        </tr>
        <tr>
            <td>Date of birth (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txtDOB" runat="server" MaxLength="10"></asp:TextBox>
                <asp:Image ID="imgCal" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc1:CalendarExtender ID="calExtender" runat="server" TargetControlID="txtDOB" PopupButtonID="imgCal" Format="dd/MM/yyyy"></cc1:CalendarExtender>
                <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txtDOB"
                    ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/\d{4}$"
                    ErrorMessage="Enter the date as dd/mm/yyyy" Display="Dynamic" ValidationGroup="search">Enter the date as dd/mm/yyyy</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td>
                <asp:Button ID="btnSearch" runat="server" Text="Search" ValidationGroup="search" OnClick="btnSearch_Click" />
                <asp:Button ID="btnUpdateAllPending" runat="server" Text="Re-verify all pending" CausesValidation="false"
                    OnClientClick="return confirm('Re-verify every pending online payment with the bank?');" OnClick="btnUpdateAllPending_Click" />
            </td>
        </tr>
    </table>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
    <p><asp:Label ID="lbl_msg" runat="server"></asp:Label></p>
    <div id="div_status" runat="server"></div>
    <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="false" EmptyDataText="No bookings">
        <Columns>
            <asp:BoundField DataField="srno" HeaderText="Sr. no." />
            <asp:BoundField DataField="RegNo" HeaderText="Registration no." />
            <asp:BoundField DataField="name" HeaderText="Name" />
            <asp:BoundField DataField="dob" HeaderText="Date of birth" />
            <asp:BoundField DataField="visit_date" HeaderText="Visit date" />
            <asp:BoundField DataField="adult" HeaderText="Adults" />
            <asp:BoundField DataField="children" HeaderText="Children" />
            <asp:BoundField DataField="amount" HeaderText="Amount" />
            <asp:BoundField DataField="payment_status" HeaderText="Payment status" />
            <asp:TemplateField HeaderText="Verify">
                <ItemTemplate>
                    <asp:LinkButton ID="lnkGvVerify" runat="server" CausesValidation="false" Text="Verify"
                        CommandName='<%# Eval("RegNo") %>' CommandArgument='<%# Eval("amount") %>' OnClick="lnkGvVerify_Click"></asp:LinkButton>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
