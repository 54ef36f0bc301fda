/*
 * Shows a signed-in admin or user the registration number held in session key sn_reg_no, then
 * drops only that key, keeping the login and the rest of the session. A postback, a missing
 * number, a missing sign-in or any other role goes to Error.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using code_src;
namespace visitor_emanegment
{
    public partial class RB_Confirmation_admin : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && Session["sn_reg_no"] != null)
            {

                string[] UserRoles = System.Web.Security.Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new string[] { "admin", "user"}, UserRoles))
                    {
                        spn_reg_no.InnerText = Session["sn_reg_no"].ToString();
                        // With the key now null, a reload of this page falls to the last else and
                        // redirects.
                        Session["sn_reg_no"] = null;
                    }
                    else
                    {
                        Response.Redirect("Error.aspx", false);
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx", false);
                }
            }
            else
            {
                Response.Redirect("Error.aspx", false);
            }
        }
    }
}
