namespace visitor_emanegment
{
    public partial class rb_status_museum
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.WebControls.Label lbl_header;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_head;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_main;
        protected global::System.Web.UI.WebControls.TextBox txt_reg_no;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_reg_no;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender16;
        protected global::System.Web.UI.WebControls.TextBox txt_dob;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_dob;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.WebControls.Button btn_submit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_status;
        protected global::System.Web.UI.WebControls.Label lbl_reg_no;
        protected global::System.Web.UI.WebControls.Label lbl_name;
        protected global::System.Web.UI.WebControls.Label lbl_date;
        protected global::System.Web.UI.WebControls.Label lbl_dt_book;
        protected global::System.Web.UI.WebControls.Label lbl_status;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_current_status;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_cancel;
        protected global::System.Web.UI.WebControls.LinkButton lnk_permision;
        protected global::System.Web.UI.WebControls.Button btn_cancel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spn_msg;
    }
}
