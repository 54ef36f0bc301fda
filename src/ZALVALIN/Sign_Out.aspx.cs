/*
 * Ends the forms sign-in and the session and calls nocache_store on the first, non-postback
 * request. Clicking lnk_main posts back, which skips that step, and then redirects to the lansavia
 * page.
 */
namespace ZALVALIN
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using code_src;

    public partial class Sign_Out : System.Web.UI.Page
    {
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                FormsAuthentication.SignOut();
                Session.Abandon();
                Ot1.nocache_store();
            }
        }

        protected void lnk_main_Click(object sender, EventArgs e)
        {
            Response.Redirect("~/lansavia.aspx");
        }
    }
}
