namespace visitor_emanegment
{
    public partial class reschedule
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected global::System.Web.UI.WebControls.Panel pnl_mdl;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date;
        protected global::System.Web.UI.WebControls.Image cal_Image2;
        protected global::AjaxControlToolkit.CalendarExtender Calendarextender1;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_visit_date;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_visit_date;
        protected global::System.Web.UI.WebControls.DropDownList ddl_slot;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_ddl_Pstate;
        protected global::System.Web.UI.WebControls.HiddenField hid_reg_no;
        protected global::System.Web.UI.WebControls.HiddenField hid_email;
        protected global::System.Web.UI.WebControls.HiddenField hid_mob_no;
        protected global::System.Web.UI.WebControls.Button btn_cancel;
        protected global::System.Web.UI.WebControls.Button btn_reschedule;
        protected global::System.Web.UI.WebControls.Button btnShowPopup;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.Panel pnl_info;
        protected global::System.Web.UI.WebControls.TextBox txt_dob;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_dob;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Button btn_continue;
    }
}
