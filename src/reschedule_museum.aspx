<%@ Page Title="Reschedule visits (museum)" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.reschedule_museum" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Reschedule visits (museum)</h2>
    <cc1:ModalPopupExtender ID="mdl_info" runat="server" TargetControlID="btnShowPopup" PopupControlID="pnl_mdl" BackgroundCssClass="modalBackground" CancelControlID="btn_cancel" />
    <asp:Panel ID="pnl_mdl" runat="server" BorderStyle="Solid" BorderWidth="1px" style="padding:10px;">
        <h3>New date and slot for the selected visits</h3>
        <table>
            <tr>
                <td>New visit date (dd/mm/yyyy)</td>
                <td>
                    <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px" AutoPostBack="true" OnTextChanged="txt_visit_date_TextChanged"></asp:TextBox>
                    <asp:Image ID="cal_Image2" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                    <cc1:CalendarExtender ID="Calendarextender1" runat="server" TargetControlID="txt_visit_date" PopupButtonID="cal_Image2" Format="dd/MM/yyyy" />
                    <asp:RequiredFieldValidator ID="Req_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the new visit date" Text="*" ValidationGroup="reschedule"></asp:RequiredFieldValidator>
                    <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$" ValidationGroup="reschedule"></asp:RegularExpressionValidator>
                </td>
            </tr>
            <tr>
                <td>Slot</td>
                <td>
                    <asp:DropDownList ID="ddl_slot" runat="server"></asp:DropDownList>
                    <asp:RequiredFieldValidator ID="Req_ddl_Pstate" runat="server" ControlToValidate="ddl_slot" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select an available slot" Text="*" ValidationGroup="reschedule"></asp:RequiredFieldValidator>
                </td>
            </tr>
            <tr>
                <td></td>
                <td>
                    <asp:HiddenField ID="hid_reg_no" runat="server" />
                    <asp:HiddenField ID="hid_email" runat="server" />
                    <asp:HiddenField ID="hid_mob_no" runat="server" />
                    <asp:Button ID="btn_cancel" runat="server" Text="Close" CausesValidation="false" />
                    <asp:Button ID="btn_reschedule" runat="server" Text="Reschedule" ValidationGroup="reschedule" OnClick="btn_reschedule_Click" />
                </td>
            </tr>
        </table>
        <asp:ValidationSummary ID="vs_reschedule" runat="server" ValidationGroup="reschedule" />
    </asp:Panel>
    <asp:Button ID="btnShowPopup" runat="server" Text="" CausesValidation="false" style="display:none" />
    <div id="div_info" runat="server">Pick a visit date to list its approved requests, tick the ones to move and press Continue.</div>
    <asp:Panel ID="pnl_info" runat="server">
        <table>
            <tr>
                <td>Visit date (dd/mm/yyyy)</td>
                <td>
                    <asp:TextBox ID="txt_dob" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                    <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                    <cc1:CalendarExtender ID="calendarButtonExtender" runat="server" TargetControlID="txt_dob" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                    <asp:RequiredFieldValidator ID="Req_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the visit date" Text="*" ValidationGroup="search"></asp:RequiredFieldValidator>
                    <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="Req_txt_dob" />
                    <asp:RegularExpressionValidator ID="reg_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$" ValidationGroup="search"></asp:RegularExpressionValidator>
                    <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender3" runat="server" TargetControlID="reg_txt_dob" />
                </td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="btn_search" runat="server" Text="Search" ValidationGroup="search" OnClick="btn_search_Click" /></td>
            </tr>
        </table>
    </asp:Panel>
    <div id="div_grid" runat="server" visible="false">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Select">
                    <ItemTemplate>
                        <asp:CheckBox ID="chk_tentative" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Registration No.">
                    <ItemTemplate>
                        <asp:Label ID="lbl_reg_no" runat="server" Text='<%# Eval("registration_no") %>'></asp:Label>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="Name" DataField="name" />
                <asp:TemplateField HeaderText="E-mail">
                    <ItemTemplate>
                        <asp:Label ID="lbl_email" runat="server" Text='<%# Eval("email") %>'></asp:Label>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="Visit Date" DataField="slot_dt" />
                <asp:BoundField HeaderText="Slot" DataField="slot_nm" />
                <asp:TemplateField HeaderText="Mobile">
                    <ItemTemplate>
                        <asp:Label ID="lbl_mob_no" runat="server" Text='<%# Eval("mobile") %>'></asp:Label>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Button ID="btn_continue" runat="server" Text="Continue" CausesValidation="false" OnClick="btn_continue_Click" /></p>
    </div>
</asp:Content>
