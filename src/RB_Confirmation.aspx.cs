/*
 * Shows the visitor the registration number held in session key sn_reg_no, then ends the visit by
 * clearing the session and signing out. Requests that are not authenticated, or that carry no
 * number, go to RB-Error.aspx instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public partial class RB_Confirmation : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.IsAuthenticated)
                {
                    if (Session["sn_reg_no"] != null)
                    {
                        spn_reg_no.InnerText = Session["sn_reg_no"].ToString();

                        // The session is cleared only after the number has been written, so a
                        // reload finds no sn_reg_no and lands on RB-Error.aspx.
                        Session.Clear();
                        FormsAuthentication.SignOut();
                        
                    }
                    else
                    {
                        Response.Redirect("RB-Error.aspx", false);
                    }
                }
                else
                {
                    Response.Redirect("RB-Error.aspx",false);
                }

            }
        }
    }
}
