<%@ Page Title="Error" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.RB_Error" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Sorry, something went wrong.</h2>
    <p>Your request could not be completed. Please start again from the home page.</p>
</asp:Content>
