namespace visitor_emanegment
{
    public partial class lansaviagpay
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_status;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spn_note;
    }
}
