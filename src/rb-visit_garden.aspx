<%@ Page Title="Visitor details: garden" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.rb_visit_garden" %>
<%@ Register Src="~/visitor_details.ascx" TagPrefix="uc" TagName="visitor_details" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Visitor details: garden</h2>
    <uc:visitor_details ID="uc_details" runat="server" />
</asp:Content>
