<%@ Page Title="Clear waiting list" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.clear_waiting" %>
<%@ Register Assembly="AjaxControlToolkitPlus" Namespace="AjaxControlToolkitPlus" TagPrefix="cc2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Clear waiting list (main visit)</h2>
    <div id="div_info" runat="server">Pick a visit date to list its paid waiting-list requests, then approve them up to the day's capacity.</div>
    <table>
        <tr>
            <td>Visit date (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc2:CalendarExtenderPlus ID="CEPlus" runat="server" TargetControlID="txt_visit_date" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the visit date" Text="*"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_search" runat="server" Text="Show waiting list" OnClick="btn_search_Click" /></td>
        </tr>
    </table>
    <asp:ValidationSummary ID="vs_search" runat="server" />
    <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
    <div id="div_grid" runat="server" visible="false">
        <p><asp:Button ID="btn_clear_waiting" runat="server" Text="Approve waiting list" OnClick="btn_clear_waiting_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                <asp:BoundField HeaderText="Approved (slot/day)" DataField="visitor_accepted" />
                <asp:BoundField HeaderText="Waiting No." DataField="waiting_no" />
                <asp:BoundField HeaderText="Registration No." DataField="registration_no" />
                <asp:BoundField HeaderText="Name" DataField="name" />
                <asp:BoundField HeaderText="E-mail" DataField="email" />
                <asp:BoundField HeaderText="Visit Date" DataField="visit_date" />
                <asp:BoundField HeaderText="Slot" DataField="slot_info" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
