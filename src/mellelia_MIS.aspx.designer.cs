namespace visitor_emanegment
{
    public partial class mellelia_MIS
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.DropDownList ddl_visit_type;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date;
        protected global::System.Web.UI.WebControls.Button btn_submit;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spn_lbl;
        protected global::System.Web.UI.WebControls.GridView grd_mellelia;
    }
}
