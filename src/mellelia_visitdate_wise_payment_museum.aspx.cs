/*
 * Serves a visit-date payment report from the museum procedure to signed-in users in the admin,
 * user, deo or pao roles and redirects everyone else to Error.aspx. On submit, the dates pass
 * through Ot1.getddmmyy and the pay-mode choice becomes a filter. These go to
 * proc_visitdate_wise_payment_report_museum via Ou1.fillGridP. Totals from the first result row
 * are stored in four page properties before grdReport is bound. The grid's footer handler then
 * copies them into labels, which depends on that order.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using code_src;

namespace visitor_emanegment
{
    public partial class mellelia_visitdate_wise_payment_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Ou1 supplies the role check and the stored-procedure runner; Ot1 supplies getddmmyy for
        /// date conversion.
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
                    // user's roles.
                    if (Ou1.allow_roles(new string[] { "admin", "user", "deo", "pao" }, roles))
                    {
                        lblHeader.Text = "";
                    }
                    else
                    {
                        // The redirect ends the response; the page lifecycle does not run on.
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
            cmd.CommandText = "proc_visitdate_wise_payment_report_museum";
            cmd.CommandType = CommandType.StoredProcedure;
            // Non-empty date text is converted by Ot1.getddmmyy, while empty text is sent as SQL
            // NULL.
            cmd.Parameters.AddWithValue("@p_from_date", txt_doa_frm.Text.Trim() != "" ? Ot1.getddmmyy(txt_doa_frm.Text.Trim()) : SqlString.Null);
            cmd.Parameters.AddWithValue("@p_to_date", txt_doa_to.Text.Trim() != "" ? Ot1.getddmmyy(txt_doa_to.Text.Trim()) : SqlString.Null);
            // The drop-down value "0" stands for all pay modes and becomes NULL. Any other value
            // is sent trimmed.
            cmd.Parameters.AddWithValue("@p_pay_mode", ddlPayMode.SelectedValue.Trim() != "0" ? ddlPayMode.SelectedValue.Trim() : SqlString.Null);

            DataSet ds = Ou1.fillGridP(cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The dates are HTML-encoded because the label text is rendered as markup.
                lblHeader.Text = "Visit Date Wise Payment Report From " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_frm.Text.Trim()) + " To " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_to.Text.Trim()) ;

                // The totals are read from row 0, so the procedure must carry them as columns on
                // that row. For example, amount_sum 450 on row 0 shows "450", and DBNull becomes
                // an empty string.
                adult_sum = ds.Tables[0].Rows[0]["adult_sum"].ToString();
                child_sum = ds.Tables[0].Rows[0]["child_sum"].ToString();
                total_person_sum = ds.Tables[0].Rows[0]["total_person_sum"].ToString();
                amount_sum = ds.Tables[0].Rows[0]["amount_sum"].ToString();

                // The totals must already be stored here, since the footer row is bound during
                // DataBind and reads them.
                grdReport.DataSource = ds.Tables[0];
                grdReport.DataBind();

                div_mellelia.Visible = true;
                divprint.Visible = true;
            }
            else
            {
                div_mellelia.Visible = false;
                divprint.Visible = false;
                // The alert runs on load, and a second registration with the same key in this
                // request is ignored.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
                return;
            }
        }

        /// <summary>
        /// These properties hold values for this request only and are not in view state. They are
        /// null until the submit handler assigns them.
        /// </summary>
        protected string adult_sum
        {
            get;
            set;
        }

        protected string child_sum
        {
            get;
            set;
        }

        protected string total_person_sum
        {
            get;
            set;
        }

        protected string amount_sum
        {
            get;
            set;
        }

        protected void grdReport_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only the footer row is filled. Labels are located by ID in the footer template, so a
            // missing ID makes the assignment throw.
            if (e.Row.RowType == DataControlRowType.Footer)
            {
                Label lbladultFooter = (Label)e.Row.FindControl("lbladultFooter");
                Label lblchildrenFooter = (Label)e.Row.FindControl("lblchildrenFooter");
                Label lblTotalPersonFooter = (Label)e.Row.FindControl("lblTotalPersonFooter");
                Label lblAmtReceivedFooter = (Label)e.Row.FindControl("lblAmtReceivedFooter");

                lbladultFooter.Text = adult_sum;
                lblchildrenFooter.Text = child_sum;
                lblTotalPersonFooter.Text = total_person_sum;
                lblAmtReceivedFooter.Text = amount_sum;
            }
        } 
    }
}
