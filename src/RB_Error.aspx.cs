/*
 * Ends the session on every load: it signs out of forms authentication, clears session values and
 * calls nocache_store, swallowing any exception so the page still loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using code_src;

namespace visitor_emanegment
{
    public partial class RB_Error : System.Web.UI.Page
    {
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                System.Web.Security.FormsAuthentication.SignOut();
                Session.Clear();
                Ot1.nocache_store();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
