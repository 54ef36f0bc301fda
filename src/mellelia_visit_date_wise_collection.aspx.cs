/*
 * Serves a date-range collection report to signed-in users in the admin, user, deo or pao roles
 * and sends everyone else to Error.aspx. Ou1 does both the role check and the data access. The
 * submit handler passes the two date boxes to the stored procedure, binds the first result table
 * to the mellelia1 repeater and shows the report and print sections, or hides them and raises a
 * browser alert when no rows return. While that DataBind runs, the repeater's footer handler
 * totals the same DataTable.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using code_src;

namespace visitor_emanegment
{
    public partial class mellelia_visit_date_wise_collection : System.Web.UI.Page
    {
        /// <summary>
        /// Ou1 supplies allow_roles for the role check and fillGridP for running the stored
        /// procedure.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        /// <summary>
        /// Roles are checked on every request, postbacks such as the submit click included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            {
                string[] roles;
                roles = System.Web.Security.Roles.GetRolesForUser();

                if (Request.IsAuthenticated)
                {
                    // Access depends on Ou1.allow_roles comparing these four role names with the
                    // user's roles. The header is cleared on each request that passes.
                    if (Ou1.allow_roles(new string[] { "admin", "user", "deo", "pao" }, roles))
                    {
                        lblHeader.Text = "";
                    }
                    else
                    {
                        Response.Redirect("Error.aspx");
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
        }

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            lblHeader.Text = ""; 
           
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "proc_mellelia_visit_date_wise_collection";
            cmd.CommandType = CommandType.StoredProcedure;
            // A date box that is empty after trimming is sent as SQL NULL. Any other text is sent
            // as typed, with no date conversion here.
            cmd.Parameters.AddWithValue("@pFrmDate", txt_doa_frm.Text.Trim() != "" ? txt_doa_frm.Text.Trim() : SqlString.Null);
            cmd.Parameters.AddWithValue("@pToDate", txt_doa_to.Text.Trim() != "" ? txt_doa_to.Text.Trim() : SqlString.Null);

            // Only the first table of the returned DataSet is read, so fillGridP must return at
            // least one table.
            DataSet ds = Ou1.fillGridP(cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The dates are HTML-encoded because the label renders its text as markup, where
                // the literal <br/> must still break the line.
                lblHeader.Text = "Report of Visitors Registration Charges Collected <br/> for Visiting RB From " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_frm.Text.Trim()) + " To " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_to.Text.Trim());

                // DataSource must be a DataTable set before DataBind, because the footer handler
                // casts DataSource back to DataTable during this bind.
                mellelia1.DataSource = ds.Tables[0];
                mellelia1.DataBind();

                div_mellelia.Visible = true;
                divprint.Visible = true;
            }
            else
            {
                div_mellelia.Visible = false;
                divprint.Visible = false;
                // The startup script runs when the response loads. A second registration under the
                // same key in one request is ignored.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
                return;
            }
        }

        protected void mellelia1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Only the footer item is touched. The footer is created after every data item, so its
            // totals cover all bound rows.
            if (e.Item.ItemType == ListItemType.Footer )
            {
                DataTable t1 = (DataTable)mellelia1.DataSource;
                // With zero rows the footer labels keep whatever text the markup gives them.
                if (t1.Rows.Count > 0)
                {
                    Label lblOnlineFooter = (Label)e.Item.FindControl("lblOnlineFooter");
                    Label lblOfflineFooter = (Label)e.Item.FindControl("lblOfflineFooter");
                    Label lblTotalAmountFooter = (Label)e.Item.FindControl("lblTotalAmountFooter");

                    Label lblVisitorOnlineFooter = (Label)e.Item.FindControl("lblVisitorOnlineFooter");
                    Label lblVisitorManualFooter = (Label)e.Item.FindControl("lblVisitorManualFooter");
                    Label lblTotalVisitorFooter = (Label)e.Item.FindControl("lblTotalVisitorFooter");

                    var query = from c in t1.AsEnumerable()
                        select new {
                            // Each field is read as object and unboxed in the sums, so the amount
                            // columns must hold double and the visitor columns int. A null or
                            // differently typed value makes the unbox throw.
                            VisitorOnline = c.Field<object>("VisitorElectronic"),
                            Online = c.Field<object>("Electronic"),
                            VisitorManual = c.Field<object>("VisitorManual"),
                            Manual = c.Field<object>("Manual"),
                            TotalVisitor = c.Field<object>("TotalVisitor"),
                            Total = c.Field<object>("TotalAmt")
                        };

                    // Each Sum enumerates the query again, which means six passes over the table.
                    // For example, Electronic values 120.5 and 79.5 give "200", formatted in the
                    // current culture.
                    lblOnlineFooter.Text = query.Sum(k => (double)k.Online).ToString();
                    lblOfflineFooter.Text = query.Sum(k => (double)k.Manual).ToString();
                    lblTotalAmountFooter.Text = query.Sum(k => (double)k.Total).ToString();

                    // The int sums use checked arithmetic, so a total past int.MaxValue throws
                    // OverflowException. For example, VisitorElectronic values 3 and 4 give "7".
                    lblVisitorOnlineFooter.Text = query.Sum(k => (int)k.VisitorOnline).ToString();
                    lblVisitorManualFooter.Text = query.Sum(k => (int)k.VisitorManual).ToString();
                    lblTotalVisitorFooter.Text = query.Sum(k => (int)k.TotalVisitor).ToString();

                }
            }
        }
            
    }
}
