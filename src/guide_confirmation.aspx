<%@ Page Title="Guide registration" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.guide_confirmation" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Guide registration</h2>
    <div id="div_reg_no" runat="server">
        <p>Your registration is complete. Your registration no. is <b><span id="spn_reg_no" runat="server"></span></b>.</p>
    </div>
    <p><asp:LinkButton ID="lnk_home" runat="server" CausesValidation="false" OnClick="lnk_home_Click">Sign in</asp:LinkButton></p>
</asp:Content>
