namespace ZALVALIN
{
    public partial class Sign_Out
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.LinkButton lnk_main;
    }
}
