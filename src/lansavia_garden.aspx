<%@ Page Title="Garden visit" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.lansavia_garden" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Garden visit</h2>
    <p><asp:LinkButton ID="lnk_request" runat="server" OnClick="lnk_request_Click">Book a visit</asp:LinkButton></p>
    <p><asp:LinkButton ID="lnk_status" runat="server" OnClick="lnk_status_Click">Status of a request</asp:LinkButton></p>
</asp:Content>
