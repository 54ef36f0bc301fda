<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_visit_pay_date_wise_collection1" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Registration charges collected, by date of payment (main visit, all payment modes)</title>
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
<form id="form2" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>Registration charges collected, by date of payment (main visit, all payment modes)</h2>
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
            <asp:Repeater ID="mellelia1" runat="server" OnItemDataBound="mellelia1_ItemDataBound">
                <HeaderTemplate>
                    <table border="1" cellpadding="3" cellspacing="0">
                        <tr>
                            <th rowspan="2">Sr. No.</th>
                            <th rowspan="2">Payment Date</th>
                            <th colspan="2">Online</th>
                            <th colspan="2">Manual</th>
                            <th colspan="2">Total</th>
                        </tr>
                        <tr>
                            <th>Visitors</th><th>Amount (Rs.)</th>
                            <th>Visitors</th><th>Amount (Rs.)</th>
                            <th>Visitors</th><th>Amount (Rs.)</th>
                        </tr>
                </HeaderTemplate>
                <ItemTemplate>
                        <tr>
                            <td><%# Eval("srno") %></td>
                            <td><%# Eval("payment_date") %></td>
                            <td><%# Eval("VisitorElectronic") %></td>
                            <td><%# Eval("Electronic") %></td>
                            <td><%# Eval("VisitorManual") %></td>
                            <td><%# Eval("Manual") %></td>
                            <td><%# Eval("TotalVisitor") %></td>
                            <td><%# Eval("TotalAmt") %></td>
                        </tr>
                </ItemTemplate>
                <FooterTemplate>
                        <tr>
                            <th colspan="2">Total</th>
                            <th><asp:Label ID="lblVisitorOnlineFooter" runat="server"></asp:Label></th>
                            <th><asp:Label ID="lblOnlineFooter" runat="server"></asp:Label></th>
                            <th><asp:Label ID="lblVisitorManualFooter" runat="server"></asp:Label></th>
                            <th><asp:Label ID="lblOfflineFooter" runat="server"></asp:Label></th>
                            <th><asp:Label ID="lblTotalVisitorFooter" runat="server"></asp:Label></th>
                            <th><asp:Label ID="lblTotalAmountFooter" runat="server"></asp:Label></th>
                        </tr>
                    </table>
                </FooterTemplate>
            </asp:Repeater>
        </div>
    </div>
    <div id="divprint" runat="server" visible="false">
        <input type="button" value="Print" onclick="printArea('print_area');" />
    </div>
</form>
</body>
</html>
