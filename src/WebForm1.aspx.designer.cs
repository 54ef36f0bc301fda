namespace visitor_emanegment
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkitPlus.CalendarExtenderPlus CEPlus;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_visit_date;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date_museum;
        protected global::System.Web.UI.WebControls.Image Image1_museum;
        protected global::AjaxControlToolkitPlus.CalendarExtenderPlus CalendarExtenderPlus1;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date_garden;
        protected global::System.Web.UI.WebControls.Image Image1_garden;
        protected global::AjaxControlToolkitPlus.CalendarExtenderPlus CalendarExtenderPlus2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected global::System.Web.UI.WebControls.Button btn_submit;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
    }
}
