/*
 * Booking entry page, gated by Ou1.allow_roles on the user, officer, admin and poi roles. It lists
 * the open slots for a chosen date, shows approved counts for the slot and its day, and on Next
 * checks group size and the day cap. The choice is then stored in the session before redirecting
 * to norsatix-visit_admin.aspx. time() fills ddl_slot, and slot_info() refreshes the count label
 * when the date or slot changes. Other users must pass booking_status, which picks between a
 * direct SQL sum and the SP_sum_total_of_day procedure by slot id. Admin and poi skip the cap and
 * may create a missing slot through a confirmation popup. Each slot lookup builds its key as the
 * converted date, a space, and the trimmed slot text.
 */
using System;
using System.Data;
using System.Collections.Generic;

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
    public class lansavia_booking_status_admin : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected AjaxControlToolkit.ModalPopupExtender mdlMessageBox;
        protected Panel pnlMessagePopUp;
        protected Label lblAlertMessage;
        protected Button btnYes;
        protected Button btnNo;
        protected Button btnShowMessagePopup;
        protected RadioButtonList rd_grp_typ;
        protected TextBox txt_visit_date;
        protected Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected RequiredFieldValidator Req_txt_visit_date;
        protected RegularExpressionValidator reg_txt_visit_date;
        protected DropDownList ddl_slot;
        protected RequiredFieldValidator Req_ddl_Pstate;
        protected Label lbl_slot_status;
        protected TextBox txt_accompanied_person;
        protected RequiredFieldValidator Req_txt_accompanied_person;
        protected RegularExpressionValidator Reg_txt_accompanied_person;
        protected TextBox txt_children;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Label lbl_status;
        protected Button btn_next;
        protected ValidationSummary ValidationSummary1;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // If allow_roles rejects the user's roles, the request goes to Error.aspx. On first
            // load, the date box is set to today and the slot list is filled for that day.
            string[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Ou1.allow_roles(new String[] { "user", "officer", "admin", "poi" }, roles))
            {
                if (!IsPostBack)
                {
                     txt_visit_date.Text = DateTime.Today.ToString("dd/MM/yyyy");
                     string str_visit_date = Ot1.getddmmyy(txt_visit_date.Text.Trim());

                     // The upper bound is the day after the chosen date, so time() covers one
                     // calendar day.
                     DateTime dt_visit_date = Convert.ToDateTime(str_visit_date).AddDays(1);

                     time(str_visit_date, dt_visit_date);
                }
            }
            else
            {
                Response.Redirect("Error.aspx");
            }
            
        }
        protected void fillAllSlots()
        {
            // These texts have the same 'h:mm AM' shape as the trimmed slot names from time(), so
            // date plus a space plus one of them matches slot_date_time in later lookups. Keys
            // equal values, so the shown text and the posted value are identical.
            string[] slots = { "9:00 AM", "9:30 AM", "10:00 AM", "10:30 AM", "11:00 AM", "11:30 AM", "12:00 PM", "12:30 PM", "1:00 PM", "1:30 PM", "2:00 PM", "2:30 PM", "3:00 PM", "3:30 PM", "4:00 PM" };
            Dictionary<string, string> dfill = new Dictionary<string, string>();
            foreach(string x in slots)
            {
                dfill.Add(x, x);
            }
            ddl_slot.DataSource = dfill;
            ddl_slot.DataTextField = "Value";
            ddl_slot.DataValueField = "Key";
            ddl_slot.DataBind();
        }
        protected string booking_status(string booking_type)
        {
            SqlCommand com_sltid = new SqlCommand();
            // Finds the id of the selected slot. If none exists, slt_idxx stays 0, which the check
            // below treats like any id up to 1500 and sends to booking_status_old.
            com_sltid.CommandText = "select slot_id from slot_info \r\n" +
                                            "where slot_date_time = @p_slot_date_time";
            com_sltid.Parameters.AddWithValue("@p_slot_date_time", (Ot1.getddmmyy(txt_visit_date.Text.Trim()))+" " +ddl_slot.SelectedValue.Trim()); 
            DataSet ds = Ou1.fillGridP(com_sltid);

            int slt_idxx = 0;
            if (ds.Tables[0].Rows.Count > 0)
            {
                slt_idxx = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
            }
            if(slt_idxx<=1500){
                return booking_status_old(booking_type);
            }
            else{
                SqlCommand com2 = new SqlCommand();
                com2.Parameters.AddWithValue("@slot_id", slt_idxx);
                // For higher ids, the day total is the first cell of the procedure's first result
                // table.
                DataSet ds1 = Ou1.ExeDataSetSP("SP_sum_total_of_day", com2);

                string total_day = ds1.Tables[0].Rows[0][0].ToString();
                int total_day1 = Convert.ToInt32(total_day);
                string booking_statusx = "False";
                // The cap is skipped by the user name "admin", not by role. Any other user with a
                // total above 899 gets "False", so 899 passes and 900 is refused. Results are the
                // strings "True" and "False", which btn_next_Click compares.
                if (User.Identity.Name != "admin")
                {
                    if (total_day1 > 899)
                    {
                        return booking_statusx;
                    }


                }
                return "True";

            }
        }
        protected string booking_status_old(string booking_type)
        {
            // Sums visitor_no over requests that are not rejected (approval null or not 'False')
            // in slots on the same day as the selected slot. Style 101 turns the slot time into a
            // midnight date string, and slot_date_time+1 gives the next midnight, so the range
            // runs from that midnight to the next. If no slot matches, the bounds are null, no row
            // qualifies and isnull returns 0.
            string str_query = " select isnull(sum(visitor_no),0)sum_max_day \r\n" +
                                            " from visitor_request \r\n" +
                                            " where (approval is null or approval <> 'False') \r\n" +
                                            " and slot_id in (select slot_id from slot_info \r\n" +
                                            "where slot_date_time >= (select convert(char,slot_date_time,101) \r\n" +
                                            "from slot_info where slot_date_time = @p_slot_date_time) \r\n" +
                                                "and slot_date_time < (select convert(char,slot_date_time+1,101) \r\n" +
                                            "from slot_info where slot_date_time = @p_slot_date_time)) ";


            SqlCommand com = new SqlCommand(str_query);

            com.Parameters.AddWithValue("@p_slot_date_time", (Ot1.getddmmyy(txt_visit_date.Text.Trim())) +" "+ddl_slot.SelectedValue.Trim());
            
            SqlDataReader dr = Ou1.GetReaderP(com);

            string booking_status = "False";

            int sum_max_day = 0;

            while (dr.Read())
            {
                sum_max_day = (int)dr["sum_max_day"];
            }
            Ou1.CloseCon();

            // Same rule as booking_status: a sum of 900 returns "False", while 899 returns "True".
            if (sum_max_day > 899)
            {
                return booking_status;
            }
            else
            {
                return "True";
            }
        }


        protected void txt_visit_date_TextChanged(object sender, EventArgs e)
        {
            // Reloads the slots for the newly typed date the same way Page_Load does on the first
            // visit.
            string str_visit_date = Ot1.getddmmyy(txt_visit_date.Text.Trim());

            DateTime dt_visit_date = Convert.ToDateTime(str_visit_date).AddDays(1);

            time(str_visit_date, dt_visit_date);
        }

        private void time(string str_date_visit, DateTime dt_date_visit)
        {
            string[] roles = System.Web.Security.Roles.GetRolesForUser();
            // slot_nm is the style 109 time with seconds and milliseconds cut out but without
            // ltrim. For example, 9:30 gives '  9:30 AM' and 10:00 gives ' 10:00 AM', which is why
            // later code trims SelectedValue.
            string str_slot = " select slot_id,(stuff( right( convert( varchar(26), slot_date_time, 109 ), ";
            str_slot += " 15 ), 7, 7, ' ' ))slot_nm from slot_info where slot_date_time > @frm_slot_date_time ";
            // Only slots strictly after the start midnight, before the next midnight, not marked
            // idle, and later than midnight today are listed. A date before today therefore
            // returns nothing.
            str_slot += " and slot_date_time <  @to_slot_date_time and adminactiveidle='false' and slot_date_time > CONVERT(VARCHAR(10),GETDATE(),101) ";

            SqlCommand cm = new SqlCommand(str_slot);
            cm.Parameters.AddWithValue("@frm_slot_date_time", str_date_visit);
            cm.Parameters.AddWithValue("@to_slot_date_time", dt_date_visit);
            DataTable dt_slot_info = Ou1.fillGridP(cm).Tables[0];
            if (dt_slot_info.Rows.Count > 0)
            {
                ddl_slot.DataSource = dt_slot_info;
                ddl_slot.DataTextField = "slot_nm";
                ddl_slot.DataValueField = "slot_nm";
                ddl_slot.DataBind();
            }
            else
            {
                // When no slot is found, users outside admin and poi get a single placeholder item
                // whose value is XXX.
                if (!Ou1.allow_roles(new String[] { "admin", "poi" }, roles))
                {
                    Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
                }
                else
                {
                    // TimeSpan.Days truncates toward zero. For today's date at 14:00 the
                    // difference is -14 hours, Days is 0, and all 15 fixed times are offered. For
                    // yesterday it is -38 hours, Days is -1, and the placeholder is shown.
                    DateTime dt = Convert.ToDateTime(str_date_visit);
                    TimeSpan ts1 = dt.Subtract(DateTime.Now);
                    int diffInDays1 = ts1.Days;

                    if (diffInDays1 < 0)
                    {
                        Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
                    }
                    else
                    {
                        fillAllSlots();
                    }
                }
            }
            // Counts are refreshed for whichever slot is selected after binding.
            slot_info();
        }

        private void slot_info()
        {
            // Any exception during the count lookup is caught and ignored, leaving lbl_slot_status
            // as it was.
            try
            {
                string[] roles = System.Web.Security.Roles.GetRolesForUser();
                // Check Slot Status.
                string str_query_slot_status = " select isnull(sum(visitor_no),0)day_cnt,\r\n" +
		                                        "isnull((select sum(visitor_no) \r\n" +
				                                        "from visitor_request vr inner join slot_info si\r\n" +
					                                        "on  vr.slot_id=si.slot_id\r\n" +
				                                        "where slot_date_time = @p_slot_date_time and approval='true'),0)slot_cnt \r\n" +
                                        "from visitor_request\r\n" +
                                        "where (approval = 'True') \r\n" +
                                        "and visitor_request.slot_id in (select slot_id \r\n" +
				                                        "from slot_info \r\n" +
				                                        "where slot_date_time >= (select convert(char,slot_date_time,101) \r\n" +
						                                        "from slot_info \r\n" +
						                                        "where slot_date_time = @p_slot_date_time)  \r\n" +
                                        "and slot_date_time < (select convert(char,slot_date_time+1,101) \r\n" +
					                                        "from slot_info \r\n" +
					                                        "where slot_date_time = @p_slot_date_time)) ";
                // day_cnt sums visitor_no of approved requests on the selected slot's day, using
                // the same midnight-to-midnight range as booking_status_old. slot_cnt sums
                // approved visitors at exactly the selected slot time. Both fall back to 0 through
                // isnull.
                SqlCommand com_slot = new SqlCommand(str_query_slot_status);
                com_slot.Parameters.AddWithValue("@p_slot_date_time", (Ot1.getddmmyy(txt_visit_date.Text.Trim())) +" " +ddl_slot.SelectedValue.Trim());
                
                SqlDataReader dr_slot_status = Ou1.GetReaderP(com_slot);
                if (dr_slot_status.HasRows)
                {
                    while (dr_slot_status.Read())
                    {
                        int sltcnt = (int)dr_slot_status["slot_cnt"];
                        int daycnt = (int)dr_slot_status["day_cnt"];
                        // For example, 12 approved at the slot and 340 on the day show as "Slot
                        // Status :12 : Day Status :340".
                        lbl_slot_status.Text = Microsoft.Security.Application.Encoder.HtmlEncode("Slot Status :"+sltcnt.ToString()+ " : Day Status :" + daycnt.ToString());
                    }
                }
                Ou1.CloseCon();
                
            }
            catch (Exception)
            {
            }
        }

        protected void btn_next_Click(object sender, EventArgs e)
        {
           
            if (this.Page.IsValid == false)
            {
                lbl_status.Text = "Invalid Input";
                return;
            }

            // Family groups ("F") allow at most 10 adults plus children, so 6 and 4 pass while 6
            // and 5 are refused.
            if (rd_grp_typ.SelectedValue.Trim() == "F")
            {
                if ((Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())) > 10)
                {
                    lbl_status.Text = "More than 10 persons are not allowed in family group";
                    return;
                }
            }
            // Admin and poi users bypass the day cap and go to FindSlotAvailability, which can
            // offer to create a missing slot.
            if (User.IsInRole("admin") || User.IsInRole("poi"))
            {
                FindSlotAvailability();
                return;
                
            }

            if (booking_status(rd_grp_typ.SelectedValue.Trim()) == "False")
            {
                lbl_status.Text = "Cap limit exceeds for the day";
                return;
            }
            else
            {
                SqlCommand cm = new SqlCommand("select slot_id from slot_info where slot_date_time = @p_slot_date_time");
                cm.Parameters.AddWithValue("@p_slot_date_time", (Ot1.getddmmyy(txt_visit_date.Text.Trim())) + " " + ddl_slot.SelectedValue.Trim());

                DataTable dt_slot_info = Ou1.fillGridP(cm).Tables[0];
                // If no slot row matches here, the click ends with no message and no redirect.
                if (dt_slot_info.Rows.Count > 0)
                {
                    // The slot id, group type, total persons, adults and children are stored in
                    // the session. Redirect with false lets the page finish its lifecycle instead
                    // of ending the response.
                    Session["sn_slot"] = dt_slot_info.Rows[0]["slot_id"].ToString().Trim();
                    Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                    Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                    Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                    Session["sn_children"] = txt_children.Text.Trim();

                    Response.Redirect("norsatix-visit_admin.aspx", false);
                }

            }
        }

        /// <summary>
        /// For an existing slot, this is the same session hand-off as in btn_next_Click. A missing
        /// slot opens the modal asking whether to create it.
        /// </summary>
        protected void FindSlotAvailability()
        {

            SqlCommand cm = new SqlCommand("select slot_id from slot_info where slot_date_time = @p_slot_date_time");
            cm.Parameters.AddWithValue("@p_slot_date_time", (Ot1.getddmmyy(txt_visit_date.Text.Trim())) + " " + ddl_slot.SelectedValue.Trim());

            DataTable dt_slot_info = Ou1.fillGridP(cm).Tables[0];
            if (dt_slot_info.Rows.Count > 0)
            {
                Session["sn_slot"] = dt_slot_info.Rows[0]["slot_id"].ToString().Trim();
                Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                Session["sn_children"] = txt_children.Text.Trim();
                Response.Redirect("norsatix-visit_admin.aspx", false);
            }
            else
            {
                lblAlertMessage.Text = " Selected slot is not available, Do you want to create this slot?";
                mdlMessageBox.Show();
            }
        }

        protected void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                // Creation runs only for poi or admin. proc_lansavia_slot_info_insert receives the
                // date and slot text as a DateTime, and the first cell of its first result table
                // is taken as the new slot id.
                if (User.IsInRole("poi") || User.IsInRole("admin"))
                {
                    SqlCommand cmday = new SqlCommand("proc_lansavia_slot_info_insert");
                    cmday.CommandType = CommandType.StoredProcedure;
                    cmday.Parameters.AddWithValue("@p_slot_date_time", Convert.ToDateTime((Ot1.getddmmyy(txt_visit_date.Text.Trim())) + " " + ddl_slot.SelectedValue.Trim()));

                    DataTable dt_slot_info = Ou1.fillGridP(cmday).Tables[0];
                    if (dt_slot_info.Rows.Count > 0)
                    {
                        Session["sn_slot"] = dt_slot_info.Rows[0][0].ToString().Trim();
                        Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                        Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                        Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                        Session["sn_children"] = txt_children.Text.Trim();
                        Response.Redirect("norsatix-visit_admin.aspx", false);
                    }
                    else
                    {
                        lbl_status.Text = "Error in slot creation";
                        return;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including a date and time that Convert.ToDateTime cannot parse,
                // shows the exception message in lbl_status.
                lbl_status.Text = ex.Message;
            }
        }
        protected void btnNo_Click(object sender, EventArgs e)
        {
            // Declining replaces the slot list with the single XXX placeholder item.
            Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
        }
        protected void ddl_slot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the slot only refreshes the count label.
            slot_info();
        }
    }
}
