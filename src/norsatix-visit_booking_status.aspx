<%@ Page Title="Book a visit for a visitor" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.lansavia_booking_status_admin" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Book a visit for a visitor</h2>
    <cc1:ModalPopupExtender ID="mdlMessageBox" runat="server" TargetControlID="btnShowMessagePopup" PopupControlID="pnlMessagePopUp" BackgroundCssClass="modalBackground" />
    <asp:Panel ID="pnlMessagePopUp" runat="server" BorderStyle="Solid" BorderWidth="1px">
        <p><asp:Label ID="lblAlertMessage" runat="server"></asp:Label></p>
        <p>
            <asp:Button ID="btnYes" runat="server" Text="Yes" CausesValidation="false" OnClick="btnYes_Click" />
            <asp:Button ID="btnNo" runat="server" Text="No" CausesValidation="false" OnClick="btnNo_Click" />
        </p>
    </asp:Panel>
    <asp:Button ID="btnShowMessagePopup" runat="server" Text="Show" CausesValidation="false" style="display:none" />
    <table>
        <tr>
            <td>Type of group</td>
            <td>
                <asp:RadioButtonList ID="rd_grp_typ" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="F" Selected="True">Family</asp:ListItem>
                    <asp:ListItem Value="S">Other group</asp:ListItem>
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td>Date of visit (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px" AutoPostBack="true" OnTextChanged="txt_visit_date_TextChanged"></asp:TextBox>
                <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc1:CalendarExtender ID="calendarButtonExtender" runat="server" TargetControlID="txt_visit_date" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date of visit"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date of visit as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Time of visit</td>
            <td>
                <asp:DropDownList ID="ddl_slot" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_slot_SelectedIndexChanged"></asp:DropDownList>
                <asp:RequiredFieldValidator ID="Req_ddl_Pstate" runat="server" ControlToValidate="ddl_slot" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select an available time"></asp:RequiredFieldValidator>
                <asp:Label ID="lbl_slot_status" runat="server"></asp:Label>
            </td>
        </tr>
        <tr>
            <td>Adults accompanying the visitor</td>
            <td>
                <asp:TextBox ID="txt_accompanied_person" runat="server" MaxLength="3" Width="50px" Text="0"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_accompanied_person" runat="server" ControlToValidate="txt_accompanied_person" Display="Dynamic" ErrorMessage="Enter the number of adults"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="Reg_txt_accompanied_person" runat="server" ControlToValidate="txt_accompanied_person" Display="Dynamic" ErrorMessage="Enter the number of adults in digits" ValidationExpression="^[0-9]{1,3}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Children accompanying the visitor</td>
            <td>
                <asp:TextBox ID="txt_children" runat="server" MaxLength="3" Width="50px" Text="0"></asp:TextBox>
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_children" Display="Dynamic" ErrorMessage="Enter the number of children"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txt_children" Display="Dynamic" ErrorMessage="Enter the number of children in digits" ValidationExpression="^[0-9]{1,3}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td colspan="2"><asp:Label ID="lbl_status" runat="server" ForeColor="Red"></asp:Label></td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_next" runat="server" Text="Next" OnClick="btn_next_Click" /></td>
        </tr>
    </table>
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowMessageBox="true" ShowSummary="false" />
</asp:Content>
