namespace visitor_emanegment
{
    public partial class payment_receipt
    {
        protected global::System.Web.UI.ScriptManager sc1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDisplay;
        protected global::System.Web.UI.WebControls.Label lbl_regno;
        protected global::System.Web.UI.WebControls.Label lbl_name;
        protected global::System.Web.UI.WebControls.Label lbl_person;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Label lbl_cost;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_paymode;
        protected global::System.Web.UI.WebControls.DropDownList ddl_paymode;
        protected global::System.Web.UI.WebControls.Button btn_cancel;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
