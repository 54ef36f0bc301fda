<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.offline_payment_receipt_museum" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Payment receipt (museum)</title>
    <script type="text/javascript">
        function printReceipt() {
            var d = document.getElementById('divPrint');
            if (d) d.style.display = 'none';
            window.print();
            if (d) d.style.display = '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <table>
        <tr>
            <td><asp:Image ID="imgEmblem" runat="server" ImageUrl="~/images/emblem.png" AlternateText="Emblem" /></td>
            <td>
                <asp:Label ID="Label2" runat="server" Text="Visit Booking Office" Font-Bold="true"></asp:Label><br />
                <asp:Label ID="Label3" runat="server" Text="Visitor facilitation counter"></asp:Label><br />
                <asp:Label ID="Label1" runat="server" Text="Museum"></asp:Label>
            </td>
        </tr>
    </table>
    <h3><asp:Label ID="lblPaymentReceipt" runat="server" Text="Payment Receipt"></asp:Label></h3>
    <table border="1" cellpadding="3" cellspacing="0">
        <tr>
            <td>Registration No.</td>
            <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
            <td>Payment date and time</td>
            <td><asp:Label ID="lblPaymentDateTime" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Visitor name</td>
            <td colspan="3"><asp:Label ID="lbl_visitor_name" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Visit date</td>
            <td><asp:Label ID="lblVisitDate" runat="server"></asp:Label></td>
            <td>Visit slot</td>
            <td><asp:Label ID="lblVisitSlot" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Pay mode</td>
            <td colspan="3"><asp:Label ID="lbl_pay_mode" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>No. of adults</td>
            <td><asp:Label ID="lblNoOfAdults" runat="server"></asp:Label></td>
            <td>Amount (Rs.)</td>
            <td><asp:Label ID="lblAmtForAdults" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>No. of children</td>
            <td><asp:Label ID="lblNoOfChild" runat="server"></asp:Label></td>
            <td>Amount (Rs.)</td>
            <td><asp:Label ID="lblAmtForChild" runat="server" Text="0"></asp:Label></td>
        </tr>
        <tr>
            <td>Total visitors</td>
            <td><asp:Label ID="lblTotalVisitors" runat="server"></asp:Label></td>
            <td>Total amount (Rs.)</td>
            <td><asp:Label ID="lblTotalAmt" runat="server"></asp:Label></td>
        </tr>
    </table>
    <p><asp:Label ID="Label4" runat="server" Text="Please carry this receipt and a photo identity document at the time of the visit."></asp:Label></p>
    <div id="divPrint" runat="server">
        <input type="button" value="Print" onclick="printReceipt();" />
        <input type="button" value="Close" onclick="window.close();" />
        | Send receipt by:
        <asp:LinkButton ID="lnkEmail" runat="server" Text="E-mail" OnClick="lnkEmail_Click"></asp:LinkButton>
        <asp:LinkButton ID="lnkSms" runat="server" Text="SMS" OnClick="lnkSms_Click"></asp:LinkButton>
    </div>
    <asp:Label ID="lblMsg" runat="server" ForeColor="Green"></asp:Label>
    </form>
</body>
</html>
