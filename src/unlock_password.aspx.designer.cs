namespace visitor_emanegment
{
    public partial class unlock_password
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnUnlock;
        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
