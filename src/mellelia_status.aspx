<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_status" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Request status report</title>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Request status report</h2>
    <div id="div_info" runat="server">Enter the range of visit dates, choose a payment mode and a visit, and press Submit.</div>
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
            <td>Payment mode</td>
            <td>
                <asp:DropDownList ID="ddlPayMode" runat="server">
                    <asp:ListItem Value="0" Text="All"></asp:ListItem>
                    <asp:ListItem Value="E" Text="Electronic"></asp:ListItem>
                    <asp:ListItem Value="M" Text="Manual"></asp:ListItem>
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>Visit</td>
            <td>
                <asp:DropDownList ID="ddl_visit_type" runat="server">
                    <asp:ListItem Value="R" Text="Main visit"></asp:ListItem>
                    <asp:ListItem Value="M" Text="Museum"></asp:ListItem>
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_Submit" runat="server" Text="Submit" OnClick="btn_Submit_Click" /></td>
        </tr>
    </table>
    <asp:ValidationSummary ID="vs_search" runat="server" />
    <p><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></p>
    <div id="div_grid" runat="server" visible="false">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                <asp:BoundField HeaderText="Registration No." DataField="registration_no" />
                <asp:BoundField HeaderText="Name" DataField="name" />
                <asp:BoundField HeaderText="Address" DataField="address" />
                <asp:BoundField HeaderText="Slot" DataField="slot_info" />
                <asp:BoundField HeaderText="No. of Visitors" DataField="Noofvisitor" />
                <asp:BoundField HeaderText="Payment Mode" DataField="pay_mode" />
                <asp:BoundField HeaderText="Registered By" DataField="registered_by" />
                <asp:BoundField HeaderText="Payment Status" DataField="paystatus" />
                <asp:BoundField HeaderText="Approval Status" DataField="approval_status" HtmlEncode="false" />
            </Columns>
        </asp:GridView>
    </div>
</form>
</body>
</html>
