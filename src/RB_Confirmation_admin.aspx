<%@ Page Title="Request registered" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.RB_Confirmation_admin" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Request registered</h2>
    <div id="div_reg_no" runat="server">
        The request has been registered with Registration No.: <span id="spn_reg_no" runat="server" style="font-weight:bold"></span>
    </div>
</asp:Content>
