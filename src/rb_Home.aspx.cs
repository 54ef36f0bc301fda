/*
 * Entry page for the public visitor. Either link first issues a forms authentication cookie for
 * the fixed user name citizen, then redirects to the booking or status page. generate_ticket
 * decrypts the cookie's ticket and re-encrypts a copy with the same name, dates and persistence
 * but empty user data. It marks the cookie HttpOnly and adds it to the response, so the redirected
 * request carries it.
 */
using System;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public class rb_Home : System.Web.UI.Page
    {
        protected LinkButton lnk_request;
        protected LinkButton lnk_status;

        tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void lnk_request_Click(object sender, EventArgs e)
        {
            generate_ticket();
            Response.Redirect("lansavia_booking_status.aspx", false);
        }
        protected void lnk_status_Click(object sender, EventArgs e)
        {
                generate_ticket();
                Response.Redirect("norsatix-status.aspx", false);
        }
        protected void generate_ticket()
        {
            // Passing false makes the ticket non-persistent, so the cookie lasts only for the
            // browser session.
            HttpCookie ctinzencokkie = FormsAuthentication.GetAuthCookie("citizen", false);
            FormsAuthenticationTicket ticket1 = FormsAuthentication.Decrypt(ctinzencokkie.Value);
            // Create a new ticket used for the cookie.
            FormsAuthenticationTicket ticket2 = new FormsAuthenticationTicket(
                ticket1.Version,
                ticket1.Name,
                ticket1.IssueDate,
                ticket1.Expiration,
                ticket1.IsPersistent,
                String.Empty);

            // Update the authentication ticket stored in the cookie.
            ctinzencokkie.Value = FormsAuthentication.Encrypt(ticket2);
            ctinzencokkie.HttpOnly = true;
            // Save the updated cookie.
            Response.Cookies.Add(ctinzencokkie);
        }
    }
}
