<%@ Page Title="Payment result" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.lansaviagepay" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Payment result</h2>
    <div id="div_status" runat="server"></div>
    <p><span id="spn_note" runat="server" visible="false">Please note your registration number: you need it, with your date of birth, to see the status of your request and to print the permission letter. <a id="lnk_receipt" href="booking_receipt.aspx">Print the receipt</a> <a id="lnk_result" href="epayment_confirm_page.aspx">Payment result</a></span></p>
    <div id="div_msg" runat="server" style="color:red"></div>
</asp:Content>
