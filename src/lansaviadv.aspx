<%@ Page Title="Payment verification" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.lansaviadv" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Payment verification</h2>
    <p>The reply from the bank has been received.</p>
</asp:Content>
