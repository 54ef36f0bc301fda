<%@ Page Title="Open visit dates" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.WebForm1" %>
<%@ Register Assembly="AjaxControlToolkitPlus" Namespace="AjaxControlToolkitPlus" TagPrefix="ccp" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Open a day of visit slots</h2>
    <p>Fill one date: 15 half-hour slots from 09:00 to 16:00 are created for it.</p>
    <table>
        <tr>
            <td>Main visit date (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <ccp:CalendarExtenderPlus ID="CEPlus" runat="server" TargetControlID="txt_visit_date" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Museum visit date (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date_museum" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="Image1_museum" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <ccp:CalendarExtenderPlus ID="CalendarExtenderPlus1" runat="server" TargetControlID="txt_visit_date_museum" PopupButtonID="Image1_museum" Format="dd/MM/yyyy" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txt_visit_date_museum" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Garden visit date (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date_garden" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="Image1_garden" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <ccp:CalendarExtenderPlus ID="CalendarExtenderPlus2" runat="server" TargetControlID="txt_visit_date_garden" PopupButtonID="Image1_garden" Format="dd/MM/yyyy" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txt_visit_date_garden" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" /></td>
        </tr>
    </table>
    <p><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></p>
</asp:Content>
