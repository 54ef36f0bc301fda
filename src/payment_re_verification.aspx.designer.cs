namespace visitor_emanegment
{
    public partial class payment_re_verification
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.TextBox txtRegNo;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.TextBox txtDOB;

        protected global::System.Web.UI.WebControls.Image imgCal;

        protected global::AjaxControlToolkit.CalendarExtender calExtender;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_visit_date;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Button btnUpdateAllPending;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::System.Web.UI.WebControls.Label lbl_msg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_status;

        protected global::System.Web.UI.WebControls.GridView gv1;
    }
}
