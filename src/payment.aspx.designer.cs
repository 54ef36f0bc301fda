namespace visitor_emanegment
{
    public partial class payment
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::AjaxControlToolkit.ModalPopupExtender mdl_contact;
        protected global::System.Web.UI.WebControls.Panel pnl_info;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbl_lansavia;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbl_rbmus;
        protected global::System.Web.UI.WebControls.Button btn_ok;
        protected global::System.Web.UI.WebControls.Button btn_pay;
        protected global::System.Web.UI.WebControls.Label lbl_name;
        protected global::System.Web.UI.WebControls.Label lbl_person;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Label lbl_cost;
        protected global::System.Web.UI.WebControls.Button btn_cancel;
        protected global::System.Web.UI.WebControls.Button btn_proceed;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
    }
}
