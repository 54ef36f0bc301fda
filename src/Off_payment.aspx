<%@ Page Title="Counter payment" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.offline_payment" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Counter payment (main visit)</h2>
    <div id="div_info" runat="server">Search approved bookings awaiting payment at the counter by registration number or name.</div>
    <table>
        <tr>
            <td>Registration No.</td>
            <td>
                <asp:TextBox ID="txt_reg_no" runat="server" MaxLength="20"></asp:TextBox>
                <asp:RegularExpressionValidator ID="Reg_txt_reg_no" runat="server" ControlToValidate="txt_reg_no" Display="Dynamic" ErrorMessage="Registration No. may hold letters, digits and /" Text="*" ValidationExpression="^[A-Za-z0-9/]{1,20}$"></asp:RegularExpressionValidator>
                <cc1:ValidatorCalloutExtender ID="Val_txt_Paddress1" runat="server" TargetControlID="Reg_txt_reg_no" />
            </td>
        </tr>
        <tr>
            <td>Name</td>
            <td>
                <asp:TextBox ID="txt_name" runat="server" MaxLength="100"></asp:TextBox>
                <asp:RegularExpressionValidator ID="Req_txt_name" runat="server" ControlToValidate="txt_name" Display="Dynamic" ErrorMessage="Name may hold letters, spaces and dots only" Text="*" ValidationExpression="^[A-Za-z .]{1,100}$"></asp:RegularExpressionValidator>
                <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="Req_txt_name" />
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_search" runat="server" Text="Search" OnClick="btn_search_Click" /></td>
        </tr>
    </table>
    <div id="div_grid" runat="server" visible="false">
        <asp:GridView ID="grd_visitor_list" runat="server" AutoGenerateColumns="false" OnRowCommand="grd_visitor_list_RowCommand">
            <Columns>
                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                <asp:BoundField HeaderText="Registration No." DataField="registration_no" />
                <asp:BoundField HeaderText="Name" DataField="name" />
                <asp:BoundField HeaderText="Visit Date" DataField="visit_date" />
                <asp:BoundField HeaderText="Pay Status" DataField="pay_status" />
                <asp:TemplateField HeaderText="Pay Mode">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddl_paymode" runat="server">
                            <asp:ListItem Value="M" Text="Counter (card / cash)"></asp:ListItem>
                            <asp:ListItem Value="E" Text="Online (bank gateway)"></asp:ListItem>
                        </asp:DropDownList>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnk_pay" runat="server" CommandName="PAY" CommandArgument='<%# Eval("registration_no") %>' CausesValidation="false" Text="Pay"></asp:LinkButton>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </div>
    <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
</asp:Content>
