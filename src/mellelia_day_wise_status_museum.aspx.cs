/*
 * Builds a day-wise HTML status table of museum visit requests for a chosen date range. The submit
 * handler first lists each distinct day that has a museum slot. For each day it then runs six
 * counting queries over requests joined to their payment rows, keeping only payments with status
 * S, D or T or mode M, and adds a table row and running totals; a final row shows the totals. Each
 * reader from GetReaderP is read to the end and followed by CloseCon before the next query is
 * opened. Only authenticated users who pass allow_roles for admin or user stay on the page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using code_src;
namespace visitor_emanegment
{
    public partial class mellelia_day_wise_status_museum : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {

            String[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Request.IsAuthenticated == true)
            {
                if (Ou1.allow_roles(new String[] { "admin", "user"}, roles) == true)
                {
                    // Returning here is the only way past the check; every other request falls
                    // through to the redirect, whose true argument ends the response.
                    return;
                }
            }
            Response.Redirect("Error.aspx", true);
        }
        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // Grouping by the style 101 text leaves one row per calendar day however many slots it
            // has. Converting back to datetime orders the days by date rather than as text, and
            // style 103 returns them as dd/mm/yyyy. Example: slots at 10:00 and 14:00 on one day
            // give a single row.
            string str = " select convert(char,convert(datetime,date),103)date from ";
                str += " (select convert(char,slot_date_time,101)date from slot_info_museum  ";
                str += " where slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to ";
                str += " group by convert(char,slot_date_time,101))i order by convert(datetime,date) ";
            SqlCommand cmd = new SqlCommand(str);
                cmd.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
                // The end date is moved forward one day and compared with <, so slots anywhere on
                // the last chosen day are included.
                cmd.Parameters.AddWithValue("@slot_date_time_to", System.Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));
            SqlDataReader sqldr = Ou1.GetReaderP(cmd);
            string strdt=string.Empty;
            while (sqldr.Read())
            {
                // char without a length is 30 characters, so each date arrives padded with spaces
                // and is trimmed before joining.
                if (strdt != "")
                {
                    strdt = strdt + "," + ((string)sqldr["date"]).Trim();
                }
                else 
                {
                    strdt = ((string)sqldr["date"]).Trim();
                }
            }
            string[] strarr=strdt.Split(',');
            Ou1.CloseCon();

            string strnormal = "<table border='1'><tr>";
            strnormal += "<td>Date of Visit</td>";
            strnormal += "<td>Approved Requests</td>";
            strnormal += "<td>Rejected Requests</td>";
            strnormal += "<td>Pending Requests</td>";
            strnormal += "<td>Total Registration</td>";
            strnormal += "<td>Total Visitors(Applied)</td>";
            strnormal += "<td>Total Visitors(Approved)</td>";
            strnormal += "</tr>";

            int tot_app = 0;
            int tot_rej = 0;
            int tot_pen = 0;
            int tot_vis = 0;
            int tot_vis_app = 0;
            int cnt_final = 0;
           
            // The loop below walks this list. Here the values are joined untrimmed, so each is
            // trimmed where it is used.
            string strslot = " select convert(char,convert(datetime,date),103)date from ";
                strslot += " (select convert(char,slot_date_time,101)date from slot_info_museum  ";
                strslot += " where slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to  ";
                strslot +=" group by convert(char,slot_date_time,101))i order by convert(datetime,date) ";
            SqlCommand cmdslt = new SqlCommand(strslot);
               cmdslt.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
               cmdslt.Parameters.AddWithValue("@slot_date_time_to", System.Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));
            SqlDataReader sqldrslt = Ou1.GetReaderP(cmdslt);
            string strdts = string.Empty;
            while (sqldrslt.Read())
            {
                if (strdts != "")
                {
                    strdts = strdts + "," + (string)sqldrslt["date"];
                }
                else
                {
                    strdts = (string)sqldrslt["date"];
                }
            }
            // With no matching days the joined string is empty and Split returns one empty
            // element, so the loop still runs once. Every count for that element comes back zero,
            // and the no-data branch below is taken.
            string[] strarrslt = strdts.Split(',');
            Ou1.CloseCon();

            foreach (string strslotid in strarrslt)
            {
                // Each per-day query picks the slots whose dd/mm/yyyy text equals the day string
                // and counts their requests that have a qualifying payment row. This one counts
                // all of them, giving the Total Registration column.
                string strinfo=" select count(*)cnt_total from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinfo +=" (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                strinfo +=" = @slot_date_time ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinfo = new SqlCommand(strinfo);
                cmdinfo.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinfo = Ou1.GetReaderP(cmdinfo);
                int cnt=0;
                // An aggregate with no group by returns exactly one row, so the loop assigns once.
                while (sqldrinfo.Read())
                {
                    cnt = ((int)sqldrinfo["cnt_total"]);
                }
                // cnt_final sums registrations over all days and later decides whether anything is
                // shown.
                cnt_final = cnt + cnt_final;
                Ou1.CloseCon();

                string strinfoapp = " select count(*)cnt_total_approved from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinfoapp +=" (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                // The approved, rejected and pending counts differ only in the approval filter:
                // 'True', 'False' and null.
                strinfoapp +=" = @slot_date_time and approval = 'True') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinfoapp = new SqlCommand(strinfoapp);
                cmdinfoapp.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinfoapp = Ou1.GetReaderP(cmdinfoapp);
                int cntapp = 0;
                while (sqldrinfoapp.Read())
                {
                    cntapp = ((int)sqldrinfoapp["cnt_total_approved"]);
                }
                tot_app = cntapp + tot_app;
                Ou1.CloseCon();

                string strinforej = " select count(*)cnt_total_rejected from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinforej += " (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                strinforej += " = @slot_date_time and approval = 'False') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinforej = new SqlCommand(strinforej);
                cmdinforej.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinforej = Ou1.GetReaderP(cmdinforej);
                int cntrej = 0;
                while (sqldrinforej.Read())
                {
                    cntrej = ((int)sqldrinforej["cnt_total_rejected"]);
                }
                Ou1.CloseCon();
                tot_rej = cntrej + tot_rej;

                string strinfopending = " select count(*)cnt_total_pending from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinfopending += " (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                strinfopending += " = @slot_date_time and approval is null ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinfopending = new SqlCommand(strinfopending);
                cmdinfopending.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinfopending = Ou1.GetReaderP(cmdinfopending);
                int cntpend = 0;
                while (sqldrinfopending.Read())
                {
                    cntpend = ((int)sqldrinfopending["cnt_total_pending"]);
                }
                Ou1.CloseCon();

                // isnull returns 0 instead of NULL for a day with no qualifying requests, so the
                // value read is never DBNull.
                string strinfovisitor = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinfovisitor += " (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                strinfovisitor += " = @slot_date_time ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinfovisitor = new SqlCommand(strinfovisitor);
                cmdinfovisitor.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinfovisitor = Ou1.GetReaderP(cmdinfovisitor);
                int cntvis = 0;
                while (sqldrinfovisitor.Read())
                {
                    cntvis = ((int)sqldrinfovisitor["cnt_total_visitor"]);
                }
                Ou1.CloseCon();
                tot_vis = tot_vis + cntvis;

                // This is the same visitor sum limited to approval 'True', for the Total
                // Visitors(Approved) column.
                string strinfovisitorapp = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request_museum vr join payment_details_museum pd on vr.registration_no=pd.RegNo where slot_id in ";
                strinfovisitorapp+=" (select slot_id from slot_info_museum where convert(char,slot_date_time,103) ";
                strinfovisitorapp += " = @slot_date_time and approval = 'True') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";
                SqlCommand cmdinfovisitorapp = new SqlCommand(strinfovisitorapp);
                cmdinfovisitorapp.Parameters.AddWithValue("@slot_date_time", strslotid.Trim());
                SqlDataReader sqldrinfovisitorapp = Ou1.GetReaderP(cmdinfovisitorapp);
                int cntvisapp = 0;
                while (sqldrinfovisitorapp.Read())
                {
                    cntvisapp = ((int)sqldrinfovisitorapp["cnt_total_visitor"]);
                }
                tot_vis_app = cntvisapp + tot_vis_app;
                Ou1.CloseCon();
                tot_pen = cntpend + tot_pen;


                // Cell order matches the header row: date, approved, rejected, pending,
                // registrations, visitors applied, visitors approved.
                strnormal += "<tr>";
                strnormal += "<td>"+ strslotid.Trim() +"</td>";
                strnormal += "<td>" + cntapp.ToString() + "</td>";
                strnormal += "<td>" + cntrej.ToString() + "</td>";
                strnormal += "<td>" + cntpend.ToString() + "</td>";
                strnormal += "<td>" + cnt.ToString() + "</td>";
                strnormal += "<td>" + cntvis.ToString() + "</td>";
                strnormal += "<td>" + cntvisapp.ToString() + "</td>";
                strnormal += "</tr>";
            }

            // In the totals row the empty first cell sits under Date of Visit, and each other cell
            // holds the sum of its column across all days.
            strnormal += "<tr>";
            strnormal += "<td></td>";
            strnormal += "<td>" + tot_app.ToString() + "</td>";
            strnormal += "<td>" + tot_rej.ToString() + "</td>";
            strnormal += "<td>" + tot_pen.ToString() + "</td>";
            strnormal += "<td>" + cnt_final.ToString() + "</td>";
            strnormal += "<td>" + tot_vis.ToString() + "</td> ";
            strnormal += "<td>" + tot_vis_app.ToString() + "</td> ";
            strnormal += "</tr> </table>";
            div_mellelia.InnerHtml = strnormal;

            // Only the registration total decides whether the report is shown. Example: days with
            // 4, 0 and 2 registrations give 6, and the table and print panel appear; a total of 0
            // hides them and raises a browser alert instead.
            if (cnt_final > 0)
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
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not Found');", true);
            }
        }
    }
}
