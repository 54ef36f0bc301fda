namespace visitor_emanegment
{
    public partial class visitor_info2
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
