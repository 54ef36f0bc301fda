/*
 * Lets a signed-in visitor pick a museum visit day, slot and party size, and checks capacity
 * before the next page. bind_data, run on the first request only, fills txt_visit_date with the
 * earliest upcoming day and hands it to time, which fills ddl_slot; txt_visit_date_TextChanged
 * repeats that for a new date. btn_next_Click runs its checks, calls booking_status and, when the
 * slot fits, saves the choices in Session keys ending in _museum before redirecting. BindDate
 * separately serializes the open days as a JSON string.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class lansavia_booking_status_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Ou2 serves only the slot id reader in time; every other query goes through Ou1.
        /// </summary>
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.utility Ou2 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
           
            
            try
            {
                // Binding only on the first request keeps a chosen date and slot across postbacks.
                if (!IsPostBack)
                {
                    if (Request.IsAuthenticated)
                    {
                        bind_data();
                    }
                    else
                    {
                        // Redirecting with false avoids the exception that ending the response
                        // would raise inside this try.
                        Response.Redirect("RB-Error.aspx", false);
                    }
                }
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured while binding data');", true);
            }
        }

        /// <summary>
        /// Upcoming active days in style 111 (yyyy/mm/dd) are concatenated with commas, the last
        /// comma is dropped, and the whole text is serialized as a single JSON string.
        /// </summary>
        public String BindDate()
        {
            Ou1.CloseCon();
            // A day counts only if its midnight (style 102) is after the current time and its slot
            // is active. Sorting casts the year, month and day parts of the dd/mm/yyyy (style 103)
            // text to integers.
            String q1 = @";with data
                                as
                                (
                                SELECT distinct(convert(date,slot_date_time,111)) as dates
                                FROM slot_info_museum
                                where convert(datetime,convert(char,slot_date_time,102)) > getdate()
	                                  and ActiveIdle='False'
                                )
                                select convert(char(10),dates,111) as dates
                                from data
                                order by CAST(right(convert(char(10),dates,103),4) as int),cast(SUBSTRING(convert(char(10),dates,103),4,2) as int),cast(LEFT(convert(char(10),dates,103),2) as int)";
            DataSet ds = Ou1.fillGrid(q1);
            string dates = "";
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dates = dates + dr["dates"].ToString().Trim() + ",";
                }
                dates = dates.Substring(0, dates.Length - 1);
            }
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(dates);
        }
        /// <summary>
        /// Reads only the first row of a day-ordered list that ignores ActiveIdle, so the textbox
        /// receives the soonest future day as dd/mm/yyyy.
        /// </summary>
        private void bind_data()
        {
            String str_sql = " select distinct(convert(char,slot_date_time,103))dates, " +
                    " convert(datetime,convert(char,slot_date_time,102))tst from slot_info_museum " +
                    " where convert(datetime,convert(char,slot_date_time,102)) > getdate() " +
                    " order by convert(datetime,convert(char,slot_date_time,102)) ";
            SqlCommand cmd1 = new SqlCommand(str_sql);
            SqlDataReader dr1 = Ou1.GetReaderP(cmd1);
            String date_bind = "";
            if (dr1.Read())
            {
                date_bind = ((String)dr1["dates"]).Trim();

                txt_visit_date.Text = date_bind;

            }
            Ou1.CloseCon();
            // Adds one day to the parsed value to bound the slot window searched by time.
            DateTime dt_date_visit = Convert.ToDateTime(Ot1.getddmmyy(date_bind)).AddDays(1);
            time(Ot1.getddmmyy(date_bind), dt_date_visit);
        }
        /// <summary>
        /// Yields "False" directly when the selected slot's total from SP_sum_total_of_day_museum
        /// exceeds 875. Otherwise it returns the Boolean from SP_slot_availability_museum as "True"
        /// or "False".
        /// </summary>
        protected String booking_status(string booking_type)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@slot_id", ddl_slot.SelectedValue.Trim());
            cmd.Parameters.AddWithValue("@chkwaiting", "true");
            DataSet ds = Ou1.ExeDataSetSP("SP_sum_total_of_day_museum", cmd);
            string total = ds.Tables[0].Rows[0][0].ToString();
            int A = Convert.ToInt32(total);
            String status = "False";

            if (A > 875)
            {
                return status;
            }
            else
            {

                // One person is added to adults and children, so 2 adults and 1 child send
                // expected 4. Non-numeric input throws and is reported by btn_next_Click's catch.
                int expected = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim()) + 1);
                SqlCommand cmd1 = new SqlCommand();
                cmd1.Parameters.AddWithValue("@slot_id", ddl_slot.SelectedValue.Trim());
                cmd1.Parameters.AddWithValue("@expected", expected.ToString());
                cmd1.Parameters.AddWithValue("@grp_type", booking_type.Trim());
                DataSet ds1 = Ou1.ExeDataSetSP("SP_slot_availability_museum", cmd1);
                status = Convert.ToBoolean(ds1.Tables[0].Rows[0][0]).ToString();

                return status;
            }
        }
        protected void btn_submit_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Any parse or database error here is shown only as "error" in lbl_status.
        /// </summary>
        protected void txt_visit_date_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string str_date_visit = Ot1.getddmmyy(txt_visit_date.Text.Trim());
                DateTime dt_date_visit = Convert.ToDateTime(str_date_visit).AddDays(1);
                time(str_date_visit, dt_date_visit);
            }
            catch (Exception ex)
            {
                lbl_status.Text = "error";
            }
            System.Threading.Thread.Sleep(500);
        }
        /// <summary>
        /// The date text must match style 101 (mm/dd/yyyy) to locate the day's largest slot_id, and
        /// it also opens the slot window. The total for that slot governs the whole day.
        /// </summary>
        private void time(String str_date_visit, DateTime dt_date_visit)
        {
            string dts = str_date_visit;
            // With no slot on the day, isnull yields 0, which the (Int32) cast accepts where NULL
            // would fail.
            String str_sql_id = " select isnull(max(slot_id),0)slot_id from slot_info_museum ";
            str_sql_id += " where convert(char,slot_date_time,101) = @date_avl ";
            SqlCommand cmd_id = new SqlCommand(str_sql_id);
            cmd_id.Parameters.AddWithValue("@date_avl", dts);

            SqlDataReader dr_id = Ou2.GetReaderP(cmd_id);
            int slot_id = 0;
            if (dr_id.Read())
            {
                slot_id = (Int32)dr_id["slot_id"];

            }
            Ou2.CloseCon();

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@slot_id", slot_id);
            cmd.Parameters.AddWithValue("@chkwaiting", "true");
            DataSet ds = Ou1.ExeDataSetSP("SP_sum_total_of_day_museum", cmd);
            string total = ds.Tables[0].Rows[0][0].ToString();
            int A = Convert.ToInt32(total);




            // A total of 875 or more replaces the list with a single "XXX" row reading all slots
            // full.
            if (A >= 875)
            {
                Ou1.bindddl(@"select ('XXX')slot_id,('All Slots are full for the selected Date')slot_nm",
                                   ddl_slot, "slot_id", "slot_nm");
                return;
            }
            else
            {
                Ou1.CloseCon();
                // From style 109 text ending like "11:45:00:000AM", right(…,15) adds one leading
                // space. stuff then overwrites ":00:000" at position 7 with a space, leaving "
                // 11:45 AM".
                String sql_c = " select slot_id,(stuff( right( convert( varchar(26), slot_date_time, 109 ), ";
                sql_c += " 15 ), 7, 7, ' ' ))slot_nm from slot_info_museum ";
                sql_c += " where slot_date_time > @frm_slot_date_time ";
                // Beyond the one-day window and ActiveIdle, slots must follow the start of
                // tomorrow (GETDATE()+1 in style 102), a stricter bound than the comparison with
                // today.
                sql_c += " and slot_date_time <  @to_slot_date_time and ActiveIdle='false' and slot_date_time > CONVERT(VARCHAR(10),GETDATE(),101) and slot_date_time > convert(char,GETDATE()+1,102)";
                SqlCommand cmdp = new SqlCommand(sql_c);
                cmdp.Parameters.AddWithValue("@frm_slot_date_time", str_date_visit);
                cmdp.Parameters.AddWithValue("@to_slot_date_time", dt_date_visit);
                Ou1.bindddlP(cmdp, ddl_slot, "slot_id", "slot_nm");
                // If nothing qualifies, for example for today's date, an "XXX" row says the date
                // is not available.
                if (ddl_slot.Items.Count == 0)
                {
                    Ou1.bindddl(@"select ('XXX')slot_id,('Not Available for selected Date')slot_nm",
                                       ddl_slot, "slot_id", "slot_nm");

                }
            }
        }
        /// <summary>
        /// Checks stop at the first failure: sign-in, validators, the tomorrow cut-off, the family
        /// cap, then slot capacity.
        /// </summary>
        protected void btn_next_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Request.IsAuthenticated)
                {
                    Response.Redirect("RB-Error.aspx", false);
                    return;
                }
                if (!Page.IsValid)
                {
                    lbl_status.Text = "Invalid Input";
                    return;
                }
                // Applies only when the text equals tomorrow in dd/MM/yyyy. After 18:00 on the
                // server clock such a booking is turned away.
                if (txt_visit_date.Text.Trim() == DateTime.Now.AddDays(1).ToString("dd/MM/yyyy"))
                {
                    DateTime dt = DateTime.Now;
                    if (dt.TimeOfDay > Convert.ToDateTime("18:00:00").TimeOfDay)
                    {
                        lbl_status.Text = "Booking For Tommorow can not be taken after 1800 Hrs";
                        return;
                    }
                }
                // For group "F", adults plus children may total 10 at most, without
                // booking_status's extra person: 7 and 3 pass, 7 and 4 fail.
                if (rd_grp_typ.SelectedValue.Trim() == "F" && (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim()) > 10))
                {
                    lbl_status.Text = "More than 10 persons are not allowed in family group";
                    return;
                }
                // booking_status produces its text through Boolean.ToString, so "True" is the only
                // passing value.
                if (booking_status(rd_grp_typ.SelectedValue.Trim()) == "True")
                {
                    Session["sn_grp_type_museum"] = rd_grp_typ.SelectedValue.Trim();
                    Session["sn_slot_museum"] = ddl_slot.SelectedValue.Trim();
                    // Stores adults plus children only; the extra person counted in booking_status
                    // is not included.
                    Session["sn_person_museum"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                    Session["sn_adult_museum"] = txt_accompanied_person.Text.Trim();
                    Session["sn_children_museum"] = txt_children.Text.Trim();
                    Response.Redirect("rb-visit_museum.aspx", false);
                }
                else
                {
                    lbl_status.Text = "Booking Closed Try another slots";
                }
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured ');", true);
            }

        }
        /// <summary>
        /// Builds a copy of the "citizen" forms ticket with empty user data, keeping version, name,
        /// dates and persistence. It encrypts this into the cookie and adds it as HttpOnly.
        /// </summary>
        protected void generate_ticket()
        {
            System.Web.HttpCookie authCookie = System.Web.Security.FormsAuthentication.GetAuthCookie("citizen", false);

            System.Web.Security.FormsAuthenticationTicket oldCookieTicket = System.Web.Security.FormsAuthentication.Decrypt(authCookie.Value);

            System.Web.Security.FormsAuthenticationTicket newCookieTicket = new System.Web.Security.FormsAuthenticationTicket(oldCookieTicket.Version, oldCookieTicket.Name, oldCookieTicket.IssueDate, oldCookieTicket.Expiration, oldCookieTicket.IsPersistent, "");

            authCookie.Value = System.Web.Security.FormsAuthentication.Encrypt(newCookieTicket);

            authCookie.HttpOnly = true;
            Response.Cookies.Add(authCookie);
        }
    }
}
