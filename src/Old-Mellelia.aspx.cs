/*
 * Builds a one-row summary of requests and visitors for visit slots dated within a chosen range,
 * and shows it as an HTML table. Page_Load lets the page run only for authenticated users whose
 * roles allow_roles accepts against admin and user, and redirects all others. The submit handler
 * first fetches the ids of slots in the range with a parameterized query. It reduces them to a
 * plain list of integers and splices that list into six count or sum queries that join requests to
 * payments under one payment filter. Each reader is read to its end before Ou1.CloseCon is called
 * and the next query is built.
 */
namespace visitor_emanegment
{
    using code_src;
    using Microsoft.Security.Application;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Old_Mellelia : Page
    {
        protected ScriptManager SM1;
        protected HtmlGenericControl div_print;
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

        /// <summary>
        /// Each page instance makes its own helpers: Ou1 runs every query through GetReaderP and
        /// CloseCon, and Ot1 converts the typed dates with getddmmyy.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // The typed dates go into the heading HTML-encoded. The query range below is
            // built from the parsed dates instead.
            string inner_mellelia = "<div align='center' style='text-decoration: underline'><strong>" +
            "Report From " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_frm.Text.Trim()) + " to " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_to.Text.Trim()) + "</strong></div><br/>";

            // The header cells are written by hand and must keep the same order as the values in
            // the data row built after the queries.
            inner_mellelia = inner_mellelia + "<table border='1'><tr><td>Approved Requests</td>" +
                      "<td>Rejected Requests</td><td>Pending Requests</td><td>Total Registration</td>" +
                           "<td>Total Visitors(Applied)</td><td>Total Visitors(Approved)</td></tr>";

            int apprv_cnt = 0;
            int rejected_cnt = 0;
            int pend_cnt = 0;
            int tot_visitor_applied_cnt = 0;
            int tot_visitor_approved_cnt = 0;
            // tot_reg_count is the total that later decides whether the report or the info panel
            // is shown.
            int tot_reg_count = 0;

            // STUFF over FOR XML PATH joins every matching slot_id into one string and drops the
            // leading separator: slots 5, 9 and 12 give ", 5, 9, 12", and replacing its first two
            // characters with a space gives " 5, 9, 12". With no matching slot the value is NULL.
            string slot_cte = "select STUFF((SELECT ', ' + CAST(slot_id AS VARCHAR(10)) [text()]\r\n" +
                                     "FROM slot_info\r\n\t\t                " +
                             "where slot_date_time >= @slot_date_time_frm\r\n\t\t                " +
                             "and slot_date_time < @slot_date_time_to\r\n                                     " +
                                     "FOR XML PATH(''), TYPE)\r\n                                    .value" +
                                     "('.','NVARCHAR(MAX)'),1,2,' ') slot_info";
            SqlCommand slot_cmd = new SqlCommand(slot_cte);
            slot_cmd.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
            // The end date moves one day on and is compared with <, so every slot on the last
            // chosen day counts whatever its time: an end day D becomes midnight at the start of
            // D+1.
            slot_cmd.Parameters.AddWithValue("@slot_date_time_to",
                Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));

            // The statement has no FROM clause, so it returns exactly one row; a NULL list arrives
            // as DBNull and Convert.ToString turns it into an empty string.
            SqlDataReader slot_drd = Ou1.GetReaderP(slot_cmd);
            while (slot_drd.Read())
                slot_cte = Convert.ToString(slot_drd["slot_info"]);
            Ou1.CloseCon();
            // Only pieces that parse as integers survive, so the result can be pasted into the IN
            // clauses below as SQL text.
            slot_cte = safe_id_list(slot_cte);

            // Counts joined request and payment rows on the chosen slots; when the list is the
            // word NULL the clause reads "in (NULL)", which matches no row, so the count is 0.
            string ct_total_reg = " select count(*)cnt_total from visitor_request vr join payment_details pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_total_reg = ct_total_reg + "(" + slot_cte + ")";
            // The same payment filter closes all six queries, so every column is counted over one
            // set of rows whose pay_status or pay_mode is among the listed codes.
            ct_total_reg = ct_total_reg + "  and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_total_reg = new SqlCommand(ct_total_reg);
            SqlDataReader drd_total_reg = Ou1.GetReaderP(cmd_total_reg);
            int tot_not_ = 0;
            while (drd_total_reg.Read())
                tot_not_ = (int)drd_total_reg["cnt_total"];
            tot_reg_count = tot_not_ + tot_reg_count;
            Ou1.CloseCon();

            string ct_apprv = " select count(*)cnt_total_approved from visitor_request vr join payment_details pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_apprv = ct_apprv + "(" + slot_cte + ")";
            // Approved, rejected and pending split registrations by approval being 'True', 'False'
            // or NULL; if the column holds no other value, the three add up to the total.
            ct_apprv = ct_apprv + " and approval = 'True' and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_apprv = new SqlCommand(ct_apprv);
            SqlDataReader drd_apprv = Ou1.GetReaderP(cmd_apprv);
            int apprv = 0; while (drd_apprv.Read()) apprv = (int)drd_apprv["cnt_total_approved"];
            apprv_cnt = apprv + apprv_cnt;
            Ou1.CloseCon();

            string ct_reject = " select count(*)cnt_total_rejected from visitor_request vr join payment_details pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_reject = ct_reject + "(" + slot_cte + ")";
            ct_reject = ct_reject + " and approval = 'False' and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_reject = new SqlCommand(ct_reject);
            SqlDataReader drd_reject = Ou1.GetReaderP(cmd_reject);
            int reject = 0; while (drd_reject.Read()) reject = (int)drd_reject["cnt_total_rejected"];
            Ou1.CloseCon();
            rejected_cnt = reject + rejected_cnt;

            string ct_pend = " select count(*)cnt_total_pending from visitor_request vr join payment_details pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_pend = ct_pend + "(" + slot_cte + ")";
            ct_pend = ct_pend + " and approval is null " +
                " and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_pend = new SqlCommand(ct_pend);
            SqlDataReader drd_pend = Ou1.GetReaderP(cmd_pend);
            int pend = 0; while (drd_pend.Read()) pend = (int)drd_pend["cnt_total_pending"];
            Ou1.CloseCon();

            // isnull turns the SUM over no rows, which is NULL, into 0, so the (int) cast on the
            // result can't meet DBNull.
            string ct_no_visitor = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request vr join payment_details pd " +
            "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_no_visitor = ct_no_visitor + "(" + slot_cte + ")";
            ct_no_visitor = ct_no_visitor + " and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_no_visitor = new SqlCommand(ct_no_visitor);
            SqlDataReader drd_no_visitor = Ou1.GetReaderP(cmd_no_visitor);
            int not_ = 0; while (drd_no_visitor.Read()) not_ = (int)drd_no_visitor["cnt_total_visitor"];
            Ou1.CloseCon();
            tot_visitor_applied_cnt = tot_visitor_applied_cnt + not_;

            //approved no of visitor
            string ct_appr_no_visitor = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request vr join payment_details pd " +
            "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_appr_no_visitor = ct_appr_no_visitor + "(" + slot_cte + ")";
            ct_appr_no_visitor = ct_appr_no_visitor + " and approval = 'True'" +
                " and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_appr_no_visitor = new SqlCommand(ct_appr_no_visitor);
            SqlDataReader drd_appr_no_visitor = Ou1.GetReaderP(cmd_appr_no_visitor);
            int apr_not_ = 0; while (drd_appr_no_visitor.Read()) apr_not_ = (int)drd_appr_no_visitor["cnt_total_visitor"];
            tot_visitor_approved_cnt = apr_not_ + tot_visitor_approved_cnt;
            Ou1.CloseCon();

            pend_cnt = pend + pend_cnt;
            // All six values are ints, so they go into the HTML without encoding, in the header's
            // order.
            inner_mellelia = inner_mellelia + "<tr><td>" + apprv + "</td><td>" +
                reject + "</td><td>" +
                pend + "</td><td>" +
                tot_not_ + "</td><td>" +
                not_ + "</td><td>" +
                apr_not_ +
                "</td></tr>";

            inner_mellelia = inner_mellelia + "</table>";
            div_mellelia.InnerHtml = inner_mellelia;

            // A zero total hides the print and report panels, shows the info panel and raises a
            // browser alert; any positive total shows the report.
            if (tot_reg_count > 0)
            {
                div_print.Visible = true;
                div_info.Visible = false;
                div_mellelia.Visible = true;
            }
            else
            {
                div_print.Visible = false;
                div_info.Visible = true;
                div_mellelia.Visible = false;
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Data not Found');", true);
            }
        }

        /// <summary>
        /// Splits on commas, trims each piece and keeps it only if int.TryParse accepts it, writing
        /// back the parsed number: " 5, x, 09" gives "5,9". A null input, or one with no valid
        /// piece, returns the word NULL so the IN clause stays valid SQL.
        /// </summary>
        private static string safe_id_list(string ids)
        {
            List<string> safe_ids = new List<string>();
            foreach (string id in (ids ?? string.Empty).Split(','))
            {
                int slot_id;
                if (int.TryParse(id.Trim(), out slot_id))
                    safe_ids.Add(slot_id.ToString());
            }
            return safe_ids.Count > 0 ? string.Join(",", safe_ids.ToArray()) : "NULL";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The role check runs on every request, postbacks included.
            {
                string[] roles_ = System.Web.Security.Roles.GetRolesForUser();

                if (Request.IsAuthenticated == true)
                {
                    // allow_roles gets the accepted names admin and user together with the user's
                    // roles; only a true result ends Page_Load without the redirect.
                    if (Ou1.allow_roles(new string[] { "admin", "user" }, roles_))
                        return;
                }

                // The redirect ends the request, so no code after this runs.
                Response.Redirect("Error.aspx");
            }
        }
    }
}
