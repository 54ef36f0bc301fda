<%@ Page Title="Open or close slots (museum)" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.slot_management_museum" %>
<%@ Register Assembly="AjaxControlToolkitPlus" Namespace="AjaxControlToolkitPlus" TagPrefix="ccp" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>Open or close slots (museum)</h2>
    <table>
        <tr>
            <td>Date of slots (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txtCalender" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
                <asp:Image ID="cal_Image1" runat="server" ImageUrl="~/images/calendar.png" AlternateText="Calendar" />
                <ccp:CalendarExtenderPlus ID="ajaxCalPlus" runat="server" TargetControlID="txtCalender" PopupButtonID="cal_Image1" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="Req_txt_dob" runat="server" ControlToValidate="txtCalender" Display="Dynamic" ErrorMessage="Enter the date"></asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_dob" runat="server" ControlToValidate="txtCalender" Display="Dynamic" ErrorMessage="Enter the date as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
                <asp:Button ID="btnOK" runat="server" Text="OK" OnClick="btnOK_Click" />
            </td>
        </tr>
        <tr id="trGrid" runat="server" visible="false">
            <td colspan="2">
                <asp:Repeater ID="melleliaData" runat="server" ClientIDMode="Predictable" OnItemDataBound="melleliaData_ItemDataBound">
                    <HeaderTemplate>
                        <table border="1" cellpadding="3">
                            <tr>
                                <th colspan="4">Slots of <asp:Label ID="lblSlotDate" runat="server"></asp:Label></th>
                            </tr>
                            <tr>
                                <th>Sr. No.</th>
                                <th>Slot</th>
                                <th>Closed to the public <asp:CheckBox ID="chkHeaderPublic" runat="server" Enabled="false" /></th>
                                <th>Closed to staff <asp:CheckBox ID="chkHeaderAdmin" runat="server" Enabled="false" /></th>
                            </tr>
                    </HeaderTemplate>
                    <ItemTemplate>
                            <tr>
                                <td><%# Eval("srno") %></td>
                                <td><%# Eval("slots") %><asp:HiddenField ID="hdnSlotId" runat="server" Value='<%# Eval("slot_id") %>' /></td>
                                <td><asp:CheckBox ID="chkActiveIdle" runat="server" Checked='<%# Convert.ToBoolean(Eval("ActiveIdle")) %>' /></td>
                                <td><asp:CheckBox ID="chkAdminActiveIdle" runat="server" Checked='<%# Convert.ToBoolean(Eval("AdminActiveIdle")) %>' /></td>
                            </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                        </table>
                    </FooterTemplate>
                </asp:Repeater>
                <p>
                    <asp:Button ID="btnSubmit" runat="server" Text="Submit" CausesValidation="false" OnClick="btnSubmit_Click" />
                    <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
                </p>
            </td>
        </tr>
    </table>
</asp:Content>
