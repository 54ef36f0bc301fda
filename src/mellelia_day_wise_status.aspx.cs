/*
 * Builds a day-by-day HTML status table of visitor requests over a date range, for users in the
 * admin or user roles. On submit it lists the distinct slot dates in the range. For each date it
 * runs six count or sum queries over visitor_request joined to payment_details, and appends one
 * table row per date plus a final totals row. It writes the markup into div_mellelia. Each query
 * gets its own command and reader, and Ou1.CloseCon is called once that reader has been read
 * through. The result blocks are shown only when the total registration count is above zero.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public class mellelia_day_wise_status : System.Web.UI.Page
    {
        protected ScriptManager SM1;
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
        protected HtmlGenericControl div_print;
        protected HtmlGenericControl div_mellelia;

        protected void Page_Load(object sender, EventArgs e)
        {
            string[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Page.Request.IsAuthenticated)
            {   //checks whether the logged on user is in any of these roles
                if (Ou1.allow_roles(new string[] { "admin", "user" }, roles))
                {
                }
                else
                {
                    // With false the response keeps going, so the submit handler still runs on a
                    // postback; btn_Submit_Click returns early in that case.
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
            if (Response.IsRequestBeingRedirected)
            {
                return;
            }

            string strSQL = " select convert(char,convert(datetime,date),103)date from ";
            strSQL += " (select convert(char,slot_date_time,101)date from slot_info  ";

            strSQL += " where slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to and slot_id <= 1500";
            strSQL += " group by convert(char,slot_date_time,101))i order by convert(datetime,date) ";

            SqlCommand sqlCmd = new SqlCommand(strSQL);
            sqlCmd.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
            sqlCmd.Parameters.AddWithValue("@slot_date_time_to", Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));
            SqlDataReader sqlRdr = Ou1.GetReaderP(sqlCmd);
            string _by = string.Empty;
            while (sqlRdr.Read())
            {
                if (_by != "")
                {
                    _by += "," + ((string)sqlRdr["date"]).Trim();
                }
                else
                {
                    _by = ((string)sqlRdr["date"]).Trim();
                }
            }

            string[] opArr = _by.Split(',');
            Ou1.CloseCon();
            string melleliaStr = "<table border='1'><tr><td>Date of Visit</td><td>Approved Requests</td><td>Rejected Requests</td><td>Pending Requests</td><td>Total Registration</td><td>Total Visitors(Applied)</td><td>Total Visitors(Approved)</td></tr>";

            // Running totals across all dates, printed in the last table row in the same order as
            // the header columns.
            int cnt_total_approveds = 0;
            int cnt_total_pendings = 0;
            int cnt_total_rejecteds = 0;
            int cnt_total_visitors = 0;
            int cnt_total_visitor_applied = 0;
            int cnt_total_visitors_approved = 0;

          
            // The inner query groups slots by date as style 101 text. The outer query turns that
            // text back into a datetime to sort chronologically and reformats it as dd/mm/yyyy
            // (style 103), the form the per-date queries compare against. Converting to char
            // without a length pads to 30 characters, which is why the values are trimmed where
            // they are used.
            strSQL = " select convert(char,convert(datetime,date),103)date from ";
            strSQL += " (select convert(char,slot_date_time,101)date from slot_info  ";

            // Only slots with slot_id above 1500 are listed here, so a date whose slots are all at
            // or below that value gets no row.
            strSQL += " where slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to and slot_id > 1500 ";
            strSQL += " group by convert(char,slot_date_time,101))i order by convert(datetime,date) ";

            SqlCommand SqlCmd = new SqlCommand(strSQL);
            SqlCmd.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
            // The upper bound is the day after the to-date and the comparison is strict. For
            // example, a to-date of the 5th becomes a bound of midnight on the 6th, so a slot at
            // 23:59 on the 5th is still included.
            SqlCmd.Parameters.AddWithValue("@slot_date_time_to", Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));
            SqlDataReader SqlRd = Ou1.GetReaderP(SqlCmd);
            string _by1 = string.Empty;
            while (SqlRd.Read())
            {
                if (_by1 != "")
                {
                    // Dates are joined with commas without trimming here; each one is trimmed in
                    // the loop below.
                    _by1 += "," + (string)SqlRd["date"];
                }
                else
                {
                    _by1 = (string)SqlRd["date"];
                }
            }

            // With no matching slots, _by1 stays empty and Split returns one empty string, so the
            // loop still runs once. The queries then match no date, every count is zero,
            // cnt_total_visitors stays 0, and the table is hidden below.
            string[] opArr1 = _by1.Split(',');
            Ou1.CloseCon();


            foreach (string dt in opArr1)
            {


                // Counts every request on this date whatever its approval, keeping only requests
                // whose payment row has pay_status S, D or T or pay_mode M. The same payment
                // condition is repeated in all six queries.
                string strSql1 = " select count(*)cnt_total from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql1 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql1 += " = @slot_date_time ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

                SqlCommand myCommand = new SqlCommand(strSql1);
                // The date is matched as text against convert(char,slot_date_time,103), so it must
                // stay in dd/mm/yyyy form. The column side's trailing padding does not matter
                // because SQL Server equality ignores trailing spaces.
                myCommand.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr = Ou1.GetReaderP(myCommand);

                int cnt_total = 0;
                // count(*) returns exactly one row, so this loop reads once; the cast requires the
                // value to be an int.
                while (dr.Read())
                {
                    cnt_total = (Int32)dr["cnt_total"];
                }
                cnt_total_visitors = cnt_total + cnt_total_visitors;
                Ou1.CloseCon();


                // Same count with approval = 'True' added to the slot subquery; feeds the Approved
                // Requests column.
                string strSql2 = " select count(*)cnt_total_approved from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql2 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql2 += " = @slot_date_time and approval = 'True') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";




                SqlCommand myCommand2 = new SqlCommand(strSql2);
                myCommand2.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr2 = Ou1.GetReaderP(myCommand2);

                int cnt_total_approved = 0;
                while (dr2.Read())
                {
                    cnt_total_approved = (Int32)dr2["cnt_total_approved"];
                }
                cnt_total_approveds = cnt_total_approved + cnt_total_approveds;
                Ou1.CloseCon();


                // Same count with approval = 'False'; feeds the Rejected Requests column.
                string strSql3 = " select count(*)cnt_total_rejected from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql3 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql3 += " = @slot_date_time and approval = 'False') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

                SqlCommand myCommand3 = new SqlCommand(strSql3);
                myCommand3.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr3 = Ou1.GetReaderP(myCommand3);

                int cnt_total_rejected = 0;
                while (dr3.Read())
                {
                    cnt_total_rejected = (Int32)dr3["cnt_total_rejected"];
                }
                Ou1.CloseCon();
                cnt_total_rejecteds = cnt_total_rejected + cnt_total_rejecteds;



                // Same count where approval is null. Its running total is added further down,
                // before this date's row is written.
                string strSql4 = " select count(*)cnt_total_pending from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql4 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql4 += " = @slot_date_time and approval is null ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

                SqlCommand myCommand4 = new SqlCommand(strSql4);
                myCommand4.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr4 = Ou1.GetReaderP(myCommand4);

                int cnt_total_pending = 0;
                while (dr4.Read())
                {
                    cnt_total_pending = (Int32)dr4["cnt_total_pending"];
                }
                Ou1.CloseCon();
                

                // Sums visitor_no instead of counting rows. isnull turns the null sum produced by
                // no matching rows into 0, so the Int32 cast below never meets DBNull.
                string strSql7 = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql7 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql7 += " = @slot_date_time ) and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

                SqlCommand myCommand7 = new SqlCommand(strSql7);
                myCommand7.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr7 = Ou1.GetReaderP(myCommand7);

                int cnt_total_visitor = 0;
                while (dr7.Read())
                {
                    cnt_total_visitor = (Int32)dr7["cnt_total_visitor"];
                }
                Ou1.CloseCon();
                cnt_total_visitor_applied = cnt_total_visitor + cnt_total_visitor_applied;
                
                
                // Same sum limited to approval = 'True'. It reuses the alias cnt_total_visitor,
                // which is the name the reader below asks for.
                string strSql8 = " select isnull(sum(visitor_no),0)cnt_total_visitor from visitor_request vr join payment_details pd on vr.registration_no=pd.RegNo where slot_id in ";
                strSql8 += " (select slot_id from slot_info where convert(char,slot_date_time,103) ";
                strSql8 += " = @slot_date_time and approval = 'True') and (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M')) ";

                SqlCommand myCommand8 = new SqlCommand(strSql8);
                myCommand8.Parameters.AddWithValue("@slot_date_time", dt.Trim());
                SqlDataReader dr8 = Ou1.GetReaderP(myCommand8);

                int cnt_total_visitor_approved = 0;
                while (dr8.Read())
                {
                    cnt_total_visitor_approved = (Int32)dr8["cnt_total_visitor"];
                }

                cnt_total_visitors_approved = cnt_total_visitor_approved + cnt_total_visitors_approved;
                Ou1.CloseCon();

                
                cnt_total_pendings = cnt_total_pending + cnt_total_pendings;


                // The date cell is inserted without encoding.
                melleliaStr = melleliaStr + "<tr><td>" + dt.Trim() + "</td><td>" + cnt_total_approved + "</td><td>" + cnt_total_rejected + "</td><td>" + cnt_total_pending + "</td><td>" + cnt_total + "</td><td>" + cnt_total_visitor + "</td><td>" + cnt_total_visitor_approved + "</td></tr>";
            }

            // Totals row: a blank date cell, then the running totals in header order, closing the
            // table.
            melleliaStr = melleliaStr + "<tr><td></td><td>" + cnt_total_approveds + "</td><td>" + cnt_total_rejecteds + "</td><td>" + cnt_total_pendings + "</td><td>" + cnt_total_visitors + "</td> <td>" + cnt_total_visitor_applied + "</td> <td>" + cnt_total_visitors_approved + "</td> </tr> </table>";
            div_mellelia.InnerHtml = melleliaStr;
            // Visibility depends on cnt_total_visitors, the sum of the per-date request counts.
            // When it is zero, the table is hidden even though its markup was already assigned,
            // the info block is shown, and the alert runs.
            if (cnt_total_visitors > 0)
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
