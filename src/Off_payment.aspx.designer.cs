namespace visitor_emanegment
{
    public partial class offline_payment
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.TextBox txt_reg_no;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender Val_txt_Paddress1;
        protected global::System.Web.UI.WebControls.TextBox txt_name;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.WebControls.GridView grd_visitor_list;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
    }
}
