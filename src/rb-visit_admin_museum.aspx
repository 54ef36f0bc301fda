<%@ Page Title="Visitor details: museum" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.rb_visit_admin_museum" %>
<%@ Register Src="~/visitor_details.ascx" TagPrefix="uc" TagName="visitor_details" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Visitor details: museum</h2>
    <uc:visitor_details ID="uc_details" runat="server" />
</asp:Content>
