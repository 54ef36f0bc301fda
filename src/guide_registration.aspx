<%@ Page Title="Guide registration" Language="C#" MasterPageFile="~/micro_master.Master" AutoEventWireup="true" Inherits="visitor_emanegment.guide_registration" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript" src="js/pwd.js"></script>
    <h2>Guide registration</h2>
    <table>
        <tr>
            <td>User name</td>
            <td>
                <asp:TextBox ID="txt_user" runat="server" MaxLength="256"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_user" runat="server" ControlToValidate="txt_user" Display="Dynamic" ErrorMessage="Enter the user name">*</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_user" runat="server" ControlToValidate="txt_user" Display="Dynamic" ErrorMessage="User name may hold letters, digits, . _ and - only" ValidationExpression="^[A-Za-z0-9._\-]{1,50}$">*</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Password</td>
            <td>
                <asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                <asp:HiddenField ID="hid_pwd" runat="server" />
                <asp:RequiredFieldValidator ID="Req_txt_pwd" runat="server" ControlToValidate="txt_pwd" Display="Dynamic" ErrorMessage="Enter the password">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Retype password</td>
            <td>
                <asp:TextBox ID="txt_re_pwd" runat="server" TextMode="Password" MaxLength="50" autocomplete="off"></asp:TextBox>
                <asp:HiddenField ID="hid_pwd_complexity" runat="server" />
                <asp:HiddenField ID="hid_validate" runat="server" />
                <asp:RequiredFieldValidator ID="Req_txt_re_pwd" runat="server" ControlToValidate="txt_re_pwd" Display="Dynamic" ErrorMessage="Retype the password">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Name</td>
            <td>
                <asp:TextBox ID="txt_name" runat="server" MaxLength="100"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_name" runat="server" ControlToValidate="txt_name" Display="Dynamic" ErrorMessage="Enter your name">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Address</td>
            <td>
                <asp:TextBox ID="txt_address1" runat="server" MaxLength="200" Width="300px"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_address1" runat="server" ControlToValidate="txt_address1" Display="Dynamic" ErrorMessage="Enter your address">*</asp:RequiredFieldValidator>
                <br /><asp:TextBox ID="txt_address2" runat="server" MaxLength="200" Width="300px"></asp:TextBox>
            </td>
        </tr>
        <tr>
            <td>State</td>
            <td>
                <asp:DropDownList ID="ddl_state" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_state_SelectedIndexChanged"></asp:DropDownList>
                <asp:RequiredFieldValidator ID="Req_ddl_state" runat="server" ControlToValidate="ddl_state" InitialValue="XX" Display="Dynamic" ErrorMessage="Select your state">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>District</td>
            <td>
                <asp:DropDownList ID="ddl_district" runat="server"></asp:DropDownList>
                <asp:RequiredFieldValidator ID="Req_ddl_district" runat="server" ControlToValidate="ddl_district" InitialValue="XXX" Display="Dynamic" ErrorMessage="Select your district">*</asp:RequiredFieldValidator>
            </td>
        </tr>
        <tr>
            <td>Mobile No.</td>
            <td>
                <asp:TextBox ID="txt_mob_no" runat="server" MaxLength="10"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_mob_no" runat="server" ControlToValidate="txt_mob_no" Display="Dynamic" ErrorMessage="Enter your mobile number">*</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_mob_no" runat="server" ControlToValidate="txt_mob_no" Display="Dynamic" ErrorMessage="Enter the mobile number as 10 digits" ValidationExpression="^[0-9]{10}$">*</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td>Telephone No.</td>
            <td><asp:TextBox ID="txt_tel_no" runat="server" MaxLength="15"></asp:TextBox></td>
        </tr>
        <tr>
            <td>E-mail</td>
            <td>
                <asp:TextBox ID="txt_email" runat="server" MaxLength="100"></asp:TextBox>
                <asp:RequiredFieldValidator ID="Req_txt_email" runat="server" ControlToValidate="txt_email" Display="Dynamic" ErrorMessage="Enter your e-mail address">*</asp:RequiredFieldValidator>
                <asp:RegularExpressionValidator ID="reg_txt_email" runat="server" ControlToValidate="txt_email" Display="Dynamic" ErrorMessage="Enter a valid e-mail address" ValidationExpression="^[\w.+\-]+@[\w\-]+(\.[\w\-]+)+$">*</asp:RegularExpressionValidator>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btn_submit" runat="server" Text="Register" OnClick="btn_submit_Click" /></td>
        </tr>
    </table>
    <p>The password must have at least 8 characters with a letter, a digit and a special character.</p>
    <asp:ValidationSummary ID="vs_guide" runat="server" />
    <asp:Label ID="lbl_msg" runat="server" ForeColor="Red"></asp:Label>
</asp:Content>
