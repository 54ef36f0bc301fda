namespace visitor_emanegment
{
    public partial class smspull
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
