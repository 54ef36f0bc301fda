<%@ Page Title="Request registered" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.RB_Confirmation" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Request registered</h2>
    <div id="div_reg_no" runat="server">
        Your request to visit has been registered with Registration No.: <span id="spn_reg_no" runat="server" style="font-weight:bold"></span>
    </div>
    <p>Please note the registration number: you need it, with your date of birth, to see the status of your request.</p>
</asp:Content>
