<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_mis_detail" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Slot wise detail report</title>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <div id="div_acc" runat="server">
        <h3><asp:Label ID="lbl_header" runat="server"></asp:Label></h3>
        <p><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></p>
        <asp:GridView ID="grd_mellelia" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField HeaderText="Sr. No." DataField="srno" />
                <asp:TemplateField HeaderText="Registration No.">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnk_name" runat="server" CausesValidation="false" CommandName='<%# Eval("registration_no") %>' Text='<%# Eval("registration_no") %>' OnClick="lnk_name_Click"></asp:LinkButton>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="Name" DataField="name" />
                <asp:BoundField HeaderText="Date of Birth" DataField="dob" />
                <asp:BoundField HeaderText="Address" DataField="address" HtmlEncode="false" />
                <asp:BoundField HeaderText="Nationality" DataField="nationality" />
                <asp:BoundField HeaderText="No. of Visitors" DataField="visitor_no" />
                <asp:BoundField HeaderText="Contact No." DataField="contact_no" />
                <asp:BoundField HeaderText="E-mail" DataField="email" />
                <asp:BoundField HeaderText="Vehicle No." DataField="veh_no" />
                <asp:BoundField HeaderText="Identity" DataField="id" HtmlEncode="false" />
                <asp:BoundField HeaderText="Payment" DataField="paystatus" />
            </Columns>
        </asp:GridView>
    </div>
    <asp:Button ID="btnShowPopup" runat="server" Text="Show" Style="display: none" CausesValidation="false" />
    <cc1:ModalPopupExtender ID="mdl_info" runat="server" TargetControlID="btnShowPopup" PopupControlID="pnl_info" BackgroundCssClass="modalBackground" OkControlID="btn_ok" CancelControlID="btn_cancel1" />
    <asp:Panel ID="pnl_info" runat="server" BorderStyle="Solid" BorderWidth="1px" BackColor="White">
        <h3>Visitor details</h3>
        <table id="Table1" runat="server" border="1" cellpadding="3" cellspacing="0">
            <tr>
                <td>Registration No.</td>
                <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
                <td rowspan="4"><asp:Image ID="img_photo" runat="server" AlternateText="Photo" Width="120px" /></td>
            </tr>
            <tr>
                <td>Name</td>
                <td><asp:Label ID="lbl_name" runat="server"></asp:Label></td>
            </tr>
            <tr>
                <td>Date of Birth</td>
                <td><asp:Label ID="lbl_dob" runat="server"></asp:Label></td>
            </tr>
            <tr>
                <td>Address</td>
                <td>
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
                <td>Contact No.</td>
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
                <td>Visiting Area</td>
                <td colspan="2"><asp:Label ID="lbl_visiting_area" runat="server"></asp:Label></td>
            </tr>
            <tr id="tr_acc" runat="server">
                <td>Accompanied By</td>
                <td colspan="2"><asp:Label ID="lbl_acc" runat="server"></asp:Label></td>
            </tr>
            <tr>
                <td>Document</td>
                <td colspan="2">
                    <asp:Image ID="img_tmp" runat="server" AlternateText="Document" Width="120px" />
                    <asp:HyperLink ID="lnk_doc" runat="server" Target="_blank" Visible="false">View document</asp:HyperLink>
                </td>
            </tr>
        </table>
        <p>
            <asp:Button ID="btn_ok" runat="server" Text="OK" CausesValidation="false" />
            <asp:Button ID="btn_cancel1" runat="server" Text="Close" CausesValidation="false" />
        </p>
    </asp:Panel>
</form>
</body>
</html>
