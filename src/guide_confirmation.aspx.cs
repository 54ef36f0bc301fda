/*
 * Shows a guide's new registration number once. On first load it writes sn_reg_no_guide from the
 * session as plain text and then clears the key, so a reload goes to Error.aspx. The home link
 * leads to Login_verify.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using code_src;
using Microsoft.Security.Application;

namespace visitor_emanegment
{
    public class guide_confirmation : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_reg_no;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spn_reg_no;
        protected LinkButton lnk_home;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Session["sn_reg_no_guide"] == null)
                {
                    // Redirect with false does not end the request, so the return is what keeps
                    // the code below from reading the missing value.
                    Response.Redirect("Error.aspx", false);
                    return;
                }

                spn_reg_no.InnerText = Session["sn_reg_no_guide"].ToString();
                Session["sn_reg_no_guide"] = null;
            }
        }

        protected void lnk_home_Click(object sender, EventArgs e)
        {
            Response.Redirect("Login_verify.aspx", false);
        }
    }
}
