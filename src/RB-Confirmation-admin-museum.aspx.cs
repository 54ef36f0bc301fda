/*
 * Shows an administrator the registration number left in session by an earlier step, once, and
 * only to an authenticated user whom allow_roles accepts for the admin and user roles. Any other
 * request, including every postback, is sent to Error.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;

namespace visitor_emanegment
{
public class RB_Confirmation_admin_museum : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_reg_no;
    protected System.Web.UI.HtmlControls.HtmlGenericControl spn_reg_no;
    public utility Ou1 = new utility();
    public tools Ot1 = new tools();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack && Session["sn_reg_no"]!=null)
        {
                string[] r;
                r = System.Web.Security.Roles.GetRolesForUser();
               
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new string[] { "admin", "user" }, r))
                    {
                        spn_reg_no.InnerText = Session["sn_reg_no"].ToString();
                        // Clearing the key makes a refresh fall into the outer else and redirect,
                        // so the number is shown only once. Redirects pass false, so the request
                        // is not ended there and the page lifecycle continues.
                        Session["sn_reg_no"] = null;
                    }
                    else
                    {
                        Response.Redirect("Error.aspx",false);
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx",false);
                }

        }
        else
        {
            Response.Redirect("Error.aspx",false);
        }
    }
}
}
