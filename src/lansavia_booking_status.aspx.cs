/*
 * Lets an authenticated user pick a visit date, a time slot and a party size, checks that the slot
 * still has room, and stores the choices in session before moving on to rb-visit.aspx. On first
 * load, bind_data puts the earliest future slot date into the date box and calls time, which fills
 * the slot dropdown unless the day's total has reached the limit. Changing the date runs time
 * again. btn_next_Click validates the form and the next-day cutoff, then calls booking_status.
 * That method sends slot ids up to 1500 to booking_status_old's inline SQL and larger ids to
 * stored procedures. time reads its slot id through Ou2 and runs its other queries through Ou1.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography;
using System.Web.Security;

namespace visitor_emanegment
{
    public partial class lansavia_booking_status : System.Web.UI.Page
    {
        /// <summary>
        /// Main query helper; several methods call CloseCon on it after reading from a data reader,
        /// before issuing further commands.
        /// </summary>
        public code_src.utility Ou1 = new code_src.utility();  
        /// <summary>
        /// Second helper instance, used only inside time for the slot-id lookup.
        /// </summary>
        public code_src.utility Ou2 = new code_src.utility();  
        /// <summary>
        /// Ot1.getddmmyy is applied to the visit-date text before that text is parsed or sent to
        /// SQL.
        /// </summary>
        public code_src.tools Ot1 = new code_src.tools();  
        /// <summary>
        /// Binds data only on the first GET and only for authenticated requests. Redirect with
        /// false does not end the response, so no ThreadAbortException reaches the catch.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    if (Request.IsAuthenticated)
                    {
                        bind_data();
                    }
                    else
                    {
                        Response.Redirect("RB-Error.aspx", false);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while binding is reported as a browser alert through the
                // ScriptManager, and the page still renders.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured while binding data');", true);
            }
             
        }

        /// <summary>
        /// Returns the distinct future dates of active slots as one comma-joined string,
        /// JSON-serialized; style 111 makes each date yyyy/mm/dd text.
        /// </summary>
        public string BindDate()
        {
            // Closes Ou1's connection first, in case an earlier reader left it open, before
            // fillGrid uses it.
            Ou1.CloseCon();
            // The CTE keeps distinct future dates of slots whose ActiveIdle is 'False'. The ORDER
            // BY splits each dd/mm/yyyy (style 103) string into integer year, month and day, so
            // dates sort by calendar order rather than as text.
            string sql = @";with data
                                as
                                (
                                SELECT distinct(convert(date,slot_date_time,111)) as dates
                                FROM slot_info
                                where convert(datetime,convert(char,slot_date_time,102)) > getdate()
	                                  and ActiveIdle='False'
                                )
                                select convert(char(10),dates,111) as dates
                                from data
                                order by CAST(right(convert(char(10),dates,103),4) as int),cast(SUBSTRING(convert(char(10),dates,103),4,2) as int),cast(LEFT(convert(char(10),dates,103),2) as int)";
            System.Data.DataSet ds = Ou1.fillGrid(sql);
            string dates = "";
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dates = dates + dr["dates"].ToString().Trim() + ",";
                }
                // Drops the trailing comma. With no rows this is skipped, so the result is an
                // empty but still quoted JSON string.
                dates = dates.Substring(0, dates.Length - 1);
            }
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(dates);
        }

        /// <summary>
        /// Takes the earliest future slot date as the default visit date, then fills the slot list
        /// for the window from that date to the next day.
        /// </summary>
        private void bind_data()
        {
            // Style 103 gives dd/mm/yyyy text for display; tst is the date-only datetime used for
            // ordering.
            string sql = " select distinct(convert(char,slot_date_time,103))dates, ";
            sql += " convert(datetime,convert(char,slot_date_time,102))tst from slot_info ";
            sql += " where convert(datetime,convert(char,slot_date_time,102)) > getdate() ";
            sql += " order by convert(datetime,convert(char,slot_date_time,102)) ";
            SqlCommand cmd = new SqlCommand(sql);
            SqlDataReader dr = Ou1.GetReaderP(cmd);
            string str_date_visit = "";
            // Only the first, earliest row is read. With no future slots, the text box is left
            // unchanged and an empty string goes on to getddmmyy.
            if (dr.Read())
            {
                str_date_visit = ((string)dr["dates"]).Trim();
                txt_visit_date.Text  = str_date_visit;
            }
            // Closes the reader's connection before time issues more queries through Ou1.
            Ou1.CloseCon();
            // The upper bound of the slot window is the day after the visit date; time compares
            // against it with a strict less-than.
            DateTime dt_date_visit = Convert.ToDateTime(Ot1.getddmmyy(str_date_visit)).AddDays(1);
            time(Ot1.getddmmyy(str_date_visit), dt_date_visit);
        }

        /// <summary>
        /// Inline-SQL capacity check used for slot ids up to 1500. It returns the text "True" or
        /// "False".
        /// </summary>
        protected string booking_status_old(string booking_type)
        {
            // Sums visitor_no over non-rejected requests (approval null or not 'False') on every
            // slot of the same calendar day as the selected slot. The range runs from that day's
            // style-101 date text up to the next day's, and ISNULL makes an empty day return 0.
            string sql = " select isnull(sum(visitor_no),0)sum_max_day from visitor_request where ";
            sql += " (approval is null or approval <> 'False') and slot_id in (select slot_id from slot_info where slot_date_time >= ";
            sql += "(select convert(char,slot_date_time,101) from slot_info where slot_id = @slot_id) ";
            sql += "and slot_date_time < (select convert(char,slot_date_time+1,101) from slot_info ";
            sql += " where slot_id = @slot_id)) ";
            SqlCommand cmd = new SqlCommand(sql);
            cmd.Parameters.AddWithValue("@slot_id", Convert.ToInt32(ddl_slot.SelectedValue.Trim()));
            SqlDataReader dr = Ou1.GetReaderP(cmd);
            string is_available = "False";
            int sum_max_day = 0; 
            while (dr.Read())
            {
                sum_max_day = (int)dr["sum_max_day"];
            }
            // Above 600 visitors for the whole day, the booking is refused whatever its type.
            if (sum_max_day > 600)
            {
                return  is_available;
            }
            Ou1.CloseCon();
            // Type S counts accompanied persons plus children as the expected party.
            if (booking_type == "S")
            {
                // If expected plus already booked exceeds the slot capacity, it still passes while
                // the booked count is at most 10. Example: capacity 50, booked 45, expected 8
                // gives 53 > 50 and 45 > 10, so 'False'. With no bookings the sum is NULL, the
                // comparison is unknown, and the ELSE returns 'True'.
                string sql1 = " select (case when (@expected + ";
                sql1 += " (select sum(visitor_no) from visitor_request where ";
                sql1 += " (approval is null or approval <> 'False') and slot_id=@slot_id) ";
                sql1 += " ) > (select capacity from slot_info where slot_id = @slot_id ) ";
                sql1 += " then (case when ";
                sql1 += " (select sum(visitor_no) from visitor_request where ";
                sql1 += " (approval is null or approval <> 'False') and slot_id=@slot_id) ";
                sql1 += " >10 then 'False' else 'True' end) ";
                sql1 += " else 'True' end )is_available ";
                SqlCommand cmd1 = new SqlCommand(sql1);
                cmd1.Parameters.AddWithValue("@slot_id", Convert.ToInt32(ddl_slot.SelectedValue.Trim()));
                cmd1.Parameters.AddWithValue("@expected", Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim()));
                SqlDataReader dr1 = Ou1.GetReaderP(cmd1);
                while (dr1.Read())
                {
                    is_available = (string)dr1["is_available"]; 
                }
                return is_available;
            }
            else if (booking_type == "F")
            {
                // Type F adds only the accompanied persons, not the children, to the booked sum
                // before comparing with capacity. A NULL sum again falls to 'True'.
                string sql2 = " select (case when ((select sum(visitor_no) from visitor_request where ";
                sql2 += " (approval is null or approval <> 'False') and slot_id = @slot_id ) + @request_no > (select capacity ";
                sql2 += " from slot_info where slot_id = @slot_id ))then 'False' else 'True' end)is_available ";
                SqlCommand cmd2 = new SqlCommand(sql2);
                cmd2.Parameters.AddWithValue("@slot_id", Convert.ToInt32(ddl_slot.SelectedValue.Trim()));
                cmd2.Parameters.AddWithValue("@request_no", Convert.ToInt32(txt_accompanied_person.Text.Trim()));
                SqlDataReader dr2 = Ou1.GetReaderP(cmd2);
                while (dr2.Read())
                {
                    is_available = (string)dr2["is_available"];
                }
                return is_available;
            }
            else
            {
                // Any other group type is refused.
                return "False";
            }
        }

        /// <summary>
        /// Slot ids up to 1500 use the inline check; larger ids use stored procedures. A
        /// non-numeric value, such as the 'XXX' placeholder, makes Convert.ToInt32 throw here.
        /// </summary>
        protected string booking_status(string booking_type)
        {
            if (Convert.ToInt32(ddl_slot.SelectedValue.Trim()) <= 1500)
            {
                return booking_status_old(booking_type);
            } 
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@slot_id", ddl_slot.SelectedValue.Trim());
            cmd.Parameters.AddWithValue("@chkwaiting", "true");
            // SP_sum_total_of_day returns the day total in its first cell; @chkwaiting is passed
            // as the text 'true'.
            DataSet ds = Ou1.ExeDataSetSP("SP_sum_total_of_day", cmd);
            string Stotal=ds.Tables[0].Rows[0][0].ToString(); 
            int total=Convert.ToInt32(Stotal); 
            string is_available = "False";
            // Refuses only when the total is strictly above 875, whereas time hides the slots at
            // 875 or more.
            if (total > 875)
            {
                return  is_available;
            }
            // Unlike booking_status_old, this adds one to accompanied persons plus children; for
            // example, 2 and 1 give a group of 4.
            int grp = Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())+1;
            SqlCommand cmd1 = new SqlCommand(); 
            cmd1.Parameters.AddWithValue("@slot_id", ddl_slot.SelectedValue.Trim());
            cmd1.Parameters.AddWithValue("@expected", grp.ToString());
            cmd1.Parameters.AddWithValue("@grp_type", booking_type.Trim());
            DataSet ds1 = Ou1.ExeDataSetSP("SP_slot_availability", cmd1);
            // The first cell is converted to bool, so the string is "True" or "False", the form
            // that btn_next_Click compares against.
            is_available = Convert.ToBoolean(ds1.Tables[0].Rows[0][0]).ToString();
            return is_available;
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {  
        }

        /// <summary>
        /// Refills the slot list whenever the date text changes; any error only sets lbl_status to
        /// "error".
        /// </summary>
        protected void txt_visit_date_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string str_date_visit = Ot1.getddmmyy(txt_visit_date.Text.Trim ());
                DateTime dt_date_visit = Convert.ToDateTime(str_date_visit).AddDays(1);
                time(str_date_visit, dt_date_visit);
            }
            catch (Exception)
            {
                lbl_status.Text = "error";   
            }
            // Pauses half a second on every call, after the refill attempt.
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Fills ddl_slot with active slots after str_date_visit and before dt_date_visit. When the
        /// day is full or has no such slots, it binds a single 'XXX' placeholder row instead.
        /// </summary>
        private void time(string str_date_visit,DateTime dt_date_visit)
        {
            string slot_date_time = str_date_visit; 
            // Takes the highest slot id whose style-101 (mm/dd/yyyy) date text equals the given
            // date, or 0 if none, and passes it to the day-total procedure.
            string sql_1 = " select isnull(max(slot_id),0)slot_id from slot_info ";
            sql_1 += " where convert(char,slot_date_time,101) = @date_avl ";
            SqlCommand cmd_1 = new SqlCommand(sql_1);
            cmd_1.Parameters.AddWithValue("@date_avl", slot_date_time);
            SqlDataReader dr_1 = Ou2.GetReaderP(cmd_1);
            int slot_id_sel = 0;
            if (dr_1.Read())
            {
                slot_id_sel = (int)dr_1["slot_id"];
            }
            Ou2.CloseCon();
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@slot_id", slot_id_sel);
            cmd.Parameters.AddWithValue("@chkwaiting", "true");
            DataSet ds = Ou1.ExeDataSetSP("SP_sum_total_of_day", cmd);
            string Stotal = ds.Tables[0].Rows[0][0].ToString();
            int total = Convert.ToInt32(Stotal);  
            // At 875 or more for the day, only the "full" placeholder is bound and the slot query
            // is skipped.
            if (total >=875)
            {
                Ou1.bindddl("select ('XXX')slot_id,('All Slots are full for the selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
                return;
            }
            Ou1.CloseCon();
            // slot_nm takes the last 15 characters of the style-109 text and replaces the 7
            // characters from position 7 with a space, so "10:30:00:000AM" becomes "10:30 AM".
            // Slots must also be active and later than midnight at the start of tomorrow (style
            // 102 of GETDATE()+1).
            string sql = " select slot_id,(stuff( right( convert( varchar(26), slot_date_time, 109 ), ";
            sql += " 15 ), 7, 7, ' ' ))slot_nm from slot_info " +
                   "  where slot_date_time > @frm_slot_date_time " +
                   " and slot_date_time <  @to_slot_date_time and ActiveIdle='false' and slot_date_time > CONVERT(VARCHAR(10),GETDATE(),101) and slot_date_time > convert(char,GETDATE()+1,102)"
                   ;
            SqlCommand cmd1 = new SqlCommand(sql);
            // @frm_slot_date_time is the date text and @to_slot_date_time is the next-day
            // DateTime, so the window covers that one day.
            cmd1.Parameters.AddWithValue("@frm_slot_date_time", str_date_visit);
            cmd1.Parameters.AddWithValue("@to_slot_date_time", dt_date_visit); 
            Ou1.bindddlP(cmd1, ddl_slot, "slot_id", "slot_nm");
            // An empty list after binding is replaced by a "Not Available" placeholder, so the
            // dropdown never ends up empty.
            if (ddl_slot.Items.Count == 0)
            {
                Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
            }
        }

        /// <summary>
        /// Runs the checks in order — validators, the next-day cutoff, the family-size limit, then
        /// capacity — before saving session values and redirecting.
        /// </summary>
        protected void btn_next_Click(object sender, EventArgs e)
        {
            try
            {
                 
            if(!this.Page.IsValid)
            {
                lbl_status.Text = "Invalid Input";
                return;
            }
            // A booking for tomorrow is refused once the current time of day is past the parsed
            // 18:00 value. This only matches when the box holds dd/MM/yyyy text.
            if (txt_visit_date.Text.Trim() == DateTime.Now.AddDays(1).ToString("dd/MM/yyyy"))
            {
                DateTime datetime = DateTime.Now;
                if (datetime.TimeOfDay > Convert.ToDateTime("18:00:00 PM").TimeOfDay)
                {
                    lbl_status.Text = "Booking For Tommorow can not be taken after 1800 Hrs"; return;
                }
            }
            // Family groups allow at most 10 accompanied persons plus children; for example, 7 + 4
            // = 11 is refused.
            if (rd_grp_typ.SelectedValue.Trim() == "F" && Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim()) > 10)
            {
                lbl_status.Text = "More than 10 persons are not allowed in family group";
                return;
            }
            // Anything other than the exact text "True" counts as closed.
            if (booking_status(rd_grp_typ.SelectedValue.ToString().Trim()) == "True")
            {
                // Session keys carry the group type, the slot, the total persons (adults plus
                // children, without the +1 used in booking_status) and the two separate counts.
                Session["sn_grp_type"] = rd_grp_typ.SelectedValue.ToString().Trim();
                Session["sn_slot"] = ddl_slot.SelectedValue.ToString().Trim();
                Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                Session["sn_children"] = txt_children.Text.Trim();
                // For unauthenticated requests, a forms ticket for the name 'citizen' is issued
                // before the redirect.
                if(!Request.IsAuthenticated)
                { 
                    generate_ticket();
                }
                Response .Redirect ("rb-visit.aspx",false );
            }
            else
            {
                lbl_status.Text = "Booking Closed Try another slots";
                return;
            }
            }
            catch (Exception)
            {
                // Non-numeric counts, a placeholder slot value or query failures all end here as
                // one generic alert.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured ');", true);
            }
    }

        /// <summary>
        /// Builds the auth cookie for the fixed name 'citizen', decrypts its ticket and re-encrypts
        /// a copy with empty UserData. The cookie is marked HttpOnly and added to the response.
        /// </summary>
        protected void generate_ticket ()
        {
            HttpCookie ck = FormsAuthentication.GetAuthCookie("citizen", false);
            FormsAuthenticationTicket tk = FormsAuthentication.Decrypt(ck.Value);
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(
                                                tk.Version, tk.Name, tk.IssueDate,
                                                tk.Expiration, tk.IsPersistent, "");
            ck.Value = FormsAuthentication.Encrypt(ticket);
            ck.HttpOnly = true;
            Response.Cookies.Add(ck);
        }
    }
}
