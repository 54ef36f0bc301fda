namespace visitor_emanegment
{
    public partial class lansavia_booking_status
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::System.Web.UI.WebControls.RadioButtonList rd_grp_typ;
        protected global::System.Web.UI.WebControls.TextBox txt_visit_date;
        protected global::System.Web.UI.WebControls.DropDownList ddl_slot;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_ddl_Pstate;
        protected global::System.Web.UI.WebControls.TextBox txt_accompanied_person;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_txt_accompanied_person;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_accompanied_person;
        protected global::System.Web.UI.WebControls.TextBox txt_children;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::System.Web.UI.WebControls.Label lbl_status;
        protected global::System.Web.UI.WebControls.Button btn_next;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
