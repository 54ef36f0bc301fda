/*
 * Serves a report of visitor registration charges collected between two pay dates, drawn from the
 * stored procedure proc_mellelia_visit_pay_date_wise_collection. Page_Load sends unauthenticated
 * users, and users whom Ou1.allow_roles rejects for admin, user and deo, to Error.aspx. The submit
 * handler passes the two trimmed date strings to the procedure and binds the first result table to
 * the mellelia1 repeater. It then shows the report and print sections, or hides them and raises a
 * browser alert when no rows come back. While that bind runs, the footer handler reads the same
 * table back and writes amount and visitor totals into six footer labels.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using code_src;
using System.Data.SqlTypes;
using System.Linq;

namespace visitor_emanegment
{
    public partial class mellelia_visit_pay_date_wise_collection : System.Web.UI.Page
    {
        /// <summary>
        /// Ou1 supplies the role check and runs the report procedure; a new one is created with
        /// each page instance, so once per request.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        /// <summary>
        /// Checked on every request, postbacks included. Unlike the museum and collection1
        /// pages, "pao" is not in this page's role list.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            {
                string[] roles = System.Web.Security.Roles.GetRolesForUser();


                if (Request.IsAuthenticated == true)
                {
                    if (Ou1.allow_roles(new[] { "admin", "user", "deo" }, roles) == true)
                    {
                        // Clearing the header on every load, postbacks included, means a header
                        // kept in view state from an earlier report only reappears when a submit
                        // finds rows again.
                        lblHeader.Text = "";

                    }
                    else
                    {
                        // The redirect ends the response, so the rest of the lifecycle does not run.
                        Response.Redirect("Error.aspx");
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
        }

        protected void btn_Submit_Click(Object sender, EventArgs e)
        {

            lblHeader.Text = "";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "proc_mellelia_visit_pay_date_wise_collection";
            cmd.CommandType = CommandType.StoredProcedure;

            // A blank or all-space box sends SQL NULL instead of an empty string. Any other value
            // is sent trimmed as text, so the procedure does its own date parsing.
            cmd.Parameters.AddWithValue("@pFrmDate", (txt_doa_frm.Text.Trim() != "" ? (SqlString)txt_doa_frm.Text.Trim() : SqlString.Null));
            cmd.Parameters.AddWithValue("@pToDate", (txt_doa_to.Text.Trim() != "" ? (SqlString)txt_doa_to.Text.Trim() : SqlString.Null));


            DataSet ds = Ou1.fillGridP(cmd);

            // Only the first table of the returned DataSet is read, so the procedure must return
            // at least one result set or this index throws.
            if (ds.Tables[0].Rows.Count > 0)
            {

                // The header is set as markup with a <br/> break, so the typed dates are
                // HTML-encoded before they are joined in.
                lblHeader.Text = "Report(Pay Date) of Visitors Registration Charges Collected <br/> for Visiting RB From "
                                + HttpUtility.HtmlEncode(txt_doa_frm.Text.Trim()) + " To " + HttpUtility.HtmlEncode(txt_doa_to.Text.Trim());


                // DataBind raises mellelia1_ItemDataBound for each row and last for the footer,
                // which reads this DataTable back through DataSource.
                mellelia1.DataSource = ds.Tables[0];
                mellelia1.DataBind();

                div_mellelia.Visible = true;
                divprint.Visible = true;

            }
            else
            {
                div_mellelia.Visible = false;
                divprint.Visible = false;

                // The alert runs after the page loads in the browser. A second registration with
                // the same type and key in one request is ignored.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
            }

        }

        protected void mellelia1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Footer)
            {
                // The cast holds because the submit handler assigns a DataTable just before
                // binding. An empty table skips the totals and leaves the footer labels as the
                // markup sets them.
                DataTable dr = (DataTable)mellelia1.DataSource;
                if (dr.Rows.Count > 0)
                {
                    Label lblOnline = (Label)e.Item.FindControl("lblOnlineFooter");
                    Label lblOffline = (Label)e.Item.FindControl("lblOfflineFooter");
                    Label lblTotalAmount = (Label)e.Item.FindControl("lblTotalAmountFooter");

                    Label lblVisitorOnline = (Label)e.Item.FindControl("lblVisitorOnlineFooter");
                    Label lblVisitorManual = (Label)e.Item.FindControl("lblVisitorManualFooter");
                    Label lblTotalVisitor = (Label)e.Item.FindControl("lblTotalVisitorFooter");

                    // The query is deferred, so each Sum below walks the whole table again.
                    var grandTotal =
                            from k in dr.AsEnumerable()
                            select new
                            {
                                visi_elec = k.Field<object>("VisitorElectronic"),
                                electronic = k.Field<object>("Electronic"),
                                visi_manual = k.Field<object>("VisitorManual"),
                                manual = k.Field<object>("Manual"),
                                visi_total = k.Field<object>("TotalVisitor"),
                                total = k.Field<object>("TotalAmt")
                            };

                    // Each cell is unboxed, so amount columns must hold double values; a DBNull or
                    // decimal cell throws InvalidCastException. For example, Electronic values
                    // 100.5 and 200 give "300.5".
                    lblOnline.Text = grandTotal.Sum(k => (double)k.electronic).ToString();
                    lblOffline.Text = grandTotal.Sum(k => (double)k.manual).ToString();
                    lblTotalAmount.Text = grandTotal.Sum(k => (double)k.total).ToString();

                    // Count columns must hold int. Enumerable.Sum on int is checked, so a total
                    // above int.MaxValue throws OverflowException.
                    lblVisitorOnline.Text = grandTotal.Sum(k => (int)k.visi_elec).ToString();
                    lblVisitorManual.Text = grandTotal.Sum(k => (int)k.visi_manual).ToString();
                    lblTotalVisitor.Text = grandTotal.Sum(k => (int)k.visi_total).ToString();

                }
            }
        }

    }
}
