/*
 * Master page for the museum pages. On the first, non-postback request it marks the response
 * expired, uncacheable and not to be stored. Its links lead to lansavia_museum.aspx and to the URL
 * in the heritage_office_url app setting.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using code_src;

namespace visitor_emanegment
{
    public partial class master_museum : System.Web.UI.MasterPage
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.Cache.SetNoStore();

            }
        }

        protected void lnk_home_Click(object sender, EventArgs e)
        {
            // Passing false lets the current page finish its processing instead of ending the
            // response at once.
            Response.Redirect("lansavia_museum.aspx", false);
        }
        protected void lnk_poi_Click(object sender, EventArgs e)
        {

            Response.Redirect(System.Configuration.ConfigurationManager.AppSettings["heritage_office_url"], false);
        }

       
    }
}
