<%@ Page Title="Book a garden visit" Language="C#" MasterPageFile="~/RB_MASTER.master" AutoEventWireup="true" Inherits="visitor_emanegment.lansavia_booking_status_garden" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="SM1" runat="server"></asp:ScriptManager>
    <h2>Book a garden visit: date, time and party</h2>
    <asp:UpdatePanel ID="UP1" runat="server">
        <ContentTemplate>
            <table>
                <tr>
                    <td>Type of group</td>
                    <td>
                        <asp:RadioButtonList ID="rd_grp_typ" runat="server" RepeatDirection="Horizontal">
                            <asp:ListItem Value="F" Selected="True">Family</asp:ListItem>
                            <asp:ListItem Value="S">Other group</asp:ListItem>
                        </asp:RadioButtonList>
                    </td>
                </tr>
                <tr>
                    <td>Date of visit (dd/mm/yyyy)</td>
                    <td>
                        <asp:TextBox ID="txt_visit_date" runat="server" MaxLength="10" Width="100px" AutoPostBack="true" OnTextChanged="txt_visit_date_TextChanged"></asp:TextBox>
                    </td>
                </tr>
                <tr>
                    <td>Time of visit</td>
                    <td>
                        <asp:DropDownList ID="ddl_slot" runat="server"></asp:DropDownList>
                        <asp:RequiredFieldValidator ID="Req_ddl_Pstate" runat="server" ControlToValidate="ddl_slot" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select an available time"></asp:RequiredFieldValidator>
                    </td>
                </tr>
                <tr>
                    <td>Adults accompanying you</td>
                    <td>
                        <asp:TextBox ID="txt_accompanied_person" runat="server" MaxLength="3" Width="50px" Text="0"></asp:TextBox>
                        <asp:RequiredFieldValidator ID="Req_txt_accompanied_person" runat="server" ControlToValidate="txt_accompanied_person" Display="Dynamic" ErrorMessage="Enter the number of adults"></asp:RequiredFieldValidator>
                        <asp:RegularExpressionValidator ID="Reg_txt_accompanied_person" runat="server" ControlToValidate="txt_accompanied_person" Display="Dynamic" ErrorMessage="Enter the number of adults in digits" ValidationExpression="^[0-9]{1,3}$"></asp:RegularExpressionValidator>
                    </td>
                </tr>
                <tr>
                    <td>Children accompanying you</td>
                    <td>
                        <asp:TextBox ID="txt_children" runat="server" MaxLength="3" Width="50px" Text="0"></asp:TextBox>
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_children" Display="Dynamic" ErrorMessage="Enter the number of children"></asp:RequiredFieldValidator>
                        <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txt_children" Display="Dynamic" ErrorMessage="Enter the number of children in digits" ValidationExpression="^[0-9]{1,3}$"></asp:RegularExpressionValidator>
                    </td>
                </tr>
                <tr>
                    <td colspan="2"><asp:Label ID="lbl_status" runat="server" ForeColor="Red"></asp:Label></td>
                </tr>
                <tr>
                    <td></td>
                    <td><asp:Button ID="btn_next" runat="server" Text="Next" OnClick="btn_next_Click" /></td>
                </tr>
            </table>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UP1">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
    <p>Dates open for booking (click one to choose it):</p>
    <div id="div_dates"></div>
    <script type="text/javascript">
        (function () {
            var dates = <%= BindDate() %>;
            var list = document.getElementById('div_dates');
            if (!dates) { list.appendChild(document.createTextNode('None at present.')); return; }
            var all = dates.split(',');
            for (var i = 0; i < all.length; i++) {
                var p = all[i].split('/'); // yyyy/mm/dd
                var text = p[2] + '/' + p[1] + '/' + p[0];
                var a = document.createElement('a');
                a.href = '#';
                a.appendChild(document.createTextNode(text));
                a.onclick = (function (t) {
                    return function () {
                        var box = document.getElementById('<%= txt_visit_date.ClientID %>');
                        box.value = t;
                        if (box.onchange) box.onchange();
                        return false;
                    };
                })(text);
                list.appendChild(a);
                list.appendChild(document.createTextNode(' '));
            }
        })();
    </script>
</asp:Content>
