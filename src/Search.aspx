<%@ Page Title="Search requests" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.Search" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Search visit requests</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
            <cc1:ModalPopupExtender ID="mdl_info" runat="server" TargetControlID="btnShowPopup" PopupControlID="pnl_info" BackgroundCssClass="modalBackground" OkControlID="btn_ok" CancelControlID="btn_cancel1" />
            <asp:Panel ID="pnl_info" runat="server" BorderStyle="Solid" BorderWidth="1px" style="padding:10px;">
                <h3>Visitor details</h3>
                <table id="Table1" runat="server" border="1" cellpadding="3" cellspacing="0">
                    <tr>
                        <td>Registration No.</td>
                        <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
                        <td rowspan="4"><asp:Image ID="img_photo" runat="server" ImageUrl="~/images/blank_photo.jpg" AlternateText="Photo" Width="120px" /></td>
                    </tr>
                    <tr>
                        <td>Name</td>
                        <td><asp:Label ID="lbl_name" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Payment</td>
                        <td><asp:Label ID="lbl_pay_status" runat="server"></asp:Label></td>
                    </tr>
                    <tr id="trAdults" runat="server">
                        <td>Adults</td>
                        <td><asp:Label ID="lblAdults" runat="server"></asp:Label></td>
                    </tr>
                    <tr id="trChild" runat="server">
                        <td>Children</td>
                        <td colspan="2"><asp:Label ID="lblChildren" runat="server"></asp:Label></td>
                    </tr>
                    <tr id="trAmount" runat="server">
                        <td>Amount received (Rs.)</td>
                        <td colspan="2"><asp:Label ID="lblAmount" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Date of birth</td>
                        <td colspan="2"><asp:Label ID="lbl_dob" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Address</td>
                        <td colspan="2">
                            <asp:Label ID="lbl_address1" runat="server"></asp:Label><br />
                            <asp:Label ID="lbl_address2" runat="server"></asp:Label><br />
                            <asp:Label ID="lbl_address3" runat="server"></asp:Label>
                        </td>
                    </tr>
                    <tr>
                        <td>Nationality</td>
                        <td colspan="2"><asp:Label ID="lbl_nation" runat="server"></asp:Label></td>
                    </tr>
                    <tr id="tr_passport" runat="server">
                        <td>Passport No.</td>
                        <td colspan="2"><asp:Label ID="lbl_passport" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Contact Nos.</td>
                        <td colspan="2"><asp:Label ID="lbl_mob_nos" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>E-mail</td>
                        <td colspan="2"><asp:Label ID="lbl_email" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Vehicle No.</td>
                        <td colspan="2"><asp:Label ID="lbl_vehicle_no" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Visiting</td>
                        <td colspan="2"><asp:Label ID="lbl_visiting_area" runat="server"></asp:Label></td>
                    </tr>
                    <tr id="tr_acc" runat="server">
                        <td>Accompanied by</td>
                        <td colspan="2"><asp:Label ID="lbl_acc" runat="server"></asp:Label></td>
                    </tr>
                    <tr>
                        <td>Documents</td>
                        <td colspan="2">
                            <asp:Image ID="img_tmp" runat="server" ImageUrl="~/images/blank_photo.jpg" Width="1px" Height="1px" AlternateText="" />
                            <asp:HyperLink ID="lnk_doc" runat="server" Target="_blank" Visible="false">Identity document</asp:HyperLink>
                            <asp:Image ID="imp_temp_perm_ltr" runat="server" ImageUrl="~/images/blank_photo.jpg" Width="1px" Height="1px" AlternateText="" />
                            <asp:HyperLink ID="lnk_perm_ltr" runat="server" Target="_blank" Visible="false">Permission letter</asp:HyperLink>
                        </td>
                    </tr>
                </table>
                <p>
                    <asp:Button ID="btn_cancel1" runat="server" Text="Close" CausesValidation="false" />
                    <asp:Button ID="btn_ok" runat="server" Text="OK" CausesValidation="false" />
                </p>
            </asp:Panel>
            <asp:Button ID="btnShowPopup" runat="server" Text="" CausesValidation="false" style="display:none" />
            <div id="div_acc" runat="server">
                <div id="div_info" runat="server">Enter a name or a registration number (or part of one) to search.</div>
                <table>
                    <tr>
                        <td>Registration No.</td>
                        <td><asp:TextBox ID="txt_reg_no" runat="server" MaxLength="20"></asp:TextBox></td>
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
                        <td><asp:Button ID="btn_search" runat="server" Text="Search" OnClick="btn_search_Click" /></td>
                    </tr>
                </table>
                <div id="div_data" runat="server" visible="false">
                    <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
                    <div id="div_grid" runat="server">
                        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="GridView_PageIndexChanging">
                            <Columns>
                                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                                <asp:BoundField HeaderText="Payment" DataField="Paystatus" />
                                <asp:BoundField HeaderText="Registration No." DataField="registration_no" />
                                <asp:TemplateField HeaderText="Name">
                                    <ItemTemplate>
                                        <asp:LinkButton ID="lnk_name" runat="server" CommandName='<%# Eval("registration_no") %>' CausesValidation="false" Text='<%# HttpUtility.HtmlEncode(Eval("name")) %>' OnClick="lnk_name_Click"></asp:LinkButton>
                                    </ItemTemplate>
                                </asp:TemplateField>
                                <asp:BoundField HeaderText="Visit Date" DataField="visit_date" />
                                <asp:BoundField HeaderText="Slot" DataField="slot_info" />
                                <asp:BoundField HeaderText="Visitors" DataField="Noofvisitor" />
                                <asp:BoundField HeaderText="E-mail" DataField="email" />
                                <asp:BoundField HeaderText="Status" DataField="status" />
                            </Columns>
                        </asp:GridView>
                    </div>
                </div>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
