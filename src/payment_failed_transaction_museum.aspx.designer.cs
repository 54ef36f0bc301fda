namespace visitor_emanegment
{
    public partial class payment_failed_transaction_museum
    {
        protected global::System.Web.UI.ScriptManager sc1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_search;
        protected global::System.Web.UI.WebControls.TextBox txt_reg_no;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender Val_txt_Paddress1;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_submit;
        protected global::System.Web.UI.WebControls.Label lbl_reg_no;
        protected global::System.Web.UI.WebControls.TextBox txt_rrn;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.TextBox txt_amount;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected global::System.Web.UI.WebControls.Button btn_submit;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
    }
}
