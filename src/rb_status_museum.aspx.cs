/*
 * Lets a signed-in visitor look up a museum visit booking by registration number and date of
 * birth, and cancel it once it is approved. btn_submit_Click runs one query that works out a
 * status label, fills the status panel, and for approved visits shows the cancel panel and wires a
 * popup link for printing the permission. btn_cancel_Click passes the registration number shown in
 * that panel to cancel_visit. cancel_visit runs a stored procedure, reads back the visit details,
 * optionally emails the visitor, and swaps the header for a confirmation message. Both paths share
 * the Ou1 helper's connection and close it through CloseCon.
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
using System.Net.Mail;
using System.Text;
using System.Web.Services;
using code_src;
using AntiXss = Microsoft.Security.Application;
namespace visitor_emanegment
{
    public partial class rb_status_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Helper objects created anew for each page request: Ou1 runs the SQL and Ot1 does date
        /// conversion and mail.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any unauthenticated request goes to the error page, so the click handlers only ever
            // run for signed-in users.
            if (Request.IsAuthenticated)
            {
               
            }
            else
            {
                Response.Redirect("RB-Error.aspx");
            }

        }
        /// <summary>
        /// Marks the booking as not approved, with fixed values for verified_by and reject_code,
        /// then mails the visitor. The confirmation is shown only if the update succeeds and any
        /// mail that is tried also succeeds.
        /// </summary>
        private void cancel_visit(string reg_no)
        {
            SqlCommand cmd_update = new SqlCommand();

            cmd_update.Parameters.AddWithValue("@registration_no", reg_no);
            cmd_update.Parameters.AddWithValue("@approval", "False");
            cmd_update.Parameters.AddWithValue("@verified_by", "CTZ");
            cmd_update.Parameters.AddWithValue("@reject_code", "RV");
            // The connection is closed before ExecuteSP is called.
            Ou1.CloseCon();
            bool retb = false;
            retb = Ou1.ExecuteSP("SP_verify_update_museum", cmd_update);
            if (retb)
            {
                // Turns slot_date_time into a short time: style 109 gives, say, "Jan  5 2024
                // 2:30:00:000PM". Taking the last 15 characters, swapping characters 7 to 13 for a
                // space and trimming gives "2:30 PM". Style 103 gives the date as dd/mm/yyyy.
                string str_cmd = @" select visitor_no,name,email,(select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                str_cmd += " from slot_info_museum where slot_id = vr.slot_id)time , ";
                str_cmd += " (select rtrim(convert(char,slot_date_time,103)))date ";
                str_cmd += " from visitor_request_museum vr,slot_info_museum si ";
                str_cmd += " where si.slot_id = vr.slot_id and registration_no=@registration_no ";
                SqlCommand cmd = new SqlCommand(str_cmd);
                cmd.Parameters.AddWithValue("@registration_no", reg_no);
                SqlDataReader dr = Ou1.GetReaderP(cmd);
                string email = "";
                string date_visit = "";
                string time = "";
                string name = "";
                string vno = "";
                string isnew = "False";
                // If several rows match, the values from the last row are the ones kept.
                while (dr.Read())
                {
                    email = ((string)dr["email"]);
                    date_visit = ((string)dr["date"]);
                    time = ((string)dr["time"]);
                    name = ((string)dr["name"]);
                    // visitor_no counts the main visitor as well, so the value kept is the number
                    // of companions: 3 becomes "2".
                    vno = Convert.ToString((int)dr["visitor_no"] - 1);
                }
                Ou1.CloseCon();
                // With no email on record, the mail step is skipped and the visit still shows as
                // cancelled.
                if (email.Trim()!="")
                {
                    string orderId = "";
                    bool n = Ot1.sendmail_museum(orderId, reg_no, email, date_visit, time, isnew, name, vno, "F", 0);
                    // A failed send returns before the alert and the message panel, so the page
                    // gives no feedback even though the database row is already updated.
                    if (!n)
                        return;
                }
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Visit Cancelled');", true);
                div_head.Visible = false;
                spn_msg.InnerHtml = AntiXss.Encoder.HtmlEncode("Your Visit with Registration No.:- " + reg_no + " is Cancelled",false);
                div_msg.Visible = true;
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error Occured while updating data');", true);
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            // Validators are checked again on the server because client-side checks can be
            // bypassed.
            if (!this.Page.IsValid)
            {
                lbl_msg.Text = "Invalid Input";
                return;
            }
            // The CASE picks the status in order: approval 'True' is Approved and 'False' is
            // Rejected. After that, iswaiting 'true' is Waiting, then an electronic payment with
            // status P, C or F is Rejected. Anything else is Under process.
            string str_cmd = @" select (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) 
            from slot_info_museum where slot_id = vr.slot_id)time , 
            (select convert(varchar,slot_date_time,103) from slot_info_museum where slot_id = vr.slot_id)date_visit , 
            name,convert(char,entry_date,106)date,(case when approval='True' then 
            'Approved' else  (case when approval='False' then 'Rejected' else 
            (case when iswaiting = 'true' then 'Waiting' else
            (case when (select pay_status from payment_details_museum where RegNo = @registration_no and pay_mode='E')in ('P','C','F')  then 'Rejected'
            else 'Under process' end)end)
            end)end)status,visitor_no,isnull(waiting_no,'')waiting_no  from visitor_request_museum vr  where registration_no = @registration_no and dob = @dob ";

            SqlCommand cmd = new SqlCommand(str_cmd);
            cmd.Parameters.AddWithValue("@registration_no", txt_reg_no.Text.Trim());
            // The date of birth goes through Ot1.getddmmyy before being compared with the dob
            // column.
            cmd.Parameters.AddWithValue("@dob", Ot1.getddmmyy(txt_dob.Text.Trim()));

            SqlDataReader dr = Ou1.GetReaderP(cmd);
            string status = ""; string name = ""; string date = ""; string time = ""; string date_visit = ""; string vno = "";
            
            // Only the first matching row is read.
            if (dr.Read())
            {
                // Status strings hold no characters that HTML encoding would change, so the
                // comparisons below still match the literal values.
                status = AntiXss.Encoder.HtmlEncode((string)dr["status"], false);
                string lbl_approval = "", lbl_reject = "", lbl_under = "" ;

                string waiting_no = AntiXss.Encoder.HtmlEncode(dr["waiting_no"].ToString(), false);
                name = AntiXss.Encoder.HtmlEncode((string)dr["name"], false);
                date = AntiXss.Encoder.HtmlEncode(((string)dr["date"]), false);

                // For example, visitor_no 1 gives "0" and shows the name alone, while visitor_no 4
                // shows "name along with 3 person".
                vno = Convert.ToString((int)dr["visitor_no"]-1);

                date_visit = (string)dr["date_visit"];
                time = (string)dr["time"];
                string lb_reg_no = AntiXss.Encoder.HtmlEncode(txt_reg_no.Text.Trim(), false);

                div_main.Visible = false;
                div_status.Visible = true;
                lbl_reg_no.Text = AntiXss.Encoder.HtmlEncode(txt_reg_no.Text, false);
                div_current_status.InnerHtml = AntiXss.Encoder.HtmlEncode(status, false);

                lbl_date.Text = AntiXss.Encoder.HtmlEncode(date, false);
                if (vno.Trim() == "0")
                {
                    lbl_name.Text = AntiXss.Encoder.HtmlEncode(name, false);
                }
                else
                {
                    lbl_name.Text = AntiXss.Encoder.HtmlEncode(name + " along with " + vno + " person", false);
                }
                lbl_dt_book.Text = "<span style='color:blue'>" + AntiXss.Encoder.HtmlEncode(((string)dr["date_visit"]), false) + "</span> at <span style='color:blue'>" + AntiXss.Encoder.HtmlEncode(time, false);

                // Each branch replaces the status text set above with coloured HTML. Only Approved
                // leaves the cancel panel visible.
                if (status == "Under process")
                {
                    lbl_under = "<span style='color:Blue'>" + "Under process" + "</span>";
                    div_current_status.InnerHtml = lbl_under;
                    div_cancel.Visible = false;
                }
                if (status == "Waiting")
                {
                    string lbl_waiting = "<span style='color:orange'>" + "Wait Listed with waiting No." + waiting_no + "</span>";
                    div_current_status.InnerHtml = lbl_waiting;
                    div_cancel.Visible = false;
                }
                if (status == "Rejected")
                {
                    // Rejected bookings are shown to the visitor as "Regretted".
                    lbl_reject = "<span style='color:red'>" + "Regretted" + "</span>";
                    div_current_status.InnerHtml = lbl_reject;
                    div_cancel.Visible = false;
                }
                if (status == "Approved")
                {
                    lbl_approval = "<span style='color:green'>" + "Approved" + "</span>";
                    div_current_status.InnerHtml = lbl_approval;

                    div_cancel.Visible = true;

                    // The same random number goes into the session and into the query string of
                    // the print_permission.aspx popup. The registration number and date of birth
                    // are stored beside it.
                    Random rnd = new Random();
                    SqlCommand sqlcmd = new SqlCommand();

                    string rndnum = (rnd.Next()).ToString();

                    Session["sn_rnd_permission"] = rndnum;
                    // The value comes from the label, so it is the HTML-encoded form of the
                    // registration number.
                    Session["sn_reg_no"] = lbl_reg_no.Text.Trim();
                    Session["sn_dob"] = txt_dob.Text.Trim();
                    string permission = "javascript:void(window.open('print_permission.aspx?" + rndnum + "','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50'))";
                    lnk_permision.Attributes.Add("onclick", permission);
                }
            }
            else
            {
                // On a failed lookup both inputs are cleared, so the visitor must enter them
                // again.
                lbl_msg.Text = "Registration No or Date of birth is Invalid";
                txt_dob.Text = "";
                txt_reg_no.Text = "";
            }
            Ou1.CloseCon();

        }

        protected void btn_cancel_Click(object sender, EventArgs e)
        {
            // The registration number comes from the label filled during the status lookup. Labels
            // keep their text across postbacks through view state.
            cancel_visit(lbl_reg_no.Text.Trim());
        }
        protected void lnk_permision_Click(object sender, EventArgs e)
        {

        }
    }
}
