namespace visitor_emanegment
{
    public partial class modify_visitor
    {
        protected global::System.Web.UI.ScriptManager SM1;
        protected global::System.Web.UI.UpdatePanel UP1;
        protected global::AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected global::System.Web.UI.WebControls.Panel pnl_info;
        protected global::System.Web.UI.HtmlControls.HtmlTable Table1;
        protected global::System.Web.UI.WebControls.Label lbl_reg_no;
        protected global::System.Web.UI.WebControls.Image img_photo;
        protected global::System.Web.UI.WebControls.TextBox txt_name;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name1;
        protected global::System.Web.UI.WebControls.TextBox txt_dob;
        protected global::System.Web.UI.WebControls.Image cal_Image1;
        protected global::AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
        protected global::System.Web.UI.WebControls.TextBox txt_address1;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator11;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator13;
        protected global::System.Web.UI.WebControls.TextBox txt_address2;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator12;
        protected global::System.Web.UI.WebControls.DropDownList ddl_state;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator Req_ddl_Pstate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_district;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator12;
        protected global::System.Web.UI.WebControls.TextBox txt_mob_nos;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_mobno;
        protected global::System.Web.UI.WebControls.TextBox txt_phone_nos;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::System.Web.UI.WebControls.TextBox txt_email;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator REV_txt_email;
        protected global::System.Web.UI.WebControls.TextBox txt_vehicle_no;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_vehicle_no;
        protected global::System.Web.UI.WebControls.Button btnShowPopup;
        protected global::System.Web.UI.WebControls.Button btn_cancel1;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnClose;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_acc;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected global::System.Web.UI.WebControls.TextBox txt_reg_no;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender Val_txt_Paddress1;
        protected global::System.Web.UI.WebControls.TextBox txt_name_search;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name;
        protected global::AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected global::System.Web.UI.WebControls.Button btn_search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_data;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
