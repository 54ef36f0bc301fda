<%@ Page Title="Status of a request" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.rb_status" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <div id="div_head" runat="server">
        <h2><asp:Label ID="lbl_header" runat="server" Text="Status of your visit request"></asp:Label></h2>
        <div id="div_main" runat="server">
            <table>
                <tr>
                    <td>Registration No.</td>
                    <td>
                        <asp:TextBox ID="txt_reg_no" runat="server" MaxLength="10" Width="160px"></asp:TextBox>
                        <asp:RequiredFieldValidator ID="Req_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Enter the registration number"></asp:RequiredFieldValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="Req_txt_reg_no" />
                        <asp:RegularExpressionValidator ID="Reg_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="The registration number has 10 characters" ValidationExpression="^[A-Za-z0-9/]{10}$"></asp:RegularExpressionValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender16" runat="server" TargetControlID="Reg_txt_reg_no" />
                    </td>
                </tr>
                <tr>
                    <td>Date of birth (dd/mm/yyyy)</td>
                    <td>
                        <asp:TextBox ID="txt_dob" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                        <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                        <cc1:CalendarExtender ID="calendarButtonExtender" runat="server" TargetControlID="txt_dob" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                        <asp:RequiredFieldValidator ID="Req_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the date of birth"></asp:RequiredFieldValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="Req_txt_dob" />
                        <asp:RegularExpressionValidator ID="reg_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the date of birth as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender3" runat="server" TargetControlID="reg_txt_dob" />
                    </td>
                </tr>
                <tr>
                    <td colspan="2"><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></td>
                </tr>
                <tr>
                    <td></td>
                    <td><asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" /></td>
                </tr>
            </table>
        </div>
        <div id="div_status" runat="server" visible="false">
            <table>
                <tr>
                    <td>Registration No.</td>
                    <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Name</td>
                    <td><asp:Label ID="lbl_name" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Requested on</td>
                    <td><asp:Label ID="lbl_date" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Visit booked for</td>
                    <td><asp:Label ID="lbl_dt_book" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td><asp:Label ID="lbl_status" runat="server" Text="Status"></asp:Label></td>
                    <td><div id="div_current_status" runat="server"></div></td>
                </tr>
            </table>
            <div id="div_cancel" runat="server" visible="false">
                <p><asp:LinkButton ID="lnk_permision" runat="server" CausesValidation="false" OnClick="lnk_permision_Click">Print the permission letter</asp:LinkButton></p>
                <p><asp:Button ID="btn_cancel" runat="server" Text="Cancel this visit" CausesValidation="false" OnClick="btn_cancel_Click" /></p>
            </div>
        </div>
    </div>
    <div id="div_msg" runat="server" visible="false">
        <span id="spn_msg" runat="server"></span>
    </div>
</asp:Content>
