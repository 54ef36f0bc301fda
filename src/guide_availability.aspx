<%@ Page Title="Guide availability" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.guide_availability" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
    <h2>Guide availability</h2>
    <span id="spn_reg_no" runat="server" visible="false">Guide registration no.: <asp:Label ID="lbl_reg_no" runat="server"></asp:Label></span>
    <p><asp:Label ID="lbl_msg" runat="server"></asp:Label></p>
    <div id="div_data" runat="server">
        <p>Tick the dates on which you are available and press Update.</p>
        <asp:GridView ID="grd_available_dates" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnPageIndexChanging="GridView_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Available">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkVerified" runat="server" />
                        <asp:Label ID="lbl_dt" runat="server" Text='<%# Eval("date") %>'></asp:Label>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="srno" HeaderText="Sr. no." />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btn_update" runat="server" Text="Update" OnClick="btn_update_Click" />
    </div>
</asp:Content>
