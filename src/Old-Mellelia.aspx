<%@ Page Title="Request status report (main visit)" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.Old_Mellelia" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<script type="text/javascript">
    function printArea(id) {
        var w = window.open('', 'print');
        w.document.write('<html><head><title>Report</title></head><body>' + document.getElementById(id).innerHTML + '</body></html>');
        w.document.close();
        w.print();
        w.close();
    }
</script>
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Request status report (main visit): totals for a range of visit dates</h2>
    <div id="div_print" runat="server" visible="false">
        <input type="button" value="Print" onclick="printArea('print_area');" />
    </div>
    <div id="div_info" runat="server">Enter the range of visit dates and press Submit.</div>
    <table id="tbl_search" runat="server">
        <tr>
            <td>Date of visit from (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_doa_frm" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc1:CalendarExtender ID="calendarButtonExtender" runat="server" TargetControlID="txt_doa_frm" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_doa_frm" runat="server" ControlToValidate="txt_doa_frm" Display="Dynamic" ErrorMessage="Enter the from date" Text="*"></asp:RequiredFieldValidator>
                <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="Req_txt_doa_frm" />
                <asp:RegularExpressionValidator ID="REV_txt_doa_frm" runat="server" ControlToValidate="txt_doa_frm" Display="Dynamic" ErrorMessage="Enter the from date as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
                <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender3" runat="server" TargetControlID="REV_txt_doa_frm" />
            </td>
        </tr>
        <tr>
            <td>Date of visit to (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_doa_to" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_Image4" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc1:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txt_doa_to" PopupButtonID="cal_Image4" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_doa_to" runat="server" ControlToValidate="txt_doa_to" Display="Dynamic" ErrorMessage="Enter the to date" Text="*"></asp:RequiredFieldValidator>
                <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="Req_txt_doa_to" />
                <asp:RegularExpressionValidator ID="Reg_txt_doa_to" runat="server" ControlToValidate="txt_doa_to" Display="Dynamic" ErrorMessage="Enter the to date as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
                <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender4" runat="server" TargetControlID="Reg_txt_doa_to" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_Submit" runat="server" Text="Submit" OnClick="btn_Submit_Click" /></td>
        </tr>
    </table>
    <asp:ValidationSummary ID="vs_search" runat="server" />
    <div id="print_area">
        <div id="div_mellelia" runat="server"></div>
    </div>
</asp:Content>
