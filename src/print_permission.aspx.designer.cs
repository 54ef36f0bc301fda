namespace visitor_emanegment
{
    public partial class print_permission
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_permission;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_msg;
    }
}
