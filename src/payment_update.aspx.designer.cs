namespace visitor_emanegment
{
    public partial class payment_update
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.FileUpload upXML;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.WebControls.Label lblMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;

        protected global::System.Web.UI.WebControls.GridView gv1;
    }
}
