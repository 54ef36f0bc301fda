namespace visitor_emanegment
{
    public partial class server_status
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbl_app_server;
        protected global::System.Web.UI.WebControls.Label lbl_db_server;
    }
}
