/*
 * Gives an admin or user a way to list the museum requests still waiting on a chosen day and
 * approve as many as that day's remaining capacity allows. Every query uses a one-day range built
 * from the date typed in txt_visit_date. Search only fills the grid through bindgridview. Clearing
 * finds a slot on the day, gets the approved total from SP_sum_total_of_day_museum, selects the
 * waiting requests that fit, and approves each through SP_verify_update_museum. Each approval
 * triggers mail and SMS, and the handler ends by rebinding the grid and showing the approval
 * count.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using code_src;
using System.Data.SqlClient;
using System.Web.Util;

namespace visitor_emanegment
{
    public partial class clear_waiting_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Shared helper behind the role check, queries, stored procedure calls and CloseCon calls.
        /// </summary>
        public utility Ou1 = new code_src.utility();
        /// <summary>
        /// Helper for date conversion, museum cost calculation, mail and SMS.
        /// </summary>
        public tools Ot1 = new code_src.tools();
       
        protected void Page_Load(object sender, EventArgs e)
        {
             
            // This check runs on every request before any button event, so users whose roles fail
            // the admin/user check are redirected to Error.aspx and never reach search or clear.
            String[] roles = Roles.GetRolesForUser();
            
            //checking for user role
            if (!Ou1.allow_roles(new string[] { "admin", "user" }, roles))
            {
                Response.Redirect("Error.aspx");
                return;
            }
        }

        /// <summary>
        /// Fills the grid with the day's waiting requests that have no decision yet, in
        /// waiting-number order. With none, it shows "Record not found" and hides the grid.
        /// </summary>
        public void bindgridview()
        {
            try
            {
            
                string strsql =  " select ROW_NUMBER()over(order by waiting_no asc)as srno, \r\n                                (isnull((select convert(varchar,sum(visitor_no)) \r\n\t\t\t                                from visitor_request_museum \r\n\t\t\t                                where slot_id = vr.slot_id and approval ='True') ,'0')\r\n                                ) +\r\n                                '/'\r\n                                +(select isnull(convert(varchar,sum(visitor_no)),0)sum_max_day \r\n                                from visitor_request_museum \r\n                                where (approval = 'True') \r\n                                and slot_id in (select slot_id \r\n                                                from slot_info_museum \r\n\t\t\t\t                                where slot_date_time >= (select convert(char,slot_date_time,101) \r\n\t\t\t\t\t\t\t\t\t\t\t                                from slot_info_museum \r\n\t\t\t\t\t\t\t\t\t\t\t                                where slot_id = vr.slot_id)\r\n\t\t\t\t\t                                and slot_date_time < (select convert(char,slot_date_time+1,101) \r\n\t\t\t\t\t\t\t\t\t\t\t                                from slot_info_museum \r\n\t\t\t\t\t\t\t\t\t\t\t                                where slot_id = vr.slot_id)\r\n\t\t\t\t                                )\r\n                                )visitor_accepted, waiting_no,\r\n                                registration_no,name,\r\n                                replace(replace(email,'@','[at]'),'.','[dot]')email,\r\n                                rtrim(convert(char,slot_date_time,103))visit_date, \r\n                                (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) \r\n                                    from slot_info_museum \r\n                                    where slot_id = vr.slot_id)slot_info \r\n                                from visitor_request_museum vr join slot_info_museum si on si.slot_id = vr.slot_id \r\n                                where approval is null and waiting_approved='true'";
                // A date getddmmyy and Convert.ToDateTime cannot handle throws and is caught
                // below.
                DateTime visit_date = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date.Text.Trim()));
                // The half-open range covers the whole visit day: from its midnight up to, but not
                // including, the next midnight.
                strsql = strsql + " and slot_date_time>= @waitingdatefrom and slot_date_time < @waitingdateupto ";
                strsql = strsql + " order by waiting_no asc ";
               SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@waitingdatefrom", visit_date);
                cmd.Parameters.AddWithValue("@waitingdateupto", visit_date.AddDays(1));
               cmd.CommandText = strsql;
                // Counting only; the DataSet bound to the grid comes from running the same command
                // again.
                int record_count = Ou1.fillGridP(cmd).Tables[0].Rows.Count;

                if (record_count == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                    return;
                }
                DataSet ds = Ou1.fillGridP(cmd);
                GridView1.DataSource = ds;
                GridView1.DataBind();
                // The info block is hidden only when there is data to show.
                div_info.Visible = false;
                div_grid.Visible = true;
            }
            catch (Exception ex)
            { }
        }
        protected void btn_search_Click(object sender, EventArgs e)
        {
            bindgridview();
        }

        protected void btn_clear_waiting_Click(object sender, EventArgs e)
        {
            // Parsed as in bindgridview, but without a try, so bad input throws out of the
            // handler.
            DateTime visitdate = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date.Text.Trim()));
            // Wrapping the top 1 subquery guarantees one row. A day without slots gives NULL
            // there, which ToString turns into an empty slot_id.
            SqlCommand cmdvisit = new SqlCommand("(select convert (varchar,(select top 1 slot_id from slot_info_museum where\r\n            slot_date_time >= @waitingdatefrom and slot_date_time < @waitingdateupto))slot_id)");
            cmdvisit.Parameters.AddWithValue("@waitingdatefrom", visitdate);
            cmdvisit.Parameters.AddWithValue("@waitingdateupto", visitdate.AddDays(1));
            SqlDataReader rdrvisit = Ou1.GetReaderP(cmdvisit);
            string slot_id = string.Empty;
            while (rdrvisit.Read())
            {
                // Should several rows come back, the last one wins.
                slot_id = rdrvisit["slot_id"].ToString();
            }
            Ou1.CloseCon();


            SqlCommand sqlsp = new SqlCommand();
            sqlsp.Parameters.AddWithValue("@slot_id", slot_id);
            DataSet ds1 = Ou1.ExeDataSetSP("SP_sum_total_of_day_museum", sqlsp);
            // The first cell of the procedure's first table is read as the day's approved total
            // and has to be an integer.
            string sum_visitor_in_slot = ds1.Tables[0].Rows[0][0].ToString();
            int sum_visitor_in_slot_int = Convert.ToInt32(sum_visitor_in_slot);

            Ou1.CloseCon();
            // Remaining places are 875 minus that total, e.g. 600 approved leaves 275 visitors to
            // take.
            int limit_remain = 875 - sum_visitor_in_slot_int;
           
            // The earliest waiting requests by waiting number are taken while their visitors, added
            // up in that order, fit the limit_remain places; none when the day is already full.
            SqlCommand cmd = new SqlCommand(@"select registration_no from (select registration_no, waiting_no,
            sum(visitor_no) over (order by waiting_no) visitors_upto from visitor_request_museum where slot_id in 
            (select  slot_id from slot_info_museum where
                        slot_date_time >= @waitingdatefrom and slot_date_time < @waitingdateupto)
            and waiting_approved='true' and approval is null) w where visitors_upto <= @limit_remain
            order by waiting_no");
            cmd.Parameters.AddWithValue("@limit_remain", limit_remain);
            cmd.Parameters.AddWithValue("@waitingdatefrom", visitdate);
            cmd.Parameters.AddWithValue("@waitingdateupto", visitdate.AddDays(1));
            // One row per registration to approve, already limited to the remaining capacity.
            DataSet ds = Ou1.fillGridP(cmd);
            Ou1.CloseCon();
            int record_count = ds.Tables[0].Rows.Count;
            // Number of successful approvals, reported in the alert.
            int flag = 0;
            // Rows are taken from the end backwards, so the highest waiting numbers are approved
            // and notified first.
            for (; record_count > 0; record_count--)
            {
                SqlCommand cmd1 = new SqlCommand();
                cmd1.Parameters.AddWithValue("@registration_no", ds.Tables[0].Rows[record_count - 1]["registration_no"].ToString());
                cmd1.Parameters.AddWithValue("@approval", "True");
                // The current member's provider key is stored as the approver.
                string user_id = Membership.GetUser().ProviderUserKey.ToString();
                cmd1.Parameters.AddWithValue("@verified_by", user_id);
                // No reject code, sent as SQL NULL, because every request here is approved.
                cmd1.Parameters.AddWithValue("@reject_code", System.Data.SqlTypes.SqlString.Null);
                
                Ou1.CloseCon();
                // Notifications and the count follow only a successful update.
                Boolean success = Ou1.ExecuteSP("SP_verify_update_museum", cmd1);
                if (success)
                {
                    // Reads contact, slot and payment details for the approved request. A missing
                    // payment row yields pay_status 'P' through the left join and isnull.
                    string sql = " select isnull(iswaiting,0)iswaiting,visitor_no,name,email,\r\n\t                                            (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))\r\n\t\t                                            from slot_info_museum where slot_id = vr.slot_id)time , \r\n\t                                            mob_no,tel_no, \r\n                                             (select rtrim(convert(char,slot_date_time,103)))date,\r\n                                            isnull(pd.pay_status,'P') pay_status,\r\n                                            isnull(pd.adult,0) adult_person\r\n                                        from visitor_request_museum vr inner join slot_info_museum si \r\n\t\t                                    on si.slot_id = vr.slot_id \r\n\t                                        left join payment_details_museum pd\r\n\t                                        on vr.registration_no=pd.RegNo\r\n                                        where registration_no = @registration_no";
                    SqlCommand cmd_em = new SqlCommand(sql);
                    cmd_em.Parameters.AddWithValue("@registration_no", ds.Tables[0].Rows[record_count-1]["registration_no"].ToString());
                    SqlDataReader dr_em = Ou1.GetReaderP(cmd_em);
                    string email = "";
                    string date = "";
                    string time = "";
                    string name = "";
                    string pno = "";
                    
                    String approval = "True";
                    String mob_no = string.Empty;
                    String tel_no = string.Empty;
                    String no = "";
                    string pay_status = "";
                    int cost = 0;
                     
                    // The fields keep the last row's values. Without a row, email and the numbers
                    // stay empty, so nothing is sent.
                    while (dr_em.Read())
                    {
                        Boolean waiting = (bool)dr_em["iswaiting"];
                        email = (string)dr_em["email"];
                       
                           date = (string)dr_em["date"];
                           time = (string)dr_em["time"];
                           name = (string)dr_em["name"];
                           mob_no = (string)dr_em["mob_no"];
                            tel_no = (string)dr_em["tel_no"];
                            // The mail call receives the visitor count minus one, e.g. 2 visitors
                            // give "1".
                            no = Convert.ToString((int)dr_em["visitor_no"] - 1);
                            pay_status = (string)dr_em["pay_status"];
                            cost = Ot1.cal_cost_museum(ds.Tables[0].Rows[record_count - 1]["registration_no"].ToString());
                      }
                   Ou1.CloseCon();
                
                    // Mail is sent only for a non-blank address, passing the path of
                    // map_museum.pdf first.
                    if (email.Trim() != "")
                    {
                        string path = Server.MapPath("~/pdf/map_museum.pdf");
                        Ot1.sendmail_museum(path, ds.Tables[0].Rows[record_count - 1]["registration_no"].ToString(), email, date, time,approval,name,no,pay_status,cost);
                    }
                    // Each number is cut to its last ten characters, e.g. "+919876543210" gives
                    // "9876543210"; shorter numbers are ignored.
                    if (mob_no != "" && mob_no.Length > 9)
                    {
                        pno = mob_no.Substring(mob_no.Length - 10, 10);
                    }
                    if (tel_no.Trim() != "" && tel_no.Length > 9)
                    {
                        // Two qualifying numbers are joined with a comma so one sendsms call
                        // reaches both.
                        if (pno != "")
                            pno = pno + ",";
                        pno = pno + tel_no.Substring(tel_no.Length - 10, 10);
                    }
                    // Sends only when at least one ten-character number was gathered.
                    if (pno.Length > 9)
                    {
                         string sms_frm = "Your Request for MuseumTour  with Reg No :" + ds.Tables[0].Rows[record_count-1]["registration_no"].ToString() + " is approved" + ",Your museum visit date is " + date + ":" + time;
                          // For pay status P, the counter amount from cal_cost_museum is appended
                          // to the SMS.
                          if (pay_status.Trim() == "P")
                          {
                              sms_frm = sms_frm + " At the time of visit,you need to pay Rs. " + Ot1.cal_cost_museum(ds.Tables[0].Rows[record_count - 1]["registration_no"].ToString()).ToString() + " at payment Counter through Credit/Debit Card only.";
                          }
                          
                          Ot1.sendsms(pno, sms_frm);
                    }
                    
                    flag++;
                }

            }
            // Refreshes the grid for the same date so it reflects the approvals just made.
            bindgridview();
            // Count and text run together, e.g. "2waiting list approved".
            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('" + flag.ToString() + "waiting list approved');", true);
        }
    }
}
