/*
 * Displays the payment outcome that lansaviagepay stored in the session under GPay_Result. It does
 * this only for authenticated users who also have a sn_reg_no session value; everyone else is sent
 * to RB-Error.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using com.toml.dp.util;

namespace visitor_emanegment
{
    public class epayment_confirm_page : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_status;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.IsAuthenticated)
                {
                    if (Session["sn_reg_no"] == null)
                    {
                        // Redirect with its default ending stops the request here, so the line
                        // below is not reached.
                        Response.Redirect("RB-Error.aspx");
                    }

                    // InnerHtml renders the stored message as markup, so its <br/> shows as a line
                    // break.
                    div_status.InnerHtml = Session["GPay_Result"].ToString();
                }
                else
                {
                    Response.Redirect("RB-Error.aspx");
                }
            }
        }
    }
}
