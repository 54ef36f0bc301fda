/*
 * Lets admin and user staff move approved visits to another slot. A search lists one day's
 * approved requests in a paged grid, and Continue gathers the checked rows' registration numbers,
 * emails and mobiles into comma-joined hidden fields and opens a popup. Picking a date there fills
 * the slot list, and Reschedule runs a stored procedure for each registration number; if all
 * succeed it sends one mail and one SMS to the gathered lists, then clears the fields and
 * refreshes the grid. The hidden fields carry the selection between these postbacks, so Continue
 * must run before Reschedule.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public partial class reschedule : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            {
                String[] rolename = Roles.GetRolesForUser();
                // Only admin and user may reschedule, on every request (postbacks too). Everyone
                // else is redirected, and the request ends there.
                if (Ou1.allow_roles(new String[] { "admin", "user" }, rolename))
                {
                    // The search calendar starts at today for both roles.
                    calendarButtonExtender.StartDate = DateTime.Now;

                    if (User.IsInRole("admin") == true)
                    {
                        Calendarextender1.StartDate = DateTime.Now;
                    }

                    // This runs after the admin check, so a user holding both roles gets tomorrow
                    // as the earliest popup date.
                    if (User.IsInRole("user") == true)
                    {
                        Calendarextender1.StartDate = DateTime.Now.AddDays(+1);
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
        }
        protected void btn_search_Click(object sender, EventArgs e)
        {
            bindgridview();
        }

        /// <summary>
        /// Rebuilds the grid from txt_dob on every call, so paging and the refresh after an update
        /// reuse whatever date is still in the box.
        /// </summary>
        public void bindgridview()
        {
            try
            {

                String str_select;
                str_select = "";

                SqlCommand cmd_parameter;
                cmd_parameter = new SqlCommand();
                str_select = str_select + " select registration_no,name,replace(replace(email,'@','[at]'),'.','[dot]')email, convert(char(10),slot_date_time,103) as slot_dt,";
                // slot_nm keeps only the time from style 109, e.g. 10:30:00:000AM becomes 10:30 AM
                // once STUFF swaps ":00:000" for a space; mobile is the last 10 characters of
                // mob_no after trailing spaces are dropped.
                str_select = str_select + " (stuff( right( convert( varchar(26),slot_date_time, 109 ),15 ), 7, 7, ' ' ))slot_nm,reverse(SUBSTRING(ltrim(reverse(vr.mob_no)),1,10)) mobile ";
                str_select = str_select + " from visitor_request vr,slot_info si where vr.slot_id=si.slot_id and approval = 'True' ";
                str_select = str_select + " and slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_upto ";

                string str_dob = Ot1.getddmmyy(txt_dob.Text.Trim());
                // The range runs from the converted date up to one day later, exclusive, so every
                // slot on that calendar day matches. A date that will not convert throws and ends
                // in the catch below.
                DateTime dt_dob = (Convert.ToDateTime(str_dob)).AddDays(+1);

                cmd_parameter.Parameters.AddWithValue("@slot_date_time_frm", str_dob);
                cmd_parameter.Parameters.AddWithValue("@slot_date_time_upto", dt_dob);
                str_select = str_select + " order by slot_date_time ";


                cmd_parameter.CommandText = str_select;

                Int32 int_no_of_rec = Ou1.fillGridP(cmd_parameter).Tables[0].Rows.Count;
                // With no rows the grid is hidden, but div_info keeps its current visibility.
                if (int_no_of_rec == 0)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not found');", true);
                    div_grid.Visible = false;
                }
                else
                {
                    GridView1.DataSource = Ou1.fillGridP(cmd_parameter);
                    GridView1.DataBind();
                    div_grid.Visible = true;
                    div_info.Visible = false;
                }
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error Occured with Data');", true);
            }
        }

        /// <summary>
        /// The grid keeps no rows across postbacks, so a page change must re-run the search to
        /// supply rows for the new page index.
        /// </summary>
        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {

            GridView1.PageIndex = e.NewPageIndex;
            this.bindgridview();
        }

        protected void btn_continue_Click(object sender, EventArgs e)
        {
            int count_true = 0;
            try
            {
                hid_reg_no.Value = "";
                hid_email.Value = "";
                hid_mob_no.Value = "";

                // GridView1.Rows holds only the current page, so checked boxes on other pages are
                // not gathered.
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox chk = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("chk_tentative");
                    Label lbl_reg_no = (Label)GridView1.Rows[i].Cells[0].FindControl("lbl_reg_no");
                    Label lbl_email = (Label)GridView1.Rows[i].Cells[0].FindControl("lbl_email");
                    Label lbl_mob_no = (Label)GridView1.Rows[i].Cells[0].FindControl("lbl_mob_no");

                    if (chk.Checked == true)
                    {
                        if (hid_reg_no.Value.Trim() == "")
                        {
                            hid_reg_no.Value = lbl_reg_no.Text.Trim();
                        }
                        else
                        {
                            hid_reg_no.Value = hid_reg_no.Value.Trim() + "," + lbl_reg_no.Text.Trim();
                        }

                        // An email is appended only when non-blank, but a blank first value leaves
                        // the field empty, so the next value replaces it; e.g. emails "", "x", "",
                        // "y" end as "x,y". Registration numbers are always appended.
                        if (hid_email.Value.Trim() == "")
                        {
                            hid_email.Value = lbl_email.Text.Trim();
                        }
                        else if (lbl_email.Text.Trim() != "")
                        {
                            hid_email.Value = hid_email.Value.Trim() + "," + lbl_email.Text.Trim();
                        }

                        if (hid_mob_no.Value.Trim() == "")
                        {
                            hid_mob_no.Value = lbl_mob_no.Text.Trim();
                        }
                        else if (lbl_mob_no.Text.Trim() != "")
                        {
                            hid_mob_no.Value = hid_mob_no.Value.Trim() + "," + lbl_mob_no.Text.Trim();
                        }

                        count_true = count_true + 1;
                    }
                }

                // With no checked rows the popup stays closed and only the alert appears.
                if (count_true > 0)
                {
                    mdl_info.Show();
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Select some rows to Reschedule Slot');", true);
                }

            }
            catch (Exception exp)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error');", true);
            }
        }

        protected void btn_reschedule_Click(object sender, EventArgs e)
        {
            if (Page.IsValid == false)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error with data');", true);
            }
            else
            {
                try
                {

                    // Splitting an empty field yields one empty string, so one procedure call
                    // still runs with a blank registration number.
                    string[] reg_no = hid_reg_no.Value.Split(',');

                    bool bln_success = false;
                    foreach (string value in reg_no)
                    {
                        SqlCommand cmd_parameter = new SqlCommand();
                        cmd_parameter.CommandType = CommandType.StoredProcedure;
                        cmd_parameter.Parameters.AddWithValue("@registration_no", value);
                        // The placeholder value XXX from time() does not convert to an integer, so
                        // choosing it throws and ends in the update-error alert of the catch.
                        cmd_parameter.Parameters.AddWithValue("@slot_id", Convert.ToInt32(ddl_slot.SelectedValue));
                        Ou1.CloseCon();
                        // The loop returns at the first failed call, so later registration numbers
                        // are not attempted and no mail or SMS is sent.
                        bln_success = Ou1.ExecuteSP("SP_reschedule", cmd_parameter);
                        if (bln_success == false)
                        {
                            bln_success = false;
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured while updating data');", true);
                            return;
                        }
                    }
                    if (bln_success == true)
                    {
                        // One call mails the whole comma-joined list, with the date text and the
                        // slot label as displayed.
                        bool email_success = Ot1.reschedule_visit(hid_email.Value.Trim().Replace("[at]", "@").Replace("[dot]", "."), txt_visit_date.Text.Trim(), ddl_slot.SelectedItem.Text.Trim());
                        if (email_success == true)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Mail Sent');", true);
                        }
                        else
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data updated but some error occured while updating sending mail ');", true);
                        }

                        String str_mess = "";
                        str_mess = "Your visit to Quatalor Melrazo is rescheduled on " + txt_visit_date.Text.Trim() + " " + ddl_slot.SelectedItem.Text.Trim();
                        // The SMS goes to the comma-joined mobile list; the SMS alert below depends on its result.
                        bool sms_success = Ot1.sendsms(hid_mob_no.Value.Trim(), str_mess);
                        if (sms_success == false)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "sms", "alert('Data updated but some error occured while updating sending SMS ');", true);
                        }

                        // Once these are cleared, Continue has to be run again before another
                        // Reschedule.
                        hid_reg_no.Value = "";
                        hid_email.Value = "";
                        hid_mob_no.Value = "";
                        bindgridview();
                    }

                }
                catch (Exception Ex)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured while updating data');", true);
                }
            }
        }
        /// <summary>
        /// Runs when the popup's date box changes. Show is called again so the popup stays open
        /// with the refreshed slot list after this postback.
        /// </summary>
        protected void txt_visit_date_TextChanged(object sender, EventArgs e)
        {
            try
            {
                String str_visit_date = Ot1.getddmmyy(txt_visit_date.Text.Trim());
                DateTime dt_visit_date = Convert.ToDateTime(str_visit_date);
                DateTime dy_vis = dt_visit_date.AddDays(+1);
                this.time(str_visit_date, dy_vis);
                mdl_info.Show();
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error');", true);
            }
        }

        /// <summary>
        /// Fills ddl_slot with the open slots of one day: slot_date_time after the given date and
        /// before the next day, with adminactiveidle false.
        /// </summary>
        private void time(String str_date_visit, DateTime dt_date_visit)
        {
            try
            {
                String str_select;

                str_select = " select slot_id,(stuff( right( convert( varchar(26), slot_date_time, 109 ), ";
                str_select += " 15 ), 7, 7, ' ' ))slot_nm from slot_info where slot_date_time > @frm_slot_date_time ";
                // The lower bound is strict, so a slot at exactly midnight of the chosen day is
                // left out; the GETDATE() text is a date only, so it acts as midnight today and
                // days before today give no slots.
                str_select += " and slot_date_time <  @to_slot_date_time and adminactiveidle='false' and slot_date_time > CONVERT(VARCHAR(10),GETDATE(),101) ";

                SqlCommand cmd_parameter = new SqlCommand(str_select);
                cmd_parameter.Parameters.AddWithValue("@frm_slot_date_time", str_date_visit);
                cmd_parameter.Parameters.AddWithValue("@to_slot_date_time", dt_date_visit);
                Ou1.bindddlP(cmd_parameter, ddl_slot, "slot_id", "slot_nm");
                if (ddl_slot.Items.Count == 0)
                {
                    // With no rows the list gets a single item whose value is XXX and whose text
                    // says nothing is available for the date.
                    Ou1.bindddl("select ('XXX')slot_id,('Not Available for selected Date')slot_nm", ddl_slot, "slot_id", "slot_nm");
                }
            }
            catch (Exception Ex)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error');", true);
            }
        }

    }
}
