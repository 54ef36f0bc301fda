/*
 * Master page shared by the visitor pages. On a first, non-postback load it marks the response as
 * expired, uncacheable and not storable. Its link buttons send the user either to lansavia.aspx or
 * to the address stored under head_office_url in appSettings.
 */
using System;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace visitor_emanegment
{
    public class Rb_MASTER : System.Web.UI.MasterPage
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected LinkButton lnk_home;
        protected ContentPlaceHolder ContentPlaceHolder1;

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                // An expiry a minute in the past, together with NoCache and NoStore, keeps
                // browsers and proxies from serving a stored copy when the user goes back.
                Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetNoStore();
            }
        }

        protected void lnk_home_Click(object sender, EventArgs e)
        {
            Response.Redirect("lansavia.aspx", false);
        }
        protected void lnk_poi_Click(object sender, EventArgs e)
        {
            Response.Redirect(System.Configuration.ConfigurationManager.AppSettings["head_office_url"], false);
        }
    }
}
