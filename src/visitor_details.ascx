<%@ Control Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.visitor_details_form" %>
<table>
    <tr>
        <td>Name</td>
        <td>
            <asp:TextBox ID="txt_name" runat="server" MaxLength="100"></asp:TextBox>
            <asp:RequiredFieldValidator ID="Req_txt_name" runat="server" ControlToValidate="txt_name" Display="Dynamic" ErrorMessage="Enter your name"></asp:RequiredFieldValidator>
        </td>
    </tr>
    <tr>
        <td>Date of birth (dd/mm/yyyy)</td>
        <td>
            <asp:TextBox ID="txt_dob" runat="server" MaxLength="10" Width="100px"></asp:TextBox>
            <asp:RequiredFieldValidator ID="Req_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter your date of birth"></asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="reg_txt_dob" runat="server" ControlToValidate="txt_dob" Display="Dynamic" ErrorMessage="Enter the date of birth as dd/mm/yyyy" ValidationExpression="^(0[1-9]|[12][0-9]|3[01])/(0[1-9]|1[0-2])/(19|20)[0-9]{2}$"></asp:RegularExpressionValidator>
        </td>
    </tr>
    <tr>
        <td>Nationality</td>
        <td>
            <asp:RadioButtonList ID="rd_nationality" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="I" Selected="True">Indian</asp:ListItem>
                <asp:ListItem Value="F">Foreigner</asp:ListItem>
            </asp:RadioButtonList>
        </td>
    </tr>
    <tr>
        <td>Passport No. (foreigners)</td>
        <td><asp:TextBox ID="txt_passport" runat="server" MaxLength="30"></asp:TextBox></td>
    </tr>
    <tr>
        <td>Identity document</td>
        <td>
            <asp:DropDownList ID="ddl_id_type" runat="server"></asp:DropDownList>
            No. <asp:TextBox ID="txt_id_no" runat="server" MaxLength="30"></asp:TextBox>
        </td>
    </tr>
    <tr>
        <td>Address</td>
        <td>
            <asp:TextBox ID="txt_address1" runat="server" MaxLength="200" Width="300px"></asp:TextBox>
            <asp:RequiredFieldValidator ID="Req_txt_address1" runat="server" ControlToValidate="txt_address1" Display="Dynamic" ErrorMessage="Enter your address"></asp:RequiredFieldValidator>
            <br /><asp:TextBox ID="txt_address2" runat="server" MaxLength="200" Width="300px"></asp:TextBox>
        </td>
    </tr>
    <tr>
        <td>State</td>
        <td>
            <asp:DropDownList ID="ddl_state" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_state_SelectedIndexChanged"></asp:DropDownList>
            <asp:RequiredFieldValidator ID="Req_ddl_state" runat="server" ControlToValidate="ddl_state" InitialValue="XX" Display="Dynamic" ErrorMessage="Select your state"></asp:RequiredFieldValidator>
        </td>
    </tr>
    <tr>
        <td>District</td>
        <td>
            <asp:DropDownList ID="ddl_district" runat="server"></asp:DropDownList>
            <asp:RequiredFieldValidator ID="Req_ddl_district" runat="server" ControlToValidate="ddl_district" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select your district"></asp:RequiredFieldValidator>
        </td>
    </tr>
    <tr>
        <td>E-mail</td>
        <td>
            <asp:TextBox ID="txt_email" runat="server" MaxLength="100"></asp:TextBox>
            <asp:RequiredFieldValidator ID="Req_txt_email" runat="server" ControlToValidate="txt_email" Display="Dynamic" ErrorMessage="Enter your e-mail address"></asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="reg_txt_email" runat="server" ControlToValidate="txt_email" Display="Dynamic" ErrorMessage="Enter a valid e-mail address" ValidationExpression="^[\w.+\-]+@[\w\-]+(\.[\w\-]+)+$"></asp:RegularExpressionValidator>
        </td>
    </tr>
    <tr>
        <td>Mobile No.</td>
        <td>
            <asp:TextBox ID="txt_mob_no" runat="server" MaxLength="10"></asp:TextBox>
            <asp:RequiredFieldValidator ID="Req_txt_mob_no" runat="server" ControlToValidate="txt_mob_no" Display="Dynamic" ErrorMessage="Enter your mobile number"></asp:RequiredFieldValidator>
            <asp:RegularExpressionValidator ID="reg_txt_mob_no" runat="server" ControlToValidate="txt_mob_no" Display="Dynamic" ErrorMessage="Enter the mobile number as 10 digits" ValidationExpression="^[0-9]{10}$"></asp:RegularExpressionValidator>
        </td>
    </tr>
    <tr>
        <td>Telephone No.</td>
        <td><asp:TextBox ID="txt_tel_no" runat="server" MaxLength="15"></asp:TextBox></td>
    </tr>
    <tr>
        <td>Vehicle No.</td>
        <td><asp:TextBox ID="txt_veh_no" runat="server" MaxLength="20"></asp:TextBox></td>
    </tr>
    <tr id="tr_visiting_option" runat="server">
        <td>Visiting</td>
        <td>
            <asp:RadioButtonList ID="rd_visiting_option" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="B" Selected="True">Both</asp:ListItem>
                <asp:ListItem Value="G">Garden</asp:ListItem>
                <asp:ListItem Value="M">Museum</asp:ListItem>
            </asp:RadioButtonList>
        </td>
    </tr>
    <asp:Repeater ID="rpt_names" runat="server" ClientIDMode="Predictable">
        <ItemTemplate>
            <tr>
                <td>Accompanying person <%# Container.ItemIndex + 1 %></td>
                <td>
                    <asp:TextBox ID="txt_pname" runat="server" MaxLength="100"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="Req_txt_pname" runat="server" ControlToValidate="txt_pname" Display="Dynamic" ErrorMessage="Enter the name of each accompanying person"></asp:RequiredFieldValidator>
                </td>
            </tr>
        </ItemTemplate>
    </asp:Repeater>
    <tr>
        <td colspan="2"><asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label></td>
    </tr>
    <tr>
        <td></td>
        <td><asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" /></td>
    </tr>
</table>
