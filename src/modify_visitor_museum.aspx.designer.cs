namespace visitor_emanegment
{
    public partial class modify_visitor_museum
    {
        protected System.Web.UI.ScriptManager SM1;
        protected System.Web.UI.UpdatePanel UP1;
        protected AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected System.Web.UI.WebControls.Panel pnl_info;
        protected System.Web.UI.HtmlControls.HtmlTable Table1;
        protected System.Web.UI.WebControls.Label lbl_reg_no;
        protected System.Web.UI.WebControls.Image img_photo;
        protected System.Web.UI.WebControls.TextBox txt_name;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name1;
        protected System.Web.UI.WebControls.TextBox txt_dob;
        protected System.Web.UI.WebControls.Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
        protected System.Web.UI.WebControls.TextBox txt_address1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator11;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator13;
        protected System.Web.UI.WebControls.TextBox txt_address2;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator12;
        protected System.Web.UI.WebControls.DropDownList ddl_state;
        protected System.Web.UI.WebControls.RequiredFieldValidator Req_ddl_Pstate;
        protected System.Web.UI.WebControls.DropDownList ddl_district;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator12;
        protected System.Web.UI.WebControls.TextBox txt_mob_nos;
        protected System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_mobno;
        protected System.Web.UI.WebControls.TextBox txt_phone_nos;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.TextBox txt_email;
        protected System.Web.UI.WebControls.RegularExpressionValidator REV_txt_email;
        protected System.Web.UI.WebControls.TextBox txt_vehicle_no;
        protected System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_vehicle_no;
        protected System.Web.UI.WebControls.Button btnShowPopup;
        protected System.Web.UI.WebControls.Button btn_cancel1;
        protected System.Web.UI.WebControls.Button btnUpdate;
        protected System.Web.UI.WebControls.Button btnClose;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_acc;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected System.Web.UI.WebControls.TextBox txt_reg_no;
        protected System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
        protected AjaxControlToolkit.ValidatorCalloutExtender Val_txt_Paddress1;
        protected System.Web.UI.WebControls.TextBox txt_name_search;
        protected System.Web.UI.WebControls.RegularExpressionValidator Req_txt_name;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected System.Web.UI.WebControls.Button btn_search;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_data;
        protected System.Web.UI.WebControls.Label lbl_msg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected System.Web.UI.WebControls.GridView GridView1;
    }
}
