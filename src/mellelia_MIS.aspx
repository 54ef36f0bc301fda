<%@ Page Title="Slot wise report" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_MIS" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Slot wise report</h2>
    <div id="div_info" runat="server">Choose the visit and the date of visit, and press Submit.</div>
    <table>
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
            <td>Date of visit (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_visit_date" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <cc1:CalendarExtender ID="cal_ext_visit_date" runat="server" TargetControlID="txt_visit_date" PopupButtonID="cal_visit_date" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date of visit" Text="*"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="REV_txt_visit_date" runat="server" ControlToValidate="txt_visit_date" Display="Dynamic" ErrorMessage="Enter the date of visit as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" /></td>
        </tr>
    </table>
    <asp:ValidationSummary ID="vs_search" runat="server" />
    <p><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></p>
    <div id="div_grid" runat="server" visible="false">
        <h3><span id="spn_lbl" runat="server"></span></h3>
        <asp:GridView ID="grd_mellelia" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="div_grid_RowDataBound">
            <Columns>
                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                <asp:TemplateField HeaderText="Slot">
                    <ItemTemplate>
                        <asp:HyperLink ID="lnk_slot" runat="server" NavigateUrl='<%# "mellelia_mis_detail.aspx?slot_id=" + Eval("slot_id_type") %>' Text='<%# Eval("slot_nm") %>'></asp:HyperLink>
                    </ItemTemplate>
                    <FooterTemplate>Total</FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Approved Requests">
                    <ItemTemplate><%# Eval("cnt_requested") %></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbl_cnt_requested" runat="server"></asp:Label></FooterTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Approved Visitors">
                    <ItemTemplate><%# Eval("cnt_total_requested") %></ItemTemplate>
                    <FooterTemplate><asp:Label ID="lbl_cnt_requested_total" runat="server"></asp:Label></FooterTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
