/*
 * Approves waiting-list requests for one day as far as that day's visitor cap allows. Search lists
 * the day's requests whose approval is still null and waiting_approved is true. Clear looks up a
 * slot of the date, gets the day's booked total from SP_sum_total_of_day, subtracts it from the
 * cap and selects the waiting registrations that fit. Each selected registration is passed to
 * SP_verify_update with approval True, then the visitor is mailed and sent an SMS. Finally the
 * grid is rebound and an alert reports how many were approved.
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
namespace visitor_emanegment
{
    public class clear_waiting : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected HtmlGenericControl div_info;
        protected TextBox txt_visit_date;
        protected Image cal_Image1;
        protected AjaxControlToolkitPlus.CalendarExtenderPlus CEPlus;
        protected RegularExpressionValidator reg_txt_visit_date;
        protected Button btn_search;
        protected Label lbl_msg;
        protected HtmlGenericControl div_grid;
        protected Button btn_clear_waiting;
        protected GridView GridView1;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            {
                // Only the admin and user roles may stay; the check runs on every request,
                // postbacks included.
                String[] roles = Roles.GetRolesForUser();
                if (Ou1.allow_roles(new String[] { "admin", "user" }, roles))
                {
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
        }
         public void bindgridview()
        {            
            try
            {         
                // visitor_accepted is text of the form
                // approved-for-this-slot/approved-for-the-whole-day, e.g. 40/860, where the day is
                // bounded by the slot's date in style 101 and that date plus one; srno numbers the
                // rows by waiting_no, and email is shown with @ as [at] and every dot as [dot].
                string strcmd = " select ROW_NUMBER()over(order by waiting_no asc)as srno, \r\n                                (isnull((select convert(varchar,sum(visitor_no)) \r\n\t\t\t                                from visitor_request \r\n\t\t\t                                where slot_id = vr.slot_id and approval ='True') ,'0')\r\n                                ) +\r\n                                '/'\r\n                                +(select isnull(convert(varchar,sum(visitor_no)),0)sum_max_day \r\n                                from visitor_request \r\n                                where (approval = 'True') \r\n                                and slot_id in (select slot_id \r\n                                                from slot_info \r\n\t\t\t\t                                where slot_date_time >= (select convert(char,slot_date_time,101) \r\n\t\t\t\t\t\t\t\t\t\t\t                                from slot_info \r\n\t\t\t\t\t\t\t\t\t\t\t                                where slot_id = vr.slot_id)\r\n\t\t\t\t\t                                and slot_date_time < (select convert(char,slot_date_time+1,101) \r\n\t\t\t\t\t\t\t\t\t\t\t                                from slot_info \r\n\t\t\t\t\t\t\t\t\t\t\t                                where slot_id = vr.slot_id)\r\n\t\t\t\t                                )\r\n                                )visitor_accepted, waiting_no,\r\n                                registration_no,name,\r\n                                replace(replace(email,'@','[at]'),'.','[dot]')email,\r\n                                rtrim(convert(char,slot_date_time,103))visit_date, \r\n                                (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) \r\n                                    from slot_info \r\n                                    where slot_id = vr.slot_id)slot_info \r\n                                from visitor_request vr join slot_info si on si.slot_id = vr.slot_id \r\n                                where approval is null and waiting_approved='true'";

                // Convert.ToDateTime parses the getddmmyy result with the current culture; a bad
                // date throws and the empty catch leaves the page unchanged.
                DateTime visit_date = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date.Text.Trim()));
                strcmd += " and slot_date_time>= @waitingdatefrom and slot_date_time < @waitingdateupto ";
                strcmd +=  " order by waiting_no asc " ;

                SqlCommand Cmd = new SqlCommand();
                Cmd.Parameters.AddWithValue("@waitingdatefrom", visit_date);
                Cmd.Parameters.AddWithValue("@waitingdateupto", visit_date.AddDays(1));
                Cmd.CommandText = strcmd;

                // fillGridP runs twice when rows exist, once to count them and once to bind the
                // grid.
                int rws = Ou1.fillGridP(Cmd).Tables[0].Rows.Count;
                if (rws == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                }
                else
                {
                    GridView1.DataSource = Ou1.fillGridP(Cmd);
                    GridView1.DataBind();
                    div_info.Visible = false;
                    div_grid.Visible = true;
                }
            }
         
            catch (Exception)
            {
                 
            }
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            bindgridview();
        }

        protected void btn_clear_waiting_Click(object sender, EventArgs e)
        {
            DateTime visit_date = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date.Text.Trim()));
            // The query returns one row holding a single slot_id of the day (TOP 1 with no
            // ordering) as text; with no slot on that day the value is NULL, and ToString turns it
            // into an empty string.
            SqlCommand Cmd1 = new SqlCommand("(select convert (varchar,(select top 1 slot_id from slot_info where\r\n            slot_date_time >= @waitingdatefrom and slot_date_time < @waitingdateupto))slot_id)");
            Cmd1.Parameters.AddWithValue("@waitingdatefrom", visit_date);
            Cmd1.Parameters.AddWithValue("@waitingdateupto", visit_date.AddDays(1));
            SqlDataReader Reader1 = Ou1.GetReaderP(Cmd1);
            string slot_id=string.Empty;
            while (Reader1.Read())
            {
                slot_id = Reader1["slot_id"].ToString();
            }
            Ou1.CloseCon();
            SqlCommand Cmd2 = new SqlCommand();
            Cmd2.Parameters.AddWithValue("@slot_id",slot_id);
            // The first cell of the procedure's first table is parsed as an int; a non-numeric
            // value makes Convert.ToInt32 throw, and this handler has no catch, so the error
            // reaches the page.
            DataSet sum_total_person_day = Ou1.ExeDataSetSP("SP_sum_total_of_day", Cmd2);
            string sum_total_day_str = sum_total_person_day.Tables[0].Rows[0][0].ToString();
            int sum_total_day = Convert.ToInt32(sum_total_day_str);
            
            Ou1.CloseCon(); 
            // The daily cap is 875 visitors, e.g. 860 already booked leaves 15 places.
            int max_request_day = 875 - sum_total_day;
           
            // The earliest waiting requests by waiting number are taken while their visitors, added
            // up in that order, fit the places left; none when the day is already full.
            SqlCommand Cmd3 = new SqlCommand("select registration_no from (select registration_no, waiting_no,\r\n            sum(visitor_no) over (order by waiting_no) visitors_upto from visitor_request where slot_id in \r\n            (select  slot_id from slot_info where\r\n                        slot_date_time >= @waitingdatefrom and slot_date_time < @waitingdateupto)\r\n            and waiting_approved='true' and approval is null) w where visitors_upto <= @max_request_day\r\n            order by waiting_no");
            // Worked example: with 15 places left and waiting requests of 6, 5 and 7 visitors in
            // waiting order, the running totals are 6, 11 and 18, so only the first two
            // registrations are returned.
            Cmd3.Parameters.AddWithValue("@max_request_day", max_request_day);
            Cmd3.Parameters.AddWithValue("@waitingdatefrom", visit_date);
            Cmd3.Parameters.AddWithValue("@waitingdateupto", visit_date.AddDays(1));
            
            DataSet ds_waiting= Ou1.fillGridP(Cmd3);
            Ou1.CloseCon();
            // The loop walks the returned rows from last to first, so the highest selected waiting
            // number is processed first.
            int rec = ds_waiting.Tables[0].Rows.Count;
            int approved_cntr=0;
            for (; rec>0; rec -- )
            {
                SqlCommand Cmd = new SqlCommand();
                Cmd.Parameters.AddWithValue("@registration_no", ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString());
                Cmd.Parameters.AddWithValue("@approval", "True");
                String verified_by = Membership.GetUser().ProviderUserKey.ToString();
                Cmd.Parameters.AddWithValue("@verified_by", verified_by);
                // reject_code is sent as SQL NULL because each request here is approved.
                Cmd.Parameters.AddWithValue("@reject_code", System.Data.SqlTypes.SqlString.Null);
                Ou1.CloseCon();
                bool vls = Ou1.ExecuteSP("SP_verify_update", Cmd);
                // Mail and SMS follow only a successful SP_verify_update; a failed call skips that
                // visitor and is not counted.
                if (vls)
                {
                    // payment_details is left-joined, so a visitor with no payment row gets
                    // pay_status P and 0 adults; time is the slot time with the leading space
                    // trimmed, and date is dd/mm/yyyy.
                    string sql = " select isnull(iswaiting,0)iswaiting,visitor_no,name,email,\r\n\t                                        (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))\r\n\t\t                                        from slot_info where slot_id = vr.slot_id)time , \r\n\t                                        mob_no,tel_no, \r\n                                             (select rtrim(convert(char,slot_date_time,103)))date,\r\n                                            isnull(pd.pay_status,'P') pay_status,\r\n                                            isnull(pd.adult,0) adult_person\r\n                                        from visitor_request vr inner join slot_info si \r\n\t\t                                    on si.slot_id = vr.slot_id \r\n\t                                        left join payment_details pd\r\n\t                                        on vr.registration_no=pd.RegNo\r\n                                        where registration_no = @registration_no";
            SqlCommand Cmd4 = new SqlCommand(sql);
            Cmd4.Parameters.AddWithValue("@registration_no", ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString());
            SqlDataReader Reader4 = Ou1.GetReaderP(Cmd4);
            String email = "";
            String visit_date4 = "";
            String slot_time = "";
            string waiting = "";
            String name = "";
            String visit_count = "";
            string mobile_no = "";
            string tel_no = "";
            string pay_status = "";
            String approved = "True";
            int pay_amount = 0;
            while (Reader4.Read())
            {

                waiting = Reader4["iswaiting"].ToString();
                // These casts need non-null strings in email, date, time, name, mob_no, tel_no and
                // pay_status; a NULL throws here with no catch.
                email = (String)Reader4["email"];
                visit_date4 = (String)Reader4["date"];
                slot_time = (String)Reader4["time"];
                name = (String)Reader4["name"];
                mobile_no = (string)Reader4["mob_no"];
                tel_no = (string)Reader4["tel_no"];
                // visit_count is one less than visitor_no, e.g. 4 visitors give "3".
                visit_count = Convert.ToString((int)Reader4["visitor_no"] - 1);
                pay_status = (String)Reader4["pay_status"];
                pay_amount = Ot1.cal_cost(ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString());
                
            }
            Ou1.CloseCon();
            if (email.Trim() != "")
            {
                // A blank e-mail skips sendmail; otherwise it receives the mapped path of
                // ~/pdf/rbroute.pdf along with the booking details and amount.
                String srcPath = Server.MapPath("~/pdf/rbroute.pdf");
                Ot1.sendmail(srcPath, ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString(), email, visit_date4, slot_time, approved, name, visit_count, pay_status, pay_amount);
               
            }
            string strbulkmsg = string.Empty;
            // Only numbers longer than nine characters are used, each cut to its last ten
            // characters, e.g. a 12-character mobile number contributes characters 3 to 12; two
            // usable numbers are joined by a comma.
            if (mobile_no != "" && mobile_no.Length > 9)
            {
                strbulkmsg = mobile_no.Substring(mobile_no.Length - 10, 10);
            }

            if (tel_no.Trim() != "" && tel_no.Length > 9)
            {
                if (strbulkmsg != "")
                {
                    strbulkmsg += ",";
                }

                strbulkmsg += tel_no.Substring(tel_no.Length - 10, 10);
            }
           
                
           
            // An SMS is sent only when at least one number was collected; the amount due is added
            // only when pay_status is P, which includes visitors with no payment row.
            if (strbulkmsg.Length > 9)
            {
                String mmsg = "Your Request for LansaVia with Reg No :" + ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString() + " is approved,Your lansavia date is " + visit_date4 + ":" + slot_time;
                if (pay_status.Trim() == "P")
                {
                    mmsg = mmsg + " At the time of visit,you need to pay Rs. " + Ot1.cal_cost(ds_waiting.Tables[0].Rows[rec - 1]["registration_no"].ToString()) + " at payment Counter through Credit/Debit Card only.";
                }
                Ot1.sendsms(strbulkmsg, mmsg);
            }
            approved_cntr++;
                }
            }
            // The grid is rebound for the same date after all selected rows are handled.
            bindgridview();
            // The count is joined to the text with no space, e.g. 3 gives "3waiting list
            // approved".
            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('"+approved_cntr.ToString()+"waiting list approved');", true);
           
        }
    }
}
