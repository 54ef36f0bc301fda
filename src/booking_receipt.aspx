<%@ Page Title="Booking receipt" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.booking_receipt" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Booking receipt</h2>
    <table>
        <tr>
            <td>Registration No.</td>
            <td><asp:Label ID="lbl_reg_no" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Name of visitor</td>
            <td><asp:Label ID="lbl_visitor_name" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Date and time of visit</td>
            <td><asp:Label ID="lbl_visit_date" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Mode of payment</td>
            <td><asp:Label ID="lbl_pay_mode" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Visitors</td>
            <td><asp:Label ID="lbl_visitor_no" runat="server"></asp:Label></td>
        </tr>
        <tr>
            <td>Amount</td>
            <td><asp:Image ID="Image1" runat="server" ImageUrl="~/images/rupee.png" AlternateText="Rs." /> <asp:Label ID="lbl_amount" runat="server"></asp:Label></td>
        </tr>
    </table>
    <p><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></p>
    <p><a id="lnk_finish" href="<%= Session["sn_reg_no"] != null && Session["sn_reg_no"].ToString().Trim().Length == 17 && !Session["sn_reg_no"].ToString().Contains("GRD") ? "RB-Confirmation-museum.aspx" : "RB_Confirmation.aspx" %>">Finish</a></p>
</asp:Content>
