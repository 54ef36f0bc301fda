/*
 * Shows the web server's current time beside the database server's getdate() value, read as text
 * through a reader, so the two clocks appear side by side.
 */
namespace visitor_emanegment
{
    using System;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Microsoft.Security.Application;
    using code_src;

    public partial class server_status : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            lbl_app_server.Text = DateTime.Now.ToString();
            SqlCommand cd = new SqlCommand("select convert(varchar,getdate())as dt");
            SqlDataReader dr = Ou1.GetReaderP(cd);
            while (dr.Read())
            { lbl_db_server.Text = Encoder.HtmlEncode((string)dr["dt"]); }
            Ou1.CloseCon();
        }
    }
}
