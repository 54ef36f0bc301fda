namespace visitor_emanegment
{
    public partial class RB_Confirmation_admin
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl div_reg_no;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spn_reg_no;
    }
}
