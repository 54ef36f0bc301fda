/*
 * Counts approved, rejected and pending museum requests, total registrations and applied and
 * approved visitor sums for slots dated in a chosen range, and renders them as a one-row HTML
 * table. Page_Load admits only authenticated users whose roles allow_roles accepts for admin or
 * user; everyone else is redirected to the error page. On submit, a parameterized query lists the
 * museum slot ids in the range, and safe_id_list reduces them to integers. That list is spliced
 * into six further queries, each read fully and followed by Ou1.CloseCon before the next starts.
 * The total registration count decides whether the table or a not-found message is shown.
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

    public class Old_Mellelia_Museum : Page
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
        /// Ou1 and Ot1 belong to this page instance; every query below goes through Ou1.GetReaderP
        /// and is followed by Ou1.CloseCon.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // This is the same report as the visit page, but it reads the _museum tables. The
            // heading echoes the typed dates, HTML-encoded.
            string inner_mellelia = "<div align='center' style='text-decoration: underline'><strong>" +
            "Report From " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_frm.Text.Trim()) + " to " + Microsoft.Security.Application.Encoder.HtmlEncode(txt_doa_to.Text.Trim()) + "</strong></div><br/>";

            // Column order here must match the order in which the six values are appended to the
            // data row.
            inner_mellelia = inner_mellelia + "<table border='1'><tr><td>Approved Requests</td>" +
                      "<td>Rejected Requests</td><td>Pending Requests</td><td>Total Registration</td>" +
                           "<td>Total Visitors(Applied)</td><td>Total Visitors(Approved)</td></tr>";

            int apprv_cnt = 0;
            int rejected_cnt = 0;
            int pend_cnt = 0;
            int tot_visitor_applied_cnt = 0;
            int tot_visitor_approved_cnt = 0;
            // tot_reg_count is the figure later tested to choose between the report and the info
            // panel.
            int tot_reg_count = 0;

            // The slot ids come from slot_info_museum; FOR XML PATH('') concatenates them as ",
            // id" pieces and STUFF swaps the first two characters for a space, so ids 3 and 7 give
            // " 3, 7". No matching slot leaves the value NULL.
            string slot_cte = "select STUFF((SELECT ', ' + CAST(slot_id AS VARCHAR(10)) [text()]\r\n" +
                                     "FROM slot_info_museum\r\n\t\t                " +
                             "where slot_date_time >= @slot_date_time_frm\r\n\t\t                " +
                             "and slot_date_time < @slot_date_time_to\r\n                                     " +
                                     "FOR XML PATH(''), TYPE)\r\n                                    .value" +
                                     "('.','NVARCHAR(MAX)'),1,2,' ') slot_info";
            SqlCommand slot_cmd = new SqlCommand(slot_cte);
            slot_cmd.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
            // The end date is advanced one day and compared with <, so slots at any time on the
            // last chosen day are included, up to but not including the next midnight.
            slot_cmd.Parameters.AddWithValue("@slot_date_time_to",
                Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));

            // The query has no FROM clause and so yields exactly one row; a NULL value becomes an
            // empty string through Convert.ToString and then the word NULL in safe_id_list.
            SqlDataReader slot_drd = Ou1.GetReaderP(slot_cmd);
            while (slot_drd.Read())
                slot_cte = Convert.ToString(slot_drd["slot_info"]);
            Ou1.CloseCon();
            // After this step slot_cte no longer holds SQL but a comma list of integers such as
            // "3,7", ready to be concatenated into the IN clauses.
            slot_cte = safe_id_list(slot_cte);

            // Counts museum requests joined to their payment rows on the listed slots; with "in
            // (NULL)" no row matches and the count is 0.
            string ct_total_reg = " select count(*)cnt_total from visitor_request_museum vr join payment_details_museum pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_total_reg = ct_total_reg + "(" + slot_cte + ")";
            // This payment condition is repeated in all six queries, so the figures share one set
            // of rows, those whose pay_status or pay_mode is among the listed codes.
            ct_total_reg = ct_total_reg + "  and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_total_reg = new SqlCommand(ct_total_reg);
            SqlDataReader drd_total_reg = Ou1.GetReaderP(cmd_total_reg);
            int tot_not_ = 0;
            while (drd_total_reg.Read())
                tot_not_ = (int)drd_total_reg["cnt_total"];
            tot_reg_count = tot_not_ + tot_reg_count;
            Ou1.CloseCon();

            string ct_apprv = " select count(*)cnt_total_approved from visitor_request_museum vr join payment_details_museum pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_apprv = ct_apprv + "(" + slot_cte + ")";
            ct_apprv = ct_apprv + " and approval = 'True' and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_apprv = new SqlCommand(ct_apprv);
            SqlDataReader drd_apprv = Ou1.GetReaderP(cmd_apprv);
            int apprv = 0; while (drd_apprv.Read()) apprv = (int)drd_apprv["cnt_total_approved"];
            apprv_cnt = apprv + apprv_cnt;
            Ou1.CloseCon();

            string ct_reject = " select count(*)cnt_total_rejected from visitor_request_museum vr join payment_details_museum pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_reject = ct_reject + "(" + slot_cte + ")";
            // Rejected requests are those with approval 'False'; together with 'True' and NULL
            // this divides the registrations into three groups that sum to the total when approval
            // holds nothing else.
            ct_reject = ct_reject + " and approval = 'False' and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_reject = new SqlCommand(ct_reject);
            SqlDataReader drd_reject = Ou1.GetReaderP(cmd_reject);
            int reject = 0; while (drd_reject.Read()) reject = (int)drd_reject["cnt_total_rejected"];
            Ou1.CloseCon();
            rejected_cnt = reject + rejected_cnt;

            string ct_pend = " select count(*)cnt_total_pending from visitor_request_museum vr join payment_details_museum pd " +
                "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_pend = ct_pend + "(" + slot_cte + ")";
            ct_pend = ct_pend + " and approval is null " +
                " and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_pend = new SqlCommand(ct_pend);
            SqlDataReader drd_pend = Ou1.GetReaderP(cmd_pend);
            int pend = 0; while (drd_pend.Read()) pend = (int)drd_pend["cnt_total_pending"];
            Ou1.CloseCon();

            // isnull maps the NULL SUM of an empty match to 0; without it the (int) cast on the
            // read value would throw.
            string ct_no_visitor = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request_museum vr join payment_details_museum pd " +
            "on vr.registration_no=pd.RegNo where slot_id in ";
            ct_no_visitor = ct_no_visitor + "(" + slot_cte + ")";
            ct_no_visitor = ct_no_visitor + " and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

            SqlCommand cmd_no_visitor = new SqlCommand(ct_no_visitor);
            SqlDataReader drd_no_visitor = Ou1.GetReaderP(cmd_no_visitor);
            int not_ = 0; while (drd_no_visitor.Read()) not_ = (int)drd_no_visitor["cnt_total_visitor"];
            Ou1.CloseCon();
            tot_visitor_applied_cnt = tot_visitor_applied_cnt + not_;

            //approved no of visitor
            string ct_appr_no_visitor = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request_museum vr join payment_details_museum pd " +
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
            // The values are ints, so no encoding is needed; their order is approved, rejected,
            // pending, registrations, applied visitors, approved visitors.
            inner_mellelia = inner_mellelia + "<tr><td>" + apprv + "</td><td>" +
                reject + "</td><td>" +
                pend + "</td><td>" +
                tot_not_ + "</td><td>" +
                not_ + "</td><td>" +
                apr_not_ +
                "</td></tr>";

            inner_mellelia = inner_mellelia + "</table>";
            div_mellelia.InnerHtml = inner_mellelia;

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
                // With addScriptTags true, ScriptManager wraps the alert in a script block that
                // runs in the browser when the response loads.
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Data not Found');", true);
            }
        }

        /// <summary>
        /// Keeps each comma-separated piece that int.TryParse accepts, in its parsed form, so " 3,
        /// 7 " becomes "3,7"; null or all-invalid input returns the text NULL, which keeps "in
        /// (NULL)" syntactically valid.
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
            // The role check is done on every load, postbacks included.
            {
                string[] roles_ = System.Web.Security.Roles.GetRolesForUser();

                if (Request.IsAuthenticated == true)
                {
                    // The accepted roles admin and user go to allow_roles with the user's own
                    // roles; a true result returns before the redirect.
                    if (Ou1.allow_roles(new string[] { "admin", "user" }, roles_))
                        return;
                }

                // The redirect ends the request.
                Response.Redirect("Error.aspx");
            }
        }
    }
}
