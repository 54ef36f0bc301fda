/*
 * Lets holders of the admin or user role cancel visits for one chosen date. Searching lists
 * visit_request rows whose slot falls on that day and whose approval is True or not yet set.
 * Continue gathers the ticked rows' registration numbers and e-mails into two comma-joined hidden
 * fields and opens a modal; those hidden fields carry the selection across to the Regret postback.
 * Regret runs SP_cancel once per gathered number with the chosen reason, then, if every call
 * succeeded, calls Ot1.cancel_visit once with the joined addresses and rebinds the grid.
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
    public class cancel_visit : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected Panel pnl_mdl;
        protected DropDownList ddl_reason;
        protected HiddenField hid_reg_no;
        protected HiddenField hid_email;
        protected Button btn_cancel;
        protected Button btn_regret;
        protected Button btnShowPopup;
        protected HtmlGenericControl div_info;
        protected Panel pnl_info;
        protected TextBox txt_dob;
        protected Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected RequiredFieldValidator Req_txt_dob;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected RegularExpressionValidator reg_txt_dob;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected Button btn_search;
        protected HtmlGenericControl div_grid;
        protected GridView GridView1;
        protected Button btn_continue;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The role check runs on every request, postbacks included; Redirect without a false
            // argument ends the response here.
            String[] roles = Roles.GetRolesForUser();
            if (!Ou1.allow_roles(new String[] { "admin", "user", }, roles))
            {
                Response.Redirect("Error.aspx");
            }
            if (!IsPostBack)
            {
                    // Reasons with codes RV and AD are left out of the list.
                    Ou1.bindddl("select reject_code,reject_name from reject_info where reject_code not in('RV','AD')", ddl_reason, "reject_code", "reject_name");

                    // StartDate is set to the current time on first load, so earlier days cannot
                    // be picked in the calendar.
                    calendarButtonExtender.StartDate = DateTime.Now;
            }
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            bindgridview();
        }
        public void bindgridview()
        {
            try
            {
                String sql = " select registration_no,name,email, ";
                // slot_nm keeps only the time: style 109 is cut to its last 15 characters and the
                // seconds and milliseconds are replaced by a space, so a 10:30 slot gives " 10:30
                // AM" with a leading space.
                sql += " (stuff( right( convert( varchar(26),slot_date_time, 109 ),15 ), 7, 7, ' ' ))slot_nm ";
                sql += " from visitor_request vr,slot_info si where vr.slot_id=si.slot_id and (approval = 'True' or approval is null) ";
                sql += " and slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_upto ";

                SqlCommand Cmd = new SqlCommand();
                // The lower bound is passed as the text returned by getddmmyy, the upper bound as
                // that text parsed and moved one day on, so the range spans the whole chosen day;
                // unparseable input throws and the catch alerts.
                String dt = Ot1.getddmmyy(txt_dob.Text.Trim());
                DateTime up_to = (Convert.ToDateTime(dt)).AddDays(1);
                Cmd.Parameters.AddWithValue("@slot_date_time_frm", dt);
                Cmd.Parameters.AddWithValue("@slot_date_time_upto", up_to);

                sql += " order by slot_date_time ";
                Cmd.CommandText = sql;
                // fillGridP runs twice when rows exist, once to count them and once to bind the
                // grid.
                int rws = Ou1.fillGridP(Cmd).Tables[0].Rows.Count;
                if (rws == 0)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data not found');", true);
                    div_grid.Visible = false;
                }
                else
                {
                    GridView1.DataSource = Ou1.fillGridP(Cmd);
                    GridView1.DataBind();
                    div_grid.Visible = true;
                    div_info.Visible = false;
                }
            
            }
            catch (Exception)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error Occured with Data');", true);
            }
        }
       
        protected void GridView_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            // Paging rebinds from the date still in the text box.
            bindgridview();
        }
        protected void btn_continue_Click(object sender, EventArgs e)
        {
            int tot = 0;
            hid_reg_no.Value = "";
            hid_email.Value = "";
            
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                // Each row template must hold chk_tentative, lbl_reg_no and lbl_email; a missing
                // control gives null and the access below throws.
                CheckBox chk_tentative = (CheckBox)GridView1.Rows[i].Cells[0].FindControl("chk_tentative");
                Label lbl_reg_no = (Label)GridView1.Rows[i].Cells[0].FindControl("lbl_reg_no");
                Label lbl_email = (Label)GridView1.Rows[i].Cells[0].FindControl("lbl_email");

                if (chk_tentative.Checked)
                {
                    if (hid_reg_no.Value.Trim() == "")
                    {
                        hid_reg_no.Value = lbl_reg_no.Text.Trim();
                    }
                    else
                    {
                        hid_reg_no.Value = hid_reg_no.Value.Trim() + "," + lbl_reg_no.Text.Trim();
                    }

                    // Worked example: ticking rows with e-mails a, blank and c gives "a,c",
                    // because blanks after the first address are skipped; if the first ticked row
                    // has no e-mail, the field stays empty and the next address starts the list.
                    if (hid_email.Value.Trim() == "")
                    {
                        hid_email.Value = lbl_email.Text.Trim();
                    }
                    else
                    {
                        if (lbl_email.Text.Trim() != "")
                        {
                            hid_email.Value = hid_email.Value.Trim() + "," + lbl_email.Text.Trim();
                        }
                    }
                    tot = tot + 1;
                }
            }

            if (tot > 0)
            {
                // The modal opens only when at least one row was ticked; otherwise only an alert
                // is shown.
                mdl_info.Show();
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Select some rows to Reschedule Slot');", true);
            }
        }
        protected void btn_regret_Click(object sender, EventArgs e)
        {
            
            if (!Page.IsValid)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error with data');", true);
                return;
            }
            try
            {
                // Split on an empty hid_reg_no yields one empty string, so SP_cancel is still
                // called once with an empty number.
                string[] reg_no = hid_reg_no.Value.Split(new char[] { ',' });
                bool vls = false;
                foreach (String reg_id_ in reg_no)
                {
                    SqlCommand Cmd = new SqlCommand();
                    Cmd.Parameters.AddWithValue("@registration_no", reg_id_);
                    Cmd.Parameters.AddWithValue("@reject_code", ddl_reason.SelectedValue.Trim());
                    // The acting user's membership key is recorded as verified_by for each
                    // cancellation.
                    String verified_by = Membership.GetUser().ProviderUserKey.ToString();
                    Cmd.Parameters.AddWithValue("@verified_by", verified_by);
                    Ou1.CloseCon();
                    vls = Ou1.ExecuteSP("SP_cancel", Cmd);
                    // The loop stops at the first failing call; numbers processed before it are
                    // not rolled back here.
                    if (!vls)
                    {
                        vls = false;
                        ScriptManager.RegisterStartupScript(this,this.GetType(), "key", "alert('Error occured while updating data');", true);
                        return;
                    }
                }
                // Because of the early return, vls is true here only when every SP_cancel call
                // succeeded.
                if (vls)
                {
                    // The mail step gets the joined addresses, the reason's display text and the
                    // raw date text as typed.
                    bool Rtv = Ot1.cancel_visit( hid_email.Value.Trim(), ddl_reason.SelectedItem.Text.Trim(), txt_dob.Text);
                    if (Rtv)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Mail Sent');", true);
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Data updated but some error occured while updating sending mail ');", true);
                    }
                    // The grid is queried again whether or not the mail step succeeded.
                    bindgridview();
                }
            }
            catch (Exception)
            {

                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error occured while updating data');", true);
            }
        }
        
    }

        
    }
