<%@ Page Title="Request status" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_status_admin" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2><asp:Label ID="lbl_header" runat="server" Text="Status of a visit request"></asp:Label></h2>
    <div id="div_head" runat="server">
        <div id="div_main" runat="server">
            <table>
                <tr>
                    <td>Registration No.</td>
                    <td>
                        <asp:TextBox ID="txt_reg_no" runat="server" MaxLength="20"></asp:TextBox>
                        <asp:RequiredFieldValidator ID="Req_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Enter the registration No." Text="*"></asp:RequiredFieldValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="Req_txt_reg_no" />
                        <asp:RegularExpressionValidator ID="Reg_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Registration No. may hold letters, digits and /" Text="*" ValidationExpression="^[A-Za-z0-9/]{1,20}$"></asp:RegularExpressionValidator>
                        <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender16" runat="server" TargetControlID="Reg_txt_reg_no" />
                    </td>
                </tr>
                <tr>
                    <td>Visit type</td>
                    <td>
                        <asp:DropDownList ID="ddl_visit_type" runat="server">
                            <asp:ListItem Value="V" Text="Main visit"></asp:ListItem>
                            <asp:ListItem Value="M" Text="Museum"></asp:ListItem>
                        </asp:DropDownList>
                    </td>
                </tr>
                <tr>
                    <td></td>
                    <td>
                        <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label><br />
                        <asp:Button ID="btn_submit" runat="server" Text="Show status" OnClick="btn_submit_Click" />
                    </td>
                </tr>
            </table>
        </div>
        <div id="div_status" runat="server" visible="false">
            <table border="1" cellpadding="3" cellspacing="0">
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
                    <td>Status</td>
                    <td><asp:Label ID="lbl_status" runat="server"></asp:Label><div id="div_current_status" runat="server"></div></td>
                </tr>
            </table>
            <div id="div_cancel" runat="server">
                <p>
                    <asp:LinkButton ID="lnk_permision" runat="server" CausesValidation="false" Text="Print permission letter"></asp:LinkButton>
                </p>
                <p>
                    <asp:Button ID="btn_cancel" runat="server" Text="Cancel this visit" CausesValidation="false" OnClick="btn_cancel_Click" />
                </p>
            </div>
        </div>
    </div>
    <div id="div_msg" runat="server" visible="false">
        <p><span id="spn_msg" runat="server"></span></p>
    </div>
</asp:Content>
