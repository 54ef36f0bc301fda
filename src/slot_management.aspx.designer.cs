namespace visitor_emanegment
{
    public partial class slot_management
    {
        protected global::System.Web.UI.ScriptManager sc1;
        protected global::System.Web.UI.WebControls.TextBox txtCalender;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkitPlus.CalendarExtenderPlus ajaxCalPlus;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_dob;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
        protected global::System.Web.UI.WebControls.Button btnOK;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trGrid;
        protected global::System.Web.UI.WebControls.Repeater melleliaData;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Button btnReset;
    }
}
