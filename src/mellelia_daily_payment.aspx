<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_daily_payment" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Date wise payment report (main visit)</title>
<script type="text/javascript">
    function printArea(id) {
        var w = window.open('', 'print');
        w.document.write('<html><head><title>Report</title></head><body>' + document.getElementById(id).innerHTML + '</body></html>');
        w.document.close();
        w.print();
        w.close();
    }
</script>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>Date wise payment report (main visit)</h2>
    <div id="div_info" runat="server">Enter the range of payment dates and press Submit.</div>
    <table id="tbl_search" runat="server">
        <tr>
            <td>Payment date from (dd/mm/yyyy)</td>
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
            <td>Payment date to (dd/mm/yyyy)</td>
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
        <div id="div_mellelia" runat="server" visible="false">
            <h3><asp:Label ID="lblHeader" runat="server"></asp:Label></h3>
            <asp:GridView ID="grdReport" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="grdReport_RowDataBound">
                <Columns>
                    <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                    <asp:BoundField HeaderText="Payment Date" DataField="payment_date" FooterText="Total" />
                    <asp:TemplateField HeaderText="Adults">
                        <ItemTemplate><%# Eval("adult") %></ItemTemplate>
                        <FooterTemplate><asp:Label ID="lbladultFooter" runat="server"></asp:Label></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Children">
                        <ItemTemplate><%# Eval("children") %></ItemTemplate>
                        <FooterTemplate><asp:Label ID="lblchildrenFooter" runat="server"></asp:Label></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Total Persons">
                        <ItemTemplate><%# Eval("total_person") %></ItemTemplate>
                        <FooterTemplate><asp:Label ID="lblTotalPersonFooter" runat="server"></asp:Label></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Amount Received (Rs.)">
                        <ItemTemplate><%# Eval("amount") %></ItemTemplate>
                        <FooterTemplate><asp:Label ID="lblAmtReceivedFooter" runat="server"></asp:Label></FooterTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>
    </div>
    <div id="divprint" runat="server" visible="false">
        <input type="button" value="Print" onclick="printArea('print_area');" />
    </div>
</form>
</body>
</html>
