/*
 * Landing page for museum visits. Its two links each rewrite the forms-authentication cookie
 * before redirecting to the museum booking page or the museum status page. generate_ticket issues
 * a cookie for the fixed name citizen, copies that ticket's version, dates and persistence into a
 * new ticket with empty user data, encrypts it and adds the cookie to the response as HttpOnly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace visitor_emanegment
{
    public class lansavia_museum : System.Web.UI.Page
    {
        protected LinkButton lnk_request;
        protected LinkButton lnk_status;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void lnk_request_Click(object sender, EventArgs e)
        {
            generate_ticket();
            Response.Redirect("rb-visit_booking_status_museum.aspx", false);
        }

        protected void lnk_status_Click(object sender, EventArgs e)
        {
            generate_ticket();
            Response.Redirect("rb-status_museum.aspx", false);
        }

        protected void generate_ticket()
        {

            HttpCookie cookie = FormsAuthentication.GetAuthCookie("citizen", false);
            FormsAuthenticationTicket ticket1 = FormsAuthentication.Decrypt(cookie.Value);
            // The ticket is rebuilt only to set its user data to an empty string; every other
            // field comes from the one GetAuthCookie just issued.
            FormsAuthenticationTicket newticket = new FormsAuthenticationTicket(ticket1.Version, ticket1.Name, ticket1.IssueDate, ticket1.Expiration, ticket1.IsPersistent, "");
            cookie.Value = FormsAuthentication.Encrypt(newticket);
            cookie.HttpOnly = true;
            Response.Cookies.Add(cookie);
        }
    }
}
