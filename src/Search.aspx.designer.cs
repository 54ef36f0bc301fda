namespace visitor_emanegment
{
    public partial class Search
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected global::System.Web.UI.WebControls.Panel pnl_info;
        protected global::System.Web.UI.HtmlControls.HtmlTable Table1;
        protected global::System.Web.UI.WebControls.Label lbl_reg_no;
        protected global::System.Web.UI.WebControls.Image img_photo;
        protected global::System.Web.UI.WebControls.Label lbl_name;
        protected global::System.Web.UI.WebControls.Label lbl_pay_status;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAdults;
        protected global::System.Web.UI.WebControls.Label lblAdults;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trChild;
        protected global::System.Web.UI.WebControls.Label lblChildren;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAmount;
        protected global::System.Web.UI.WebControls.Label lblAmount;
        protected global::System.Web.UI.WebControls.Label lbl_dob;
        protected global::System.Web.UI.WebControls.Label lbl_address1;
        protected global::System.Web.UI.WebControls.Label lbl_address2;
        protected global::System.Web.UI.WebControls.Label lbl_address3;
        protected global::System.Web.UI.WebControls.Label lbl_nation;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_passport;
        protected global::System.Web.UI.WebControls.Label lbl_passport;
        protected global::System.Web.UI.WebControls.Label lbl_mob_nos;
        protected global::System.Web.UI.WebControls.Label lbl_email;
        protected global::System.Web.UI.WebControls.Label lbl_vehicle_no;
        protected global::System.Web.UI.WebControls.Label lbl_visiting_area;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_acc;
        protected global::System.Web.UI.WebControls.Label lbl_acc;
        protected global::System.Web.UI.WebControls.Image img_tmp;
        protected global::System.Web.UI.WebControls.HyperLink lnk_doc;
        protected global::System.Web.UI.WebControls.Image imp_temp_perm_ltr;
        protected global::System.Web.UI.WebControls.HyperLink lnk_perm_ltr;
        protected global::System.Web.UI.WebControls.Button btnShowPopup;
        protected global::System.Web.UI.WebControls.Button btn_cancel1;
        protected global::System.Web.UI.WebControls.Button btn_ok;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_acc;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.TextBox txt_reg_no;
        protected global::System.Web.UI.WebControls.TextBox txt_name;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.DropDownList ddl_visit_type;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_data;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
