<%@ Page Title="Online payment" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.payment_admin" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Payment through the bank gateway</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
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
                    <td>Amount payable</td>
                    <td><asp:Image ID="Image1" runat="server" ImageUrl="~/images/rupee.png" AlternateText="Rs." /> <asp:Label ID="lbl_cost" runat="server"></asp:Label></td>
                </tr>
                <tr>
                    <td></td>
                    <td>
                        <asp:Button ID="btn_cancel" runat="server" Text="Cancel payment" CausesValidation="false" OnClick="btn_cancel_Click" />
                        <asp:Button ID="btn_pay" runat="server" Text="Pay online" CausesValidation="false" OnClick="btn_pay_Click" />
                    </td>
                </tr>
            </table>
            <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
        </ContentTemplate>
        <Triggers>
            <asp:PostBackTrigger ControlID="btn_pay" />
            <asp:PostBackTrigger ControlID="btn_cancel" />
        </Triggers>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UP1">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
    <script type="text/javascript">
        // The code-behind hides the pay button on click through this name.
        var ContentPlaceHolder1_btn_pay = document.getElementById('<%= btn_pay.ClientID %>');
    </script>
</asp:Content>
