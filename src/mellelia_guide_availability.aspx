<%@ Page Title="Guide availability report" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.mellelia_guide_availability" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Guide availability report</h2>
    <div id="div_info" runat="server">
        <p>Enter a visit date to list the guides available on that day.</p>
    </div>
    <table>
        <tr>
            <td>Visit date (dd/mm/yyyy)</td>
            <td>
                <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10"></asp:TextBox>
                <asp:RequiredFieldValidator ID="req_txt_visit_date" runat="server" ControlToValidate="txt_visit_date"
                    ErrorMessage="Enter the visit date" Display="Dynamic">Enter the visit date</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_visit_date" runat="server" ControlToValidate="txt_visit_date"
                    ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/\d{4}$"
                    ErrorMessage="Enter the date as dd/mm/yyyy" Display="Dynamic">Enter the date as dd/mm/yyyy</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_submit" runat="server" Text="Show" OnClick="btn_submit_Click" /></td>
        </tr>
    </table>
    <p><asp:Label ID="lbl_msg" runat="server"></asp:Label></p>
    <div id="div_grid" runat="server" visible="false">
        <h3><span id="spn_lbl" runat="server"></span></h3>
        <asp:GridView ID="grd_mellelia" runat="server" AutoGenerateColumns="false" EmptyDataText="Record not found">
            <Columns>
                <asp:BoundField DataField="srno" HeaderText="Sr. no." />
                <asp:BoundField DataField="Name" HeaderText="Name" />
                <asp:BoundField DataField="address" HeaderText="Address" />
                <asp:BoundField DataField="mob_no" HeaderText="Mobile no." />
                <asp:BoundField DataField="tel_no" HeaderText="Telephone no." />
                <asp:BoundField DataField="email" HeaderText="E-mail" />
                <asp:BoundField DataField="grade" HeaderText="Grade" />
            </Columns>
        </asp:GridView>
    </div>
</asp:Content>
