namespace visitor_emanegment
{
    public partial class mellelia_day_wise_status_museum
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.TextBox txt_doa_frm;
        protected global::System.Web.UI.WebControls.TextBox txt_doa_to;
        protected global::System.Web.UI.WebControls.Button btn_Submit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_print;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_mellelia;
    }
}
