<%@ Page Title="Main visit" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.rb_Home" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Main visit</h2>
    <p><asp:LinkButton ID="lnk_request" runat="server" OnClick="lnk_request_Click">Book a visit</asp:LinkButton></p>
    <p><asp:LinkButton ID="lnk_status" runat="server" OnClick="lnk_status_Click">Status of a request</asp:LinkButton></p>
</asp:Content>
