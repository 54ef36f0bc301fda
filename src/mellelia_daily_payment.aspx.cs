/*
 * Serves a date-range payment report. Page_Load checks access on every request. The submit handler
 * passes the two dates to a stored procedure, binds the first returned table to grdReport, and
 * shows or hides the result blocks. Totals come from columns of the first returned row and are
 * held in four string properties, which grdReport_RowDataBound copies into the footer labels.
 * Those properties must be set before DataBind is called, because the footer row is bound during
 * that call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using code_src;
using System.Data.SqlClient;
using System.Data.SqlTypes; 


namespace visitor_emanegment
{
    public class mellelia_daily_payment : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected ScriptManager sc1;
        protected HtmlGenericControl div_info;
        protected HtmlTable tbl_search;
        protected TextBox txt_doa_frm;
        protected Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected RequiredFieldValidator Req_txt_doa_frm;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected RegularExpressionValidator REV_txt_doa_frm;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected TextBox txt_doa_to;
        protected Image cal_Image4;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
        protected RequiredFieldValidator Req_txt_doa_to;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected RegularExpressionValidator Reg_txt_doa_to;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender4;
        protected Button btn_Submit;
        protected HtmlGenericControl div_mellelia;
        protected Label lblHeader;
        protected GridView grdReport;
        protected HtmlGenericControl divprint;

        protected void Page_Load(object sender, EventArgs e)
        {
            string[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Page.Request.IsAuthenticated)
            {
                if (Ou1.allow_roles(new string[] { "admin", "user" }, roles))
                {
                    if (!IsPostBack)
                    {
                        lblHeader.Text = "";
                    }
                }
                else
                {
                    // Redirect with false does not end the response, so the rest of the page
                    // lifecycle still runs, including a clicked button's handler.
                    Response.Redirect("Error.aspx", false);
                }
            }
            else
            {
                Response.Redirect("Error.aspx", false);
            }
        }
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // Because Page_Load redirects without ending the response, a postback from a user who
            // failed the checks still reaches this handler. This check stops it before it queries
            // and binds.
            if (Response.IsRequestBeingRedirected)
            {
                return;
            }
            lblHeader.Text = "";
            SqlCommand cmd_search = new SqlCommand();
            cmd_search.CommandText = "proc_daily_payment_report";
            cmd_search.CommandType = CommandType.StoredProcedure;
            // An empty box sends a database null instead of a date converted through
            // Ot1.getddmmyy, so the stored procedure decides what a missing bound means.
            cmd_search.Parameters.AddWithValue("@p_from_date", (txt_doa_frm.Text.Trim() != "") ? Ot1.getddmmyy(txt_doa_frm.Text.Trim()) : SqlString.Null);
            cmd_search.Parameters.AddWithValue("@p_to_date", (txt_doa_to.Text.Trim() != "") ? Ot1.getddmmyy(txt_doa_to.Text.Trim()) : SqlString.Null);
            // Only the first table of the returned DataSet is used below.
            DataSet ds_search = Ou1.fillGridP(cmd_search);

            if (ds_search.Tables[0].Rows.Count > 0)
            {
                lblHeader.Text = "Date Wise Payment Report From " + txt_doa_frm.Text.Trim() + " To " + txt_doa_to.Text.Trim();
                // The totals are read from row 0 only, so the procedure's result must carry these
                // four columns; a missing column makes the DataRow indexer throw, and a database
                // null becomes an empty string through ToString.
                adult_sum = ds_search.Tables[0].Rows[0]["adult_sum"].ToString();
                child_sum = ds_search.Tables[0].Rows[0]["child_sum"].ToString();
                total_person_sum = ds_search.Tables[0].Rows[0]["total_person_sum"].ToString();
                amount_sum = ds_search.Tables[0].Rows[0]["amount_sum"].ToString();
                
                // DataBind raises grdReport_RowDataBound for each row, the footer included, so the
                // totals assigned just above reach the footer.
                grdReport.DataSource = ds_search.Tables[0];
                grdReport.DataBind();
                div_mellelia.Visible = true;
                divprint.Visible = true;
            }
            else
            {
                div_mellelia.Visible = false;
                divprint.Visible = false;
                // The alert is registered as a startup script with script tags added, so it runs
                // when the returned page loads.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
            }
        }

        /// <summary>
        /// Plain auto-properties, not kept in ViewState: they hold values only during the request
        /// in which btn_Submit_Click sets them.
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
            // Header and data rows are skipped. The footer template must contain labels with these
            // four IDs, because FindControl returns null for a missing one and the Text assignment
            // would then throw.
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
