<%@ Page Title="Payment result" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.epayment_confirm_page" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Payment result</h2>
    <div id="div_status" runat="server"></div>
</asp:Content>
