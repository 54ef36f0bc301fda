namespace visitor_emanegment
{
    public partial class remove_user
    {
        protected global::System.Web.UI.WebControls.Label Msg;
        protected global::System.Web.UI.WebControls.DropDownList ddl_user;
        protected global::System.Web.UI.WebControls.TextBox PasswordTextbox;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator PasswordRequiredValidator;
        protected global::System.Web.UI.WebControls.TextBox PasswordConfirmTextbox;
        protected global::System.Web.UI.WebControls.HiddenField hid_validate;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator PasswordConfirmRequiredValidator;
        protected global::System.Web.UI.WebControls.Label lbl_msg;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button btn_change_pwd;
        protected global::System.Web.UI.WebControls.Button btn_remove_user;
        protected global::System.Web.UI.WebControls.HiddenField txt_hidden;
    }
}
