/*
 * Lets a signed-in visitor look up a garden visit by registration number and date of birth, see
 * its booking status, and, when approved, open a permission printout or cancel the visit.
 * btn_submit_Click fills the status panel, and for approved visits it stores a random token, the
 * registration number and the date of birth in session for the print window. The cancel button
 * reads the number back from lbl_reg_no, which keeps its text across the postback. cancel_visit
 * rejects the request, mails the visitor and shows the result.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;
using Microsoft.Security.Application;

namespace visitor_emanegment
{
public class rb_status_garden : System.Web.UI.Page
{
    protected System.Web.UI.ScriptManager SM1;
    protected System.Web.UI.WebControls.Label lbl_header;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_head;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_main;
    protected System.Web.UI.WebControls.TextBox txt_reg_no;
    protected System.Web.UI.WebControls.RequiredFieldValidator Req_txt_reg_no;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
    protected System.Web.UI.WebControls.RegularExpressionValidator Reg_txt_reg_no;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender16;
    protected System.Web.UI.WebControls.TextBox txt_dob;
    protected System.Web.UI.WebControls.Image cal_Image1;
    protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
    protected System.Web.UI.WebControls.RequiredFieldValidator Req_txt_dob;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
    protected System.Web.UI.WebControls.RegularExpressionValidator reg_txt_dob;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
    protected System.Web.UI.WebControls.Label lbl_msg;
    protected System.Web.UI.WebControls.Button btn_submit;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_status;
    protected System.Web.UI.WebControls.Label lbl_reg_no;
    protected System.Web.UI.WebControls.Label lbl_name;
    protected System.Web.UI.WebControls.Label lbl_date;
    protected System.Web.UI.WebControls.Label lbl_dt_book;
    protected System.Web.UI.WebControls.Label lbl_status;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_current_status;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_cancel;
    protected System.Web.UI.WebControls.LinkButton lnk_permision;
    protected System.Web.UI.WebControls.Button btn_cancel;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_msg;
    protected System.Web.UI.HtmlControls.HtmlGenericControl spn_msg;

    public utility Ou1 = new utility();
    public tools Ot1 = new tools();

    /// <summary>
    /// Anonymous requests are redirected, and the one-argument Redirect ends the response, so no
    /// click handler runs for them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.IsAuthenticated)
        {
            return;
        }
        else
        {
            Response.Redirect("RB-Error.aspx");
        }
    }
    /// <summary>
    /// Marks the request not approved through SP_verify_update_garden with fixed verified_by and
    /// reject_code values, then reads the visitor's contact and slot details for the cancellation
    /// mail. The alert and cancellation message appear only after the mail succeeds or when no
    /// email is on record. A failed mail returns with the record already updated.
    /// </summary>
    private void cancel_visit(string reg_no)
    {
        SqlCommand cmd = new SqlCommand();
        cmd.Parameters.AddWithValue("@registration_no", reg_no);
        cmd.Parameters.AddWithValue("@approval", "False");
        cmd.Parameters.AddWithValue("@verified_by", "CTZ");
        cmd.Parameters.AddWithValue("@reject_code", "RV");
        bool success = false;
        Ou1.CloseCon();
        success = Ou1.ExecuteSP("SP_verify_update_garden", cmd);
        if (success)
        {
            // The time column keeps the 12-hour clock from style 109. The right 15 characters give
            // the hour padded with spaces followed by ':30:00:000PM'; stuff at position 7 for 7
            // characters replaces ':00:000' with a space, and ltrim leaves '2:30 PM'. The date
            // column uses style 103, dd/mm/yyyy.
            string query = " select visitor_no,name,email,(select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
            query += " from slot_info_garden where slot_id = vr.slot_id)time , ";
            query += " (select rtrim(convert(char,slot_date_time,103)))date ";
            query += " from visitor_request_garden vr,slot_info_garden si ";
            query += " where si.slot_id = vr.slot_id and registration_no=@registration_no ";
            SqlCommand cmd1 = new SqlCommand(query);
            cmd1.Parameters.AddWithValue("@registration_no", reg_no);
            SqlDataReader rd1 = Ou1.GetReaderP(cmd1);
            string email = "";
            string date = "";
            string time = "";
            string name = "";
            string externals = "";
            string halt_date = "False";
            // If several rows match, the last one's values are kept; with none, email stays empty
            // and the mail is skipped.
            while (rd1.Read())
            {
                email = (string)rd1["email"];
                date = (string)rd1["date"];
                time = (string)rd1["time"];
                name = (string)rd1["name"];
                // visitor_no counts the applicant too, so companions are one fewer: 3 visitors
                // give "2".
                externals = Convert.ToString((int)rd1["visitor_no"] - 1);

            }
            Ou1.CloseCon();

           

            if (email.Trim() != "")
            {
                string reaso = "";
                bool mail_status = false;
                    mail_status = Ot1.sendmail_garden(reaso, reg_no, email, date, time, halt_date, name, externals, "F", 0);
                
                if (!mail_status)
                {
                    return;
                }
            }

            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Visit Cancelled');", true);
            div_head.Visible=false;
            spn_msg.InnerHtml = Encoder.HtmlEncode("Your Visit with Registration No.:- " + reg_no + " is Cancelled");
            div_msg.Visible = true;

            
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error Occured while updating data');", true);
        }
    }
    /// <summary>
    /// Looks up the visit by exact registration number and date of birth. The status text is
    /// computed in SQL and decides which panel content and controls are shown.
    /// </summary>
    protected void btn_submit_Click(object sender, EventArgs e)
    {
        if (this.Page.IsValid)
        {
            // Status is decided in order: approval 'True' is Approved, 'False' is Rejected, a
            // waiting flag is Waiting, an e-payment in status P, C or F is Rejected, and
            // everything else is Under process.
            string query = @" select (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) 
            from slot_info_garden where slot_id = vr.slot_id)time , 
            (select convert(varchar,slot_date_time,103) from slot_info_garden where slot_id = vr.slot_id)date_visit , 
            name,convert(char,entry_date,106)date,(case when approval='True' then 
            'Approved' else  (case when approval='False' then 'Rejected' else 
            (case when iswaiting = 'true' then 'Waiting' else
            (case when (select pay_status from payment_details_garden where RegNo = @registration_no and pay_mode='E')in ('P','C','F')  then 'Rejected'
            else 'Under process' end)end)
            end)end)status,visitor_no,isnull(waiting_no,'')waiting_no  from visitor_request_garden vr  where registration_no = @registration_no and dob = @dob ";

            SqlCommand cmd = new SqlCommand(query);
            cmd.Parameters.AddWithValue("@registration_no", txt_reg_no.Text.Trim());
            cmd.Parameters.AddWithValue("@dob", Ot1.getddmmyy(txt_dob.Text.Trim()));
            SqlDataReader rd = Ou1.GetReaderP(cmd);
            string status = "";
            string name = "";
            string waiting = "";
            string date = "";
            string externals = "";
            if (rd.Read())
            {
                status = Encoder.HtmlEncode((string)rd["status"]);
                waiting = Encoder.HtmlEncode((int)rd["waiting_no"] + "");
                name = Encoder.HtmlEncode((string)rd["name"]);
                date = Encoder.HtmlEncode((string)rd["date"]);
                externals = Convert.ToString((int)rd["visitor_no"] - 1);

                string date_visit = (string)rd["date_visit"];
                string time = (string)rd["time"];

                div_main.Visible = false;
                div_status.Visible = true;
                lbl_reg_no.Text = Encoder.HtmlEncode(txt_reg_no.Text);
                div_current_status.InnerHtml = Encoder.HtmlEncode(status);
                lbl_date.Text = Encoder.HtmlEncode(date);
                // With visitor_no 1, externals is "0" and only the name shows; with 3, it reads
                // 'name along with 2 person'.
                if (externals.Trim() == "0")
                {
                    lbl_name.Text = Encoder.HtmlEncode(name);
                }
                else
                {
                    lbl_name.Text = Encoder.HtmlEncode(name + " along with " + externals +" person");
                }
                // Label text is not encoded when rendered, so the span markup shows as coloured
                // text while the values inside it are encoded.
                lbl_dt_book.Text = "<span style='color:blue'>" + Encoder.HtmlEncode((string)rd["date_visit"]) + "</span> at <span style='color:blue'>" + Encoder.HtmlEncode(time);
                // Each known status replaces the encoded text set above with coloured markup, and
                // only Approved leaves the cancel panel visible.
                if (status == "Under process")
                {
                   string print_rejected="<span style='color:Blue'>Under process</span>";
                    div_current_status.InnerHtml = print_rejected;
                    div_cancel.Visible = false;
                }

                if (status == "Waiting")
                {
                    string print_rejected = "<span style='color:orange'>Wait Listed with waiting No." + waiting + "</span>";
                    div_current_status.InnerHtml = print_rejected;
                    div_cancel.Visible = false;
                }

                if (status == "Rejected")
                {
                    string print_rejected = "<span style='color:red'>Regretted</span>";
                    div_current_status.InnerHtml = print_rejected;
                    div_cancel.Visible = false;
                }
                if (status == "Approved")
                {
                    string print_approved = "<span style='color:green'>Approved</span>";
                    div_current_status.InnerHtml = print_approved;

                    div_cancel.Visible = true;

                    // Four random bytes become a non-negative int by masking off the sign bit,
                    // giving 0 to 2147483647. Bytes reading as -5 (0xFFFFFFFB) mask to 2147483643.
                    byte[] rnd = new byte[4];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(rnd);
                    }


                    string result = (BitConverter.ToInt32(rnd, 0) & int.MaxValue).ToString();
                    Session["sn_rnd_permission"] = result;
                    // The same token goes into both the session and the print window's query
                    // string, together with the shown registration number and the entered date of
                    // birth.
                    Session["sn_reg_no"] = lbl_reg_no.Text.Trim();
                    Session["sn_dob"] = txt_dob.Text.Trim();
                    string launch_permit = "javascript:void(window.open('print_permission.aspx?" + result + "','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50'))";
                    lnk_permision.Attributes.Add("onclick", launch_permit);
                }
            }
            else
            {
                // A miss clears both fields so the user enters them again.
                lbl_msg.Text = "Registration No or Date of birth is Invalid";
                txt_dob.Text = "";
                txt_reg_no.Text = "";
            }
            Ou1.CloseCon();

        }
        else
        {
            lbl_msg.Text = "Invalid Input";
        }
    }

    protected void btn_cancel_Click(object sender, EventArgs e)
    {
        // lbl_reg_no holds the encoded number from the last lookup, kept across the postback in
        // view state.
        this.cancel_visit(lbl_reg_no.Text.Trim());
    }
    protected void lnk_permision_Click(object sender, EventArgs e)
    {
        
    }
    
}
}
