namespace visitor_emanegment
{
    public partial class clear_waiting_museum
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkitPlus.CalendarExtenderPlus CEPlus;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_visit_date;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.WebControls.Button btn_clear_waiting;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
