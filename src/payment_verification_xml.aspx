<%@ Page Language="C#" AutoEventWireup="true" Inherits="visitor_emanegment.payment_verification_xml" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Payment verification from the bank's XML file</title>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="sc1" runat="server"></asp:ScriptManager>
    <h2>Payment verification from the bank's XML file</h2>

    <asp:Button ID="btnShowPopup" runat="server" Text="Show" CausesValidation="false" style="display:none" />
    <cc1:ModalPopupExtender ID="mdl_xml" runat="server" TargetControlID="btnShowPopup" PopupControlID="pnl_xml"
        CancelControlID="btn_Cancel2" BackgroundCssClass="modalBackground"></cc1:ModalPopupExtender>
    <asp:Panel ID="pnl_xml" runat="server" style="border:1px solid #000; padding:10px;">
        <div id="div_span" runat="server">
            <h3>Attach the XML file</h3>
            <asp:FileUpload ID="upXML" runat="server" />
            <asp:RegularExpressionValidator ID="Reg_PdfUp" runat="server" ControlToValidate="upXML"
                ValidationExpression="^.+\.(xml|XML)$" ErrorMessage="Only .xml files are allowed" Display="Dynamic"
                ValidationGroup="attach">Only .xml files are allowed</asp:RegularExpressionValidator>
            <br />
            <asp:Label ID="lbl_Suggestion" runat="server" Text="Choose the payment file (.xml) received from the bank."></asp:Label>
            <br />
            <asp:Label ID="lbl_panelMsg" runat="server"></asp:Label>
            <asp:Label ID="lbl_size" runat="server"></asp:Label>
            <br />
            <asp:Button ID="btn_Attach" runat="server" Text="Attach" ValidationGroup="attach" OnClick="btn_Attach_Click" />
            <asp:Button ID="btn_Cancel2" runat="server" Text="Cancel" CausesValidation="false" />
            <asp:Button ID="btncancelpopup" runat="server" Text="Close" CausesValidation="false" style="display:none" />
        </div>
    </asp:Panel>

    <table>
        <tr>
            <td>XML file</td>
            <td>
                <asp:LinkButton ID="lnk_fileAtt" runat="server" CausesValidation="false" OnClick="lnk_fileAtt_Click">Attach file</asp:LinkButton>
                <asp:Label ID="lbl_xml_file_name" runat="server"></asp:Label>
                <asp:Label ID="lbl_pdfMsg" runat="server"></asp:Label>
            </td>
        </tr>
        <tr>
            <td></td>
            <td><asp:Button ID="btnSubmit" runat="server" Text="Update payments" CausesValidation="false" OnClick="btnSubmit_Click" /></td>
        </tr>
    </table>
    <asp:Label ID="lblMsg" runat="server"></asp:Label>
    <div id="div_grid" runat="server">
        <asp:GridView ID="gv1" runat="server" AutoGenerateColumns="true" EmptyDataText="No records"></asp:GridView>
    </div>
    </form>
</body>
</html>
