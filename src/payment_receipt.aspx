<%@ Page Title="Counter payment receipt" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.payment_receipt" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server" EnablePageMethods="true"></asp:ScriptManager>
    <h2>Payment at the counter (main visit)</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
            <div id="divDisplay" runat="server">
                <table>
                    <tr>
                        <td>Registration No.</td>
                        <td><asp:Label ID="lbl_regno" runat="server"></asp:Label></td>
                    </tr>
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
                    <tr id="tr_paymode" runat="server">
                        <td>Pay mode</td>
                        <td>
                            <asp:DropDownList ID="ddl_paymode" runat="server">
                                <asp:ListItem Value="1" Text="Card (payment terminal)"></asp:ListItem>
                                <asp:ListItem Value="2" Text="Cash"></asp:ListItem>
                            </asp:DropDownList>
                        </td>
                    </tr>
                    <tr>
                        <td>Card terminal response</td>
                        <td><input type="text" id="txt_terminal_response" size="50" /></td>
                    </tr>
                    <tr>
                        <td></td>
                        <td>
                            <input type="button" id="btn_pay" value="Make payment" onclick="makePayment();" />
                            <asp:Button ID="btn_cancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btn_cancel_Click" />
                        </td>
                    </tr>
                </table>
            </div>
            <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UP1">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
    <script type="text/javascript">
        function textOf(id) {
            var e = document.getElementById(id);
            return e ? (e.textContent || e.innerText || '') : '';
        }
        function makePayment() {
            var regno = textOf('<%= lbl_regno.ClientID %>');
            var amount = textOf('<%= lbl_cost.ClientID %>');
            var mode = document.getElementById('<%= ddl_paymode.ClientID %>').value;
            var response = document.getElementById('txt_terminal_response').value;
            document.getElementById('btn_pay').disabled = true;
            PageMethods.payment(response, regno, amount, mode, paymentDone, paymentFailed);
        }
        function paymentDone(result) {
            document.getElementById('<%= lbl_msg.ClientID %>').innerHTML = result;
            document.getElementById('btn_pay').disabled = false;
            if (result == 'Payment Success.') {
                window.open('offline_payment_receipt.aspx', 'new', 'width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50');
            }
        }
        function paymentFailed(error) {
            document.getElementById('<%= lbl_msg.ClientID %>').innerHTML = 'Error Occured while payment';
            document.getElementById('btn_pay').disabled = false;
        }
    </script>
</asp:Content>
