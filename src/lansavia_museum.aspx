<%@ Page Title="Museum visit" Language="C#" MasterPageFile="~/master_museum.Master" AutoEventWireup="true" Inherits="visitor_emanegment.lansavia_museum" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Museum visit</h2>
    <p><asp:LinkButton ID="lnk_request" runat="server" OnClick="lnk_request_Click">Book a visit</asp:LinkButton></p>
    <p><asp:LinkButton ID="lnk_status" runat="server" OnClick="lnk_status_Click">Status of a request</asp:LinkButton></p>
</asp:Content>
