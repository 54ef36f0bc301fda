namespace visitor_emanegment
{
    public partial class offline_payment_museum
    {
        protected System.Web.UI.ScriptManager SM1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected System.Web.UI.WebControls.TextBox txt_reg_no;
        protected System.Web.UI.WebControls.TextBox txt_name;
        protected System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected System.Web.UI.WebControls.Button btn_search;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected System.Web.UI.WebControls.GridView grd_visitor_list;
        protected System.Web.UI.WebControls.Label lbl_msg;
    }
}
