/*
 * Produces a pay-date report of visitor registration charges from the stored procedure
 * proc_mellelia_visit_pay_date_wise_collection_NEW for a from/to date range. On each request
 * Page_Load sends unauthenticated users, and users that Ou1.allow_roles rejects, to Error.aspx. On
 * submit, the two date strings go to the procedure and its first table is bound to the mellelia1
 * repeater. The report and print sections are then shown, or they are hidden and an alert is
 * raised when no rows return. The footer handler runs inside that bind and writes column totals
 * into six footer labels.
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
    public partial class mellelia_visit_pay_date_wise_collection1 : System.Web.UI.Page
    {
        /// <summary>
        /// Ou1 performs the role check in Page_Load and runs the procedure in the submit handler.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        /// <summary>
        /// The role check runs on every request, postbacks included. Users outside admin,
        /// user, deo or pao are sent to Error.aspx.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            {
                string[] roles = System.Web.Security.Roles.GetRolesForUser();


                if (Request.IsAuthenticated == true)
                {
                    if (Ou1.allow_roles(new[] { "admin", "user", "deo", "pao" }, roles) == true)
                    {
                        // Clearing the header here, on postbacks too, keeps an earlier report's
                        // header from staying visible after a later search that finds nothing.
                        lblHeader.Text = "";

                    }
                    else
                    {
                        // The redirect ends the response, so the rest of the page lifecycle
                        // does not run.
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
            cmd.CommandText = "proc_mellelia_visit_pay_date_wise_collection_NEW";
            cmd.CommandType = CommandType.StoredProcedure;

            // Empty or whitespace-only input becomes SQL NULL; anything else is passed trimmed as
            // a string, so the procedure converts it to a date.
            cmd.Parameters.AddWithValue("@pFrmDate", (txt_doa_frm.Text.Trim() != "" ? (SqlString)txt_doa_frm.Text.Trim() : SqlString.Null));
            cmd.Parameters.AddWithValue("@pToDate", (txt_doa_to.Text.Trim() != "" ? (SqlString)txt_doa_to.Text.Trim() : SqlString.Null));


            DataSet ds = Ou1.fillGridP(cmd);

            // The procedure must return at least one result set, since only Tables[0] is read and
            // a missing table throws here.
            if (ds.Tables[0].Rows.Count > 0)
            {

                // Because the label renders this text as HTML, including the <br/> break, the
                // user-typed dates are HTML-encoded first.
                lblHeader.Text = "Report(Pay Date) of Visitors Registration Charges Collected <br/> for Visiting RB From "
                                + HttpUtility.HtmlEncode(txt_doa_frm.Text.Trim()) + " To " + HttpUtility.HtmlEncode(txt_doa_to.Text.Trim());


                // Binding fires mellelia1_ItemDataBound per row and finally for the footer, which
                // reads this DataTable back from DataSource.
                mellelia1.DataSource = ds.Tables[0];
                mellelia1.DataBind();

                div_mellelia.Visible = true;
                divprint.Visible = true;

            }
            else
            {
                div_mellelia.Visible = false;
                divprint.Visible = false;

                // The alert script runs once the response loads in the browser. Re-registering the
                // same type and key within a request has no effect.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
            }

        }

        protected void mellelia1_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Footer)
            {
                // DataSource is the DataTable set just before DataBind, so this cast succeeds.
                // With zero rows the totals are skipped and the footer labels keep their markup
                // text.
                DataTable dr = (DataTable)mellelia1.DataSource;
                if (dr.Rows.Count > 0)
                {
                    Label lblOnline = (Label)e.Item.FindControl("lblOnlineFooter");
                    Label lblOffline = (Label)e.Item.FindControl("lblOfflineFooter");
                    Label lblTotalAmount = (Label)e.Item.FindControl("lblTotalAmountFooter");

                    Label lblVisitorOnline = (Label)e.Item.FindControl("lblVisitorOnlineFooter");
                    Label lblVisitorManual = (Label)e.Item.FindControl("lblVisitorManualFooter");
                    Label lblTotalVisitor = (Label)e.Item.FindControl("lblTotalVisitorFooter");

                    // The projection is lazy, so each of the six Sum calls enumerates every row
                    // again.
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

                    // Amount cells are unboxed to double and must hold exactly double; a DBNull or
                    // a different numeric type throws InvalidCastException. Amounts 50 and 75.25
                    // sum to "125.25".
                    lblOnline.Text = grandTotal.Sum(k => (double)k.electronic).ToString();
                    lblOffline.Text = grandTotal.Sum(k => (double)k.manual).ToString();
                    lblTotalAmount.Text = grandTotal.Sum(k => (double)k.total).ToString();

                    // Visitor counts must be int values. Sum over int uses checked arithmetic, so
                    // overflow throws instead of wrapping.
                    lblVisitorOnline.Text = grandTotal.Sum(k => (int)k.visi_elec).ToString();
                    lblVisitorManual.Text = grandTotal.Sum(k => (int)k.visi_manual).ToString();
                    lblTotalVisitor.Text = grandTotal.Sum(k => (int)k.visi_total).ToString();

                }
            }
        }
    }
}
