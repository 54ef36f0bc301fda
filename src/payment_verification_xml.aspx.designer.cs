namespace visitor_emanegment
{
    public partial class payment_verification_xml
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager sc1;

        protected global::AjaxControlToolkit.ModalPopupExtender mdl_xml;

        protected global::System.Web.UI.WebControls.Panel pnl_xml;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_span;

        protected global::System.Web.UI.WebControls.FileUpload upXML;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_PdfUp;

        protected global::System.Web.UI.WebControls.Label lbl_panelMsg;

        protected global::System.Web.UI.WebControls.Button btn_Attach;

        protected global::System.Web.UI.WebControls.Button btn_Cancel2;

        protected global::System.Web.UI.WebControls.Label lbl_size;

        protected global::System.Web.UI.WebControls.Button btnShowPopup;

        protected global::System.Web.UI.WebControls.Button btncancelpopup;

        protected global::System.Web.UI.WebControls.Label lbl_Suggestion;

        protected global::System.Web.UI.WebControls.Label lbl_pdfMsg;

        protected global::System.Web.UI.WebControls.LinkButton lnk_fileAtt;

        protected global::System.Web.UI.WebControls.Label lbl_xml_file_name;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.WebControls.Label lblMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;

        protected global::System.Web.UI.WebControls.GridView gv1;
    }
}
