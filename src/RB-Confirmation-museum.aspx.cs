/*
 * Shows a signed-in visitor the registration number stored in session on first load, then ends
 * that visitor's session and forms sign-in. A missing number or an anonymous request goes to
 * RB-Error.aspx, while postbacks do nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src ;

namespace visitor_emanegment
{
public class RB_Confirmation_museum : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_reg_no;
    protected System.Web.UI.HtmlControls.HtmlGenericControl spn_reg_no;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Request.IsAuthenticated)
            {
                if (Session["sn_reg_no"] != null)
                {
                    spn_reg_no.InnerText = Session["sn_reg_no"].ToString();
                    // Clear and SignOut run after the number is copied into the span, so it still
                    // renders on this response.
                    Session.Clear();
                    System.Web.Security.FormsAuthentication.SignOut();
                }
                else
                {
                    Response.Redirect("RB-Error.aspx", false);
                }
            }
            else
            {
                Response.Redirect("RB-Error.aspx", false);
            }
           
        }
    }
}
}
