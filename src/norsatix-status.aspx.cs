/*
 * Lets an authenticated visitor look up a booking by registration number and date of birth, shows
 * its status, and lets an approved visit be cancelled. btn_submit_Click runs the status query and
 * fills the status panel. For an approved visit it also puts a random token, the registration
 * number and the birth date into the session, and wires the print link to open
 * print_permission.aspx with that token. btn_cancel_Click passes the displayed registration number
 * to cancel_visit. cancel_visit updates the request through a stored procedure, emails the visitor
 * and replaces the form with a confirmation message. Database calls go through Ou1, while Ot1
 * supplies date conversion and mail.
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
using System.Data.SqlClient;

using code_src;


namespace visitor_emanegment
{
    public class rb_status : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected Label lbl_header;
        protected HtmlGenericControl div_head;
        protected HtmlGenericControl div_main;
        protected TextBox txt_reg_no;
        protected RequiredFieldValidator Req_txt_reg_no;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected RegularExpressionValidator Reg_txt_reg_no;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender16;
        protected TextBox txt_dob;
        protected Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected RequiredFieldValidator Req_txt_dob;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected RegularExpressionValidator reg_txt_dob;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected Label lbl_msg;
        protected Button btn_submit;
        protected HtmlGenericControl div_status;
        protected Label lbl_reg_no;
        protected Label lbl_name;
        protected Label lbl_date;
        protected Label lbl_dt_book;
        protected Label lbl_status;
        protected HtmlGenericControl div_current_status;
        protected HtmlGenericControl div_cancel;
        protected LinkButton lnk_permision;
        protected Button btn_cancel;
        protected HtmlGenericControl div_msg;
        protected HtmlGenericControl spn_msg;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only authenticated requests get past this check. Any other request is redirected to
            // RB-Error.aspx, and Redirect with its default argument ends the response, so no other
            // handler runs.
            if (Request.IsAuthenticated)
            {
                
            }
            else
            {
                Response.Redirect("RB-Error.aspx");
            }
        }

        /// <summary>
        /// Marks the request as not approved through SP_verify_update, with verified_by CTZ and
        /// reject code RV. It then reads the visitor's contact and slot data to mail a notice. The
        /// confirmation alert and message panel appear only if the update succeeds and either no
        /// email is on file or the mail is sent. A failed send returns with nothing shown.
        /// </summary>
        private void cancel_visit(string reg_no)
        {
            SqlCommand com = new SqlCommand();
            com.Parameters.AddWithValue("@registration_no", reg_no);
            com.Parameters.AddWithValue("@approval", "False");
            com.Parameters.AddWithValue("@verified_by", "CTZ");
            com.Parameters.AddWithValue("@reject_code", "RV");
            Ou1.CloseCon();
            Boolean blnExecute = false;
            blnExecute = Ou1.ExecuteSP("SP_verify_update", com);
            if (blnExecute)
            {
                // For Sending Mail
                string email_status = " select visitor_no,name,email,(select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                email_status += " from slot_info where slot_id = vr.slot_id)time , ";
                email_status += " (select rtrim(convert(char,slot_date_time,103)))date ";
                email_status += " from visitor_request vr,slot_info si ";
                email_status += " where si.slot_id = vr.slot_id and registration_no=@registration_no ";

                // The time column turns slot_date_time into short clock text. Style 109 ends in
                // hh:mi:ss:mmmAM, so for 9:30 the right 15 characters are '  9:30:00:000AM'.
                // Replacing characters 7 to 13 with a space gives '  9:30 AM', and ltrim leaves
                // '9:30 AM'. Style 103 gives the date as dd/mm/yyyy.
                SqlCommand com_email = new SqlCommand(email_status);
                com_email.Parameters.AddWithValue("@registration_no", reg_no);
                SqlDataReader dr_email = Ou1.GetReaderP(com_email);

                string v_email = "";
                string v_date = "";
                string v_time = "";
                string v_name = "";
                string v_n = "";
                string v_reject_code = "False";

                // If several rows match, the last row's values win. With no row, v_email stays
                // empty and the mail step is skipped.
                while (dr_email.Read())
                {
                    v_email = (string)dr_email["email"];
                    v_date = (string)dr_email["date"];
                    v_time = (string)dr_email["time"];
                    v_name = (string)dr_email["name"];
                    // visitor_no minus one is passed on as v_n, so for example 3 becomes "2".
                    v_n = Convert.ToString((int)dr_email["visitor_no"] - 1);
                }
                Ou1.CloseCon();

                if (v_email.Trim() != "")
                {
                    string reject_detail = "";
                    //Function for sending mail
                    bool bstatus = Ot1.sendmail(reject_detail, reg_no, v_email, v_date, v_time, v_reject_code,v_name, v_n,"F",0);
                    if (bstatus == false)
                    {
                        return;
                    }
                }

                // Hiding div_head and showing div_msg replaces the page header with the encoded
                // confirmation text.
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Visit Cancelled');", true);
                div_head.Visible = false;
                spn_msg.InnerHtml = Microsoft.Security.Application.Encoder.HtmlEncode("Your Visit with Registration No.:- " + reg_no + " is Cancelled");
                div_msg.Visible = true;

            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error Occured while updating data');", true);
            }

        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            // Both fields carry required and regular-expression validators. If any fails on the
            // server, only the message label is set.
            if (this.Page.IsValid == false)
            {
                lbl_msg.Text = "Invalid Input"; return;
            }

            {
                // Status is decided in this order: approval 'True' gives Approved, 'False' gives
                // Rejected, and iswaiting 'true' gives Waiting. Next, an E-mode payment whose
                // pay_status is P, C or F gives Rejected, and anything else is Under process. time
                // and date_visit come from the linked slot, formatted as in cancel_visit, and date
                // is entry_date in style 106. The registration number and the converted birth date
                // must both match.
                string request_sql_when_waiting = " select (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) \r\n" +
                                            "from slot_info where slot_id = vr.slot_id)time , \r\n"+
                                            "(select convert(varchar,slot_date_time,103) from slot_info where slot_id = vr.slot_id)date_visit , \r\n" +
                                            "name,convert(char,entry_date,106)date,(case when approval='True' then \r\n" +
                                            "'Approved' else  (case when approval='False' then 'Rejected' else \r\n" +
                                            "(case when iswaiting = 'true' then 'Waiting' else\r\n"+
						                        "(case when (select pay_status from payment_details where RegNo = @registration_no and pay_mode='E')in ('P','C','F')  then 'Rejected'\r\n"+
						                        "else 'Under process' end)end)\r\n"+
						                        "end)end)status,visitor_no,isnull(waiting_no,'')waiting_no  from visitor_request vr " +
                                            " where registration_no = @registration_no and dob = @dob ";

                SqlCommand com1 = new SqlCommand(request_sql_when_waiting);
                com1.Parameters.AddWithValue("@registration_no", txt_reg_no.Text.Trim());
                com1.Parameters.AddWithValue("@dob", Ot1.getddmmyy(txt_dob.Text.Trim()));
                SqlDataReader dr1 = Ou1.GetReaderP(com1);

                string v = "";
                string v_Name = "";
                string v_init = string.Empty;
                string v_date = "";
                string v_accopanied_person = "";

                // Only the first matching row is used. With no match, both inputs are cleared and
                // an error is shown.
                if (dr1.Read())
                {
                        // The status is HTML-encoded before the comparisons below. The four status
                        // words contain nothing that encoding changes, so the comparisons still
                        // match.
                        v = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr1["status"]);

                        int slotno = ((int)dr1["waiting_no"]);
                        v_init = Microsoft.Security.Application.Encoder.HtmlEncode(slotno.ToString());
                        v_Name = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr1["name"]);
                        v_date = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr1["date"]);
                        // visitor_no 1 gives "0", and only the name is shown. visitor_no 3 gives
                        // "2", and the label reads "name along with 2 person".
                        v_accopanied_person = Convert.ToString((int)dr1["visitor_no"]-1);

                        string v_visit_date = (string)dr1["date_visit"];
                        string v_visit_time = (string)dr1["time"];

                        string regno = Microsoft.Security.Application.Encoder.HtmlEncode(txt_reg_no.Text.Trim());

                        div_main.Visible = false;
                        div_status.Visible = true;

                        lbl_reg_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode(txt_reg_no.Text);
                        // This encoded status is a default. Each recognised status below
                        // overwrites it with coloured markup.
                        div_current_status.InnerHtml = Microsoft.Security.Application.Encoder.HtmlEncode(v);
                        lbl_date.Text = Microsoft.Security.Application.Encoder.HtmlEncode(v_date);

                        if (v_accopanied_person.Trim() == "0")
                        {
                            lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(v_Name);
                        }
                        else
                        {
                            lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(v_Name + " along with " + v_accopanied_person + " person");
                        }
                        // A Label writes its Text as raw HTML, so the span tags render as colour
                        // while the values inside them are encoded.
                        lbl_dt_book.Text = "<span style='color:blue'>" + Microsoft.Security.Application.Encoder.HtmlEncode((string)dr1["date_visit"]) + "</span> at <span style='color:blue'>" + Microsoft.Security.Application.Encoder.HtmlEncode(v_visit_time);

                        // Under process, Waiting and Rejected hide the cancel section; Approved
                        // makes it visible.
                        if (v == "Under process")
                        {
                            string str_underprocess = "<span style='color:Blue'>Under process</span>";
                            div_current_status.InnerHtml = str_underprocess;
                            div_cancel.Visible = false;
                        }
                        if (v == "Waiting")
                        {
                            string str_rejected = "<span style='color:orange'>Wait Listed with waiting No." + v_init + "</span>";
                            div_current_status.InnerHtml = str_rejected;
                            div_cancel.Visible = false;
                        }
                        if (v == "Rejected")
                        {
                            string str_rejected = "<span style='color:red'>Regretted</span>";
                            div_current_status.InnerHtml = str_rejected;
                            div_cancel.Visible = false;
                        }
                        if (v == "Approved")
                        {
                            string str_rejected = "<span style='color:green'>Approved</span>";
                            div_current_status.InnerHtml = str_rejected;
                            div_cancel.Visible = true;

                            // Four bytes from the cryptographic generator become an Int32. Masking
                            // with int.MaxValue clears the sign bit, so the token lies between 0
                            // and 2147483647; for example, bytes giving -5 become 2147483643.
                            int rndm;
                            byte[] rnd_bytes = new byte[4];
                            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                            {
                                rng.GetBytes(rnd_bytes);
                            }
                            rndm = BitConverter.ToInt32(rnd_bytes, 0) & int.MaxValue;

                            // The same token goes into the session and into the popup URL. The
                            // registration number and birth date are stored beside it for the
                            // print page opened below.
                            Session["sn_rnd_permission"] = rndm.ToString();
                            Session["sn_reg_no"] = lbl_reg_no.Text.Trim();
                            Session["sn_dob"] = txt_dob.Text.Trim();
                            // Wrapping window.open in void keeps its return value from replacing
                            // the current page.
                            string feature = "javascript:void(window.open('print_permission.aspx?" + rndm + "','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50'))";
                            lnk_permision.Attributes.Add("onclick", feature);
                        }
                }
                else
                {
                    lbl_msg.Text = "Registration No or Date of birth is Invalid";
                    txt_dob.Text = "";
                    txt_reg_no.Text = "";
                }
                Ou1.CloseCon();
            }
        }

        protected void btn_cancel_Click(object sender, EventArgs e)
        {
            // Uses the registration number that btn_submit_Click wrote into lbl_reg_no from the
            // looked-up request.
            this.cancel_visit(lbl_reg_no.Text.Trim());    
        }
        protected void lnk_permision_Click(object sender, EventArgs e)
        {
            
        }
    }
}
