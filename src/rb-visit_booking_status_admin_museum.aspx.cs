/*
 * Lets a signed-in user pick a museum visit date, slot and party size, then stores the choice in
 * session and redirects to rb-visit_admin_museum.aspx. Changing the date calls time, which binds
 * the day's slots from slot_info_museum and then calls slot_info to write approved visitor totals
 * for the slot and its day to lbl_slot_status. On Next, a family party is limited to 10 people.
 * Ordinary users also face a cap of 900 from SP_sum_total_of_day_museum, while admin and poi users
 * skip it and may create a missing slot through the popup's Yes button. All handlers read the same
 * two controls, the date box and the slot list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class lansavia_booking_status_admin_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Every query and role check on the page goes through this object.
        /// </summary>
        public code_src.utility Ou1 = new code_src.utility();
        /// <summary>
        /// Used only to convert the date box text ahead of each query.
        /// </summary>
        public code_src.tools Ot1 = new code_src.tools();

        //---------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // The role check runs on every request; the default date only on the first, so
            // postbacks keep the chosen date and slot.
            {

                string[] role = System.Web.Security.Roles.GetRolesForUser();
                
                if (Ou1.allow_roles(new string[] { "user", "officer", "admin", "poi"}, role))
                {
                    if (!IsPostBack)
                    {
                        txt_visit_date.Text = DateTime.Today.ToString("dd/MM/yyyy");
                        String str = Ot1.getddmmyy(txt_visit_date.Text.Trim());
                        // The next midnight is the exclusive upper bound, so only the chosen day's
                        // slots are listed.
                        DateTime dt = System.Convert.ToDateTime(str).AddDays(1); 
                        time(str, dt);
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
                
            }
        }
        /// <summary>
        /// Binds fifteen fixed half-hour times, 9:00 AM through 4:00 PM, matching the trimmed text
        /// the slot query produces; Add would throw if a time repeated.
        /// </summary>
        protected void fillAllSlots()
        {
            string[] sl = {
                   "9:00 AM",
                   "9:30 AM",
                  "10:00 AM",
                  "10:30 AM",
                  "11:00 AM",
                  "11:30 AM",
                  "12:00 PM",
                  "12:30 PM",
                   "1:00 PM",
                   "1:30 PM",
                   "2:00 PM",
                   "2:30 PM",
                   "3:00 PM",
                   "3:30 PM",
                   "4:00 PM" };


            Dictionary<string, string> pageList = new Dictionary<string, string>();
            foreach (string page in sl)
            {
                pageList.Add(page, page);
            }
            ddl_slot.DataSource = pageList;
            ddl_slot.DataTextField = "Value";
            // Key and Value hold the same time, so the selected value is that text.
            ddl_slot.DataValueField = "Key";

            ddl_slot.DataBind();
        }
        //----------------------------------------------------
        protected string booking_status(string booking_type)
        {
            // Gives "False" once the procedure's total for the chosen slot reaches 900, and "True"
            // otherwise.
            SqlCommand comm_s = new SqlCommand();


            comm_s.CommandText = "select slot_id from slot_info_museum " + "\r\n" +
                                    "where slot_date_time = @p_slot_date_time";
            // The chosen time is appended to the converted date after a space; SQL Server turns
            // this text into a date-time for the comparison.
            comm_s.Parameters.AddWithValue("@p_slot_date_time", Ot1.getddmmyy(txt_visit_date.Text.Trim()) + " " + ddl_slot.SelectedValue.Trim());

            DataSet dsTemp_s = Ou1.fillGridP(comm_s);
            // Stays 0 when the date and time match no slot.
            int sltid = 0;
            if (dsTemp_s.Tables[0].Rows.Count > 0)
            {
                sltid = Convert.ToInt32(dsTemp_s.Tables[0].Rows[0][0]);
            }

            SqlCommand comm = new SqlCommand();

            comm.Parameters.AddWithValue("@slot_id", sltid);
            DataSet dsTemp = Ou1.ExeDataSetSP("SP_sum_total_of_day_museum", comm);
            string cnt = dsTemp.Tables[0].Rows[0][0].ToString();

            int cnt_val = Convert.ToInt32(cnt);
            string status = "False";
            // A total of 899 passes; 900 fails.
            if (cnt_val > 899)
            {
                return status;
            }

            return "True";
        }
        /// <summary>
        /// A new date reruns the same one-day slot binding as the first load.
        /// </summary>
        protected void txt_visit_date_TextChanged(object sender, EventArgs e)
        {
      
      
        String str = Ot1.getddmmyy(txt_visit_date.Text.Trim());
        DateTime dt = System.Convert.ToDateTime(str).AddDays(1); 
        time(str, dt);
           
            
        }
        //============================================================
        private void time(String str_date_visit, DateTime dt_date_visit)
        {
            // Stored slots come first; with none, admin and poi users get the fixed list for today
            // or later, and everyone else gets a single not-available entry.
            string[] role_v = System.Web.Security.Roles.GetRolesForUser();

            // Style 109 ends a 9:30 morning slot with "9:30:00:000AM"; within the last 15
            // characters STUFF replaces ":00:000" with one space, leaving "9:30 AM" behind leading
            // spaces. Slots before today's midnight are left out.
            String strq = " select slot_id,(stuff( right( convert( varchar(26), slot_date_time, 109 ), "

                          + " 15 ), 7, 7, ' ' ))slot_nm from slot_info_museum where slot_date_time > @frm_slot_date_time "
                          + " and slot_date_time <  @to_slot_date_time and adminactiveidle='false' and slot_date_time > CONVERT(VARCHAR(10),GETDATE(),101) ";
            SqlCommand comm = new SqlCommand(strq);
            comm.Parameters.AddWithValue("@frm_slot_date_time", str_date_visit);
            comm.Parameters.AddWithValue("@to_slot_date_time", dt_date_visit);
          
            DataTable dt = Ou1.fillGridP(comm).Tables[0];
            if (dt.Rows.Count > 0)
            {
                ddl_slot.DataSource = dt;
                ddl_slot.DataTextField = "slot_nm";
                // The time text, not slot_id, is the value, so id lookups go by date and time.
                ddl_slot.DataValueField = "slot_nm";
                ddl_slot.DataBind();
            }
            else if (!Ou1.allow_roles(new string[] { "admin", "poi" }, role_v))
            {
                Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
            }
            else
            {
                DateTime dtselecteddate = System.Convert.ToDateTime(str_date_visit);
                // A visit today yields a span near -0.4 days, which Days truncates to 0, so the
                // date stays open; any earlier date gives -1 or less.
                TimeSpan ts = dtselecteddate.Subtract(System.DateTime.Now);
                int intselecteddate = ts.Days;

                if (intselecteddate < 0)
                {
                    Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
                }
                else
                {
                    // A time chosen here may lack a slot row; Next then offers to create it.
                    fillAllSlots();
                }
            }
         
            // Keeps the counts in step with whatever entry the rebinding selected.
            slot_info();
        }
        //----------------------------------------------------------------------
        private void slot_info()
        {
            // An exception is caught without action, so the label keeps its previous text.
            try
            {
                string[] role_v = System.Web.Security.Roles.GetRolesForUser();

                // slot_cnt covers approved requests for the chosen slot; day_cnt covers approved
                // requests in any slot from that slot's midnight (style 101 drops the time) up to
                // the following midnight. A date-time with no slot row yields 0 for both.
                String ststr = " select isnull(sum(visitor_no),0)day_cnt,"
                 + @"		        isnull((select sum(visitor_no) 
				                        from visitor_request_museum vr inner join slot_info_museum si
					                        on  vr.slot_id=si.slot_id
				                        where slot_date_time = @p_slot_date_time and approval='true'),0)slot_cnt 
                        from visitor_request_museum
                        where (approval = 'True') "

                 + @" and visitor_request_museum.slot_id in (select slot_id   
				                        from slot_info_museum 
				                        where slot_date_time >= (select convert(char,slot_date_time,101) 
										                         from slot_info_museum 
										                         where slot_date_time = @p_slot_date_time)  "
                 + @" and slot_date_time < (select convert(char,slot_date_time+1,101) 
					                          from slot_info_museum 
					                          where slot_date_time = @p_slot_date_time)) ";

                SqlCommand comm = new SqlCommand(ststr);
                comm.Parameters.AddWithValue("@p_slot_date_time", Ot1.getddmmyy(txt_visit_date.Text.Trim()) + " " + ddl_slot.SelectedValue.Trim());

                SqlDataReader dr = Ou1.GetReaderP(comm);

                if (dr.HasRows == true)
                {

                    while (dr.Read())
                    {

                        // Both sums are wrapped in ISNULL, so a day with no approvals casts 0.
                        int intslot = (int)dr["slot_cnt"];
                        int intday = (int)dr["day_cnt"];

                  
                        lbl_slot_status.Text = Microsoft.Security.Application.Encoder.HtmlEncode("Slot Status :" + intslot.ToString() + " : Day Status :" + intday.ToString()); 

                    }
                }
                Ou1.CloseCon();
            }
            catch (Exception exx)
            {
            }
        }// private void slot_info()
        //----------------------------------------------------------------------

        protected void btn_next_Click(object sender, EventArgs e)
        {
            // Nothing is parsed while any validator has failed.
            if (!Page.IsValid)
            {
                lbl_status.Text = "Invalid Input";
                return;
            }


            // A family of 6 adults and 5 children totals 11 and is refused, while 6 and 4 is
            // allowed; text that is not a whole number makes Convert.ToInt32 throw.
            if (((rd_grp_typ.SelectedValue.Trim() == "F") && ((Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())) > 10)))
            {
                lbl_status.Text = "More than 10 persons are not allowed in family group";
                return;
            }

              // Admin and poi users skip the cap and can reach a slot that does not exist yet.
              if ((User.IsInRole("admin") || User.IsInRole("poi")))
            {

                FindSlotAvailability();
                return;
            }//if ((User.IsInRole("admin") || User.IsInRole("poi")))

              String strgrp_type = booking_status(rd_grp_typ.SelectedValue.Trim());
              if (strgrp_type == "False")
              {
                  lbl_status.Text = "Cap limit of 900 per day";
                  return;
              }
            // The slot id is found again because the list holds only the time.
            SqlCommand comm = new SqlCommand("select slot_id from slot_info_museum where slot_date_time = @p_slot_date_time");
            comm.Parameters.AddWithValue("@p_slot_date_time", Ot1.getddmmyy(txt_visit_date.Text.Trim()) + " " + ddl_slot.SelectedValue.Trim());

            DataTable dtslot = Ou1.fillGridP(comm).Tables[0];
            if (dtslot.Rows.Count > 0)
            {

                Session["sn_slot"] = dtslot.Rows[0]["slot_id"].ToString().Trim();
                Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                // Stored as the sum, for example "5" for 3 adults and 2 children.
                Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                Session["sn_children"] = txt_children.Text.Trim();
                // With false the current request completes rather than being aborted; when no row
                // matches, no session value changes and no message appears.
                Response.Redirect("rb-visit_admin_museum.aspx", false);
            }
            
        }
        //-------------------------------------
        protected void FindSlotAvailability()
        {
             // An existing slot goes on as in the ordinary path; a missing one opens the create
             // prompt.
             SqlCommand comm = new SqlCommand("select slot_id from slot_info_museum where slot_date_time = @p_slot_date_time");
             comm.Parameters.AddWithValue("@p_slot_date_time", Ot1.getddmmyy(txt_visit_date.Text.Trim()) + " " + ddl_slot.SelectedValue.Trim());

             DataTable dtslot = Ou1.fillGridP(comm).Tables[0];
            
             if (dtslot.Rows.Count > 0)
            {

                Session["sn_slot"] = dtslot.Rows[0]["slot_id"].ToString().Trim();
                
                Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                Session["sn_children"] = txt_children.Text.Trim();
               
                Response.Redirect("rb-visit_admin_museum.aspx", false);
                // Stops the popup from opening after a redirect.
                return;
            }

            lblAlertMessage.Text = " Selected slot is not available, Do you want to create this slot?";
            mdlMessageBox.Show();
       
        }

        /// <summary>
        /// Creates the chosen slot through proc_lansavia_slot_info_insert_museum and hands it on,
        /// for poi and admin users only.
        /// </summary>
        protected void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                if (User.IsInRole("poi") || User.IsInRole("admin"))
                {
                    SqlCommand comm = new SqlCommand("proc_lansavia_slot_info_insert_museum");
                                     comm.CommandType = CommandType.StoredProcedure;

                                     // Converted in C#, so a not-available entry such as XXX
                                     // raises FormatException, whose message the catch block
                                     // shows.
                                     comm.Parameters.AddWithValue("@p_slot_date_time", System.Convert.ToDateTime (Ot1.getddmmyy(txt_visit_date.Text.Trim()) + " " + ddl_slot.SelectedValue.Trim()));

                    DataTable dt = Ou1.fillGridP(comm).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                            // The procedure's first returned cell becomes the slot id.
                            Session["sn_slot"] = dt.Rows[0][0].ToString().Trim();
                            Session["sn_grp_type"] = rd_grp_typ.SelectedValue.Trim();
                            Session["sn_person"] = (Convert.ToInt32(txt_accompanied_person.Text.Trim()) + Convert.ToInt32(txt_children.Text.Trim())).ToString();
                            Session["sn_adult"] = txt_accompanied_person.Text.Trim();
                            Session["sn_children"] = txt_children.Text.Trim();
                            Response.Redirect("rb-visit_admin_museum.aspx", false);
                    }
                    else
                    {
                        lbl_status.Text = "Error in slot creation";
                        return;
                    }
                }
            }
            catch (Exception Exx)
            {
                  lbl_status.Text = Exx.Message;
            }
        }
        /// <summary>
        /// Declining restores the single not-available entry.
        /// </summary>
        protected void btnNo_Click(object sender, EventArgs e)
        {
            Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
        }

        protected void ddl_slot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Updates the counts for the newly selected slot.
            slot_info();
        }
    }
}
