<%@ Page Title="Modify visitor details (museum)" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.modify_visitor_museum" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Modify visitor details (museum)</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
            <cc1:ModalPopupExtender ID="mdl_info" runat="server" TargetControlID="btnShowPopup" PopupControlID="pnl_info" BackgroundCssClass="modalBackground" CancelControlID="btnClose" />
            <asp:Panel ID="pnl_info" runat="server" BorderStyle="Solid" BorderWidth="1px" style="padding:10px;">
                <h3>Visitor details</h3>
                <table id="Table1" runat="server">
                    <tr>
                        <td>Registration No.</td>
                        <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
                        <td rowspan="4"><asp:Image ID="img_photo" runat="server" ImageUrl="~/images/blank_photo.jpg" AlternateText="Photo" Width="120px" /></td>
                    </tr>
                    <tr>
                        <td>Name</td>
                        <td>
                            <asp:TextBox ID="txt_name" runat="server" MaxLength="100"></asp:TextBox>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_name" Display="Dynamic" ErrorMessage="Enter the name" Text="*" ValidationGroup="update"></asp:RequiredFieldValidator>
                            <asp:RegularExpressionValidator ID="Req_txt_name1" runat="server" ControlToValidate="txt_name" Display="Dynamic" ErrorMessage="Name may hold letters, spaces and dots only" Text="*" ValidationExpression="^[A-Za-z .]{1,100}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Date of birth (dd/mm/yyyy)</td>
                        <td>
                            <asp:TextBox ID="txt_dob" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                            <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                            <cc1:CalendarExtender ID="calendarButtonExtender" runat="server" TargetControlID="txt_dob" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                            <asp:RegularExpressionValidator ID="reg_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the date of birth as dd/mm/yyyy" Text="*" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Address line 1</td>
                        <td>
                            <asp:TextBox ID="txt_address1" runat="server" MaxLength="200"></asp:TextBox>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator11" runat="server" ControlToValidate="txt_address1" Display="Dynamic" ErrorMessage="Enter the address" Text="*" ValidationGroup="update"></asp:RequiredFieldValidator>
                            <asp:RegularExpressionValidator ID="RegularExpressionValidator13" runat="server" ControlToValidate="txt_address1" Display="Dynamic" ErrorMessage="Address may hold letters, digits, spaces and , . / # ( ) -" Text="*" ValidationExpression="^[A-Za-z0-9 ,./#()\-]{1,200}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Address line 2</td>
                        <td colspan="2">
                            <asp:TextBox ID="txt_address2" runat="server" MaxLength="200"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="RegularExpressionValidator12" runat="server" ControlToValidate="txt_address2" Display="Dynamic" ErrorMessage="Address may hold letters, digits, spaces and , . / # ( ) -" Text="*" ValidationExpression="^[A-Za-z0-9 ,./#()\-]{1,200}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>State</td>
                        <td colspan="2">
                            <asp:DropDownList ID="ddl_state" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_state_SelectedIndexChanged"></asp:DropDownList>
                            <asp:RequiredFieldValidator ID="Req_ddl_Pstate" runat="server" ControlToValidate="ddl_state" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select the state" Text="*" ValidationGroup="update"></asp:RequiredFieldValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>District</td>
                        <td colspan="2">
                            <asp:DropDownList ID="ddl_district" runat="server"></asp:DropDownList>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator12" runat="server" ControlToValidate="ddl_district" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select the district" Text="*" ValidationGroup="update"></asp:RequiredFieldValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Mobile No.</td>
                        <td colspan="2">
                            <asp:TextBox ID="txt_mob_nos" runat="server" MaxLength="15"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="Reg_txt_mobno" runat="server" ControlToValidate="txt_mob_nos" Display="Dynamic" ErrorMessage="Enter a mobile No. of 10 to 15 digits" Text="*" ValidationExpression="^\+?[0-9]{10,14}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Telephone No.</td>
                        <td colspan="2">
                            <asp:TextBox ID="txt_phone_nos" runat="server" MaxLength="15"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txt_phone_nos" Display="Dynamic" ErrorMessage="Telephone No. may hold digits and - only" Text="*" ValidationExpression="^[0-9\-]{6,15}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>E-mail</td>
                        <td colspan="2">
                            <asp:TextBox ID="txt_email" runat="server" MaxLength="100"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="REV_txt_email" runat="server" ControlToValidate="txt_email" Display="Dynamic" ErrorMessage="Enter a valid e-mail address" Text="*" ValidationExpression="^[\w.+\-]+@[\w\-]+(\.[\w\-]+)+$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                    <tr>
                        <td>Vehicle No.</td>
                        <td colspan="2">
                            <asp:TextBox ID="txt_vehicle_no" runat="server" MaxLength="20"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="Reg_txt_vehicle_no" runat="server" ControlToValidate="txt_vehicle_no" Display="Dynamic" ErrorMessage="Vehicle No. may hold letters, digits, spaces and - only" Text="*" ValidationExpression="^[A-Za-z0-9 \-]{1,20}$" ValidationGroup="update"></asp:RegularExpressionValidator>
                        </td>
                    </tr>
                </table>
                <asp:ValidationSummary ID="vs_update" runat="server" ValidationGroup="update" />
                <p>
                    <asp:Button ID="btn_cancel1" runat="server" Text="Cancel" CausesValidation="false" />
                    <asp:Button ID="btnUpdate" runat="server" Text="Update" ValidationGroup="update" OnClick="btnUpdate_Click" />
                    <asp:Button ID="btnClose" runat="server" Text="Close" CausesValidation="false" />
                </p>
            </asp:Panel>
            <asp:Button ID="btnShowPopup" runat="server" Text="" CausesValidation="false" style="display:none" />
            <div id="div_acc" runat="server">
                <div id="div_info" runat="server">Enter a name or a registration number (or part of one) to search.</div>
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
                            <asp:TextBox ID="txt_name_search" runat="server" MaxLength="100"></asp:TextBox>
                            <asp:RegularExpressionValidator ID="Req_txt_name" runat="server" ControlToValidate="txt_name_search" Display="Dynamic" ErrorMessage="Name may hold letters, spaces and dots only" Text="*" ValidationExpression="^[A-Za-z .]{1,100}$"></asp:RegularExpressionValidator>
                            <cc1:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="Req_txt_name" />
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
                            </Columns>
                        </asp:GridView>
                    </div>
                </div>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
