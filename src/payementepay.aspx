<%@ Page Title="Payment" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.payementepay" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Payment of the visit fee (ePay)</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
            <cc1:ModalPopupExtender ID="mdl_contact" runat="server" TargetControlID="btn_proceed" PopupControlID="pnl_info" BackgroundCssClass="modalBackground" OkControlID="btn_ok" />
            <asp:Panel ID="pnl_info" runat="server">
                <h3>Contact for payment queries</h3>
                <table id="tbl_lansavia" runat="server">
                    <tr><td>Main visit and garden</td><td>Reception office, visitor booking desk</td></tr>
                </table>
                <table id="tbl_rbmus" runat="server">
                    <tr><td>Museum</td><td>Museum office, visitor booking desk</td></tr>
                </table>
                <asp:Button ID="btn_ok" runat="server" Text="OK" CausesValidation="false" />
            </asp:Panel>
            <table>
                <tr>
                    <td>Name</td>
                    <td><asp:Label ID="lbl_name" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Visitors</td>
                    <td><asp:Label ID="lbl_person" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td>Amount to pay</td>
                    <td><asp:Image ID="Image1" runat="server" ImageUrl="~/images/rupee.png" AlternateText="Rs." /> <asp:Label ID="lbl_cost" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td></td>
                    <td>
                        <asp:Button ID="btn_pay" runat="server" Text="Pay now" OnClick="btn_pay_Click" />
                        <asp:Button ID="btn_cancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btn_cancel_Click" />
                        <asp:Button ID="btn_proceed" runat="server" Text="Contact details" CausesValidation="false" />
                    </td>
                </tr>
                <tr>
                    <td colspan="2"><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></td>
                </tr>
            </table>
        </ContentTemplate>
        <Triggers>
            <asp:PostBackTrigger ControlID="btn_pay" />
            <asp:PostBackTrigger ControlID="btn_cancel" />
        </Triggers>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UP1">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
</asp:Content>
