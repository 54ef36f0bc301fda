namespace visitor_emanegment
{
    public partial class mellelia_visit_date_wise_collection_museum
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager sc1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbl_search;
        protected global::System.Web.UI.WebControls.TextBox txt_doa_frm;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_doa_frm;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator REV_txt_doa_frm;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected global::System.Web.UI.WebControls.TextBox txt_doa_to;
        protected global::System.Web.UI.WebControls.Image cal_Image4;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender3;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_doa_to;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_doa_to;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender4;
        protected global::System.Web.UI.WebControls.Button btn_Submit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_mellelia;
        protected global::System.Web.UI.WebControls.Label lblHeader;
        protected global::System.Web.UI.WebControls.Repeater mellelia1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divprint;
    }
}
