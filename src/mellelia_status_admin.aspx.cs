/*
 * Looks up one visit request by registration number and lets the admin and user roles cancel it
 * when approved. btn_submit_Click reads the request from the table set chosen by ddl_visit_type,
 * gets a status from SQL and shows it in colour. Only for Approved does it reveal the cancel area
 * and prepare session values for the permission window. btn_cancel_Click passes the displayed
 * registration number to cancel_visit. cancel_visit rejects the request through a stored
 * procedure, re-reads slot and contact details, emails the visitor and reports the result. The
 * lookup must come first, since cancelling reads lbl_reg_no and the same visit-type selection.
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

namespace visitor_emanegment
{
    public class mellelia_status_admin : System.Web.UI.Page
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
        protected DropDownList ddl_visit_type;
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

        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            string[] Roles = System.Web.Security.Roles.GetRolesForUser();

            if (Request.IsAuthenticated)
            {
                // The allowed branch is empty. Other roles and unauthenticated requests are
                // redirected to Error.aspx.
                if (Ou1.allow_roles(new string[] { "admin", "user" }, Roles))
                {
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
            else
            {
                Response.Redirect("Error.aspx");
            }
        }

        /// <summary>
        /// The stored procedure gets approval 'False', verified_by 'ADM' and reject_code 'AD', and
        /// the museum procedure is used when the visit type is "M". A false return from ExecuteSP
        /// only raises an error alert.
        /// </summary>
        private void cancel_visit(string reg_no)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@registration_no", reg_no);
            cmd.Parameters.AddWithValue("@approval", "False");
            cmd.Parameters.AddWithValue("@verified_by", "ADM");
            cmd.Parameters.AddWithValue("@reject_code", "AD");
            Ou1.CloseCon();
            bool recexist = false;
            if (ddl_visit_type.SelectedValue == "M")
            {
                recexist= Ou1.ExecuteSP("SP_verify_update_museum", cmd);
            }
            else
            {
                recexist = Ou1.ExecuteSP("SP_verify_update", cmd);
            }
            

            if (recexist)
            {
                // time is the slot time cut from style 109, for example "10:30 AM", and date is
                // dd/mm/yyyy. The comma join with the slot_id condition pairs the request with its
                // slot.
                string strsql = " select visitor_no,name,email,(select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                if (ddl_visit_type.SelectedValue == "M")
                {
                    strsql += " from slot_info_museum where slot_id = vr.slot_id)time , ";
                    strsql += " (select rtrim(convert(char,slot_date_time,103)))date ";
                    strsql += " from visitor_request_museum vr,slot_info_museum si ";
                    strsql += " where si.slot_id = vr.slot_id and registration_no=@registration_no ";
                }
                else
                {
                    strsql += " from slot_info where slot_id = vr.slot_id)time , ";
                    strsql += " (select rtrim(convert(char,slot_date_time,103)))date ";
                    strsql += " from visitor_request vr,slot_info si ";
                    strsql += " where si.slot_id = vr.slot_id and registration_no=@registration_no ";
                }
                

                SqlCommand cmd1 = new SqlCommand(strsql);
                cmd1.Parameters.AddWithValue("@registration_no", reg_no);
                SqlDataReader MyReader = Ou1.GetReaderP(cmd1);
                // If no row matches, these stay empty and the email step below is skipped.
                string email = ""; string date = ""; string time = ""; string name = ""; string noof_person = "";
                string status_sent = "False";
                while (MyReader.Read())
                {
                    email = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["email"]);
                    date = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["date"]);
                    time = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["time"]);
                    name = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["name"]);
                    // visitor_no includes the registrant, so one is subtracted to give the number
                    // of companions: 3 visitors gives "2".
                    noof_person = Convert.ToString((int)MyReader["visitor_no"]-1);
                }
                Ou1.CloseCon();

                // With no stored email, no mail is sent, but the alert and the message below still
                // appear.
                if (email.Trim() != "")
                {
                    bool status1 = false;
                    string strmail = "";
                    string strwaiting = "F";
                    int waititng = 0;
                    // The same visit-type test picks the museum mail helper. The literal values
                    // above are passed through as they are.
                    if (ddl_visit_type.SelectedValue == "M")
                        status1 = Ot1.sendmail_museum(strmail, reg_no, email, date, time, status_sent, name, noof_person, strwaiting, waititng);
                    else
                        status1 = Ot1.sendmail(strmail, reg_no, email, date, time, status_sent, name, noof_person,strwaiting,waititng);

                    // If sending fails, the method returns with no alert or message, even though
                    // the stored procedure has already run.
                    if (!status1)
                    {
                        return;
                    }
                }

                // On success, the lookup header is hidden and the cancellation message is shown.
                ScriptManager.RegisterStartupScript(this, GetType(), "key", @"alert('Visit Cancelled');", true);

                div_head.Visible = false;
                spn_msg.InnerHtml = Microsoft.Security.Application.Encoder.HtmlEncode(Microsoft.Security.Application.Encoder.HtmlEncode
                    ("Your Visit with Registration No.:- " + reg_no + " is Cancelled"));
                div_msg.Visible = true;
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "key", @"alert('Error Occured while updating data');", true);
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                string strsql = string.Empty;
                if (ddl_visit_type.SelectedValue == "M")
                {
                    // The status is derived in this order, and the first match wins. approval
                    // 'True' gives Approved and 'False' gives Rejected. Then iswaiting 'true'
                    // gives Waiting, and an electronic payment with pay_status P, C or F gives
                    // Rejected. Anything else is Under process.
                    strsql = @"select (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) 
                from slot_info_museum where slot_id = vr.slot_id)time , 
                (select convert(varchar,slot_date_time,103) from slot_info_museum where slot_id = vr.slot_id)date_visit , 
                name,convert(char,entry_date,106)date,(case when approval='True' then 
                'Approved' else  (case when approval='False' then 'Rejected' else 
                (case when iswaiting = 'true' then 'Waiting' else
                (case when (select pay_status from payment_details_museum where RegNo = @registration_no
                and pay_mode='E')in ('P','C','F')  then 'Rejected'
                else 'Under process' end)end)
                end)end)status,visitor_no,isnull(waiting_no,'')waiting_no  from visitor_request_museum vr
                where registration_no = @registration_no";
                }
                else
                {
                    strsql = @" select (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) 
                from slot_info where slot_id = vr.slot_id)time , 
                (select convert(varchar,slot_date_time,103) from slot_info where slot_id = vr.slot_id)date_visit , 
                name,convert(char,entry_date,106)date,(case when approval='True' then 
                'Approved' else  (case when approval='False' then 'Rejected' else 
                (case when iswaiting = 'true' then 'Waiting' else
                (case when (select pay_status from payment_details where RegNo = @registration_no and pay_mode='E')in ('P','C','F')  then 'Rejected'
                else 'Under process' end)end)
                end)end)status,visitor_no,isnull(waiting_no,'')waiting_no  from visitor_request vr  where registration_no = @registration_no";
                }

                SqlCommand cmd = new SqlCommand(strsql);
                cmd.Parameters.AddWithValue("@registration_no", txt_reg_no.Text.Trim());
                SqlDataReader MyReader = Ou1.GetReaderP(cmd);
                string status = "";
                string name = "";
                string date = "";
                string waiting_no = string.Empty ;
                string visitor_no = "";

                // A single row is expected. If none is found, the message is shown and the input
                // box is cleared.
                if (MyReader.Read())
                {
                    // HtmlEncode leaves the four status words unchanged, so the comparisons below
                    // still match.
                    status = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["status"]);
                    int waitno = (int)MyReader["waiting_no"];
                    waiting_no = Microsoft.Security.Application.Encoder.HtmlEncode(waitno.ToString());
                    name = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["name"]);
                    date = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["date"]);
                    // This is the companion count: visitor_no 1 shows the name alone, and 4 shows
                    // "name along with 3 person".
                    visitor_no = Convert.ToString((int)MyReader["visitor_no"]-1); 
                    string time = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["time"]);

                    div_main.Visible = false;
                    div_status.Visible = true;
                    // The label's text survives the postback through view state, and
                    // btn_cancel_Click reads the number from it.
                    lbl_reg_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode(txt_reg_no.Text);
                    div_current_status.InnerHtml = Microsoft.Security.Application.Encoder.HtmlEncode(status);
                    lbl_date.Text = Microsoft.Security.Application.Encoder.HtmlEncode(date);

                    if (visitor_no.Trim() == "0")
                    {
                        lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(name);
                    }
                    else
                    {
                        lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(name + " along with " + visitor_no + " person");
                    }
                    
                    lbl_dt_book.Text = "<span style='color:blue'>" + Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["date_visit"]) + "</span>" +
                        " at " + "<span style='color:blue'>" + Microsoft.Security.Application.Encoder.HtmlEncode(time);

                    // Each known status replaces the encoded text set above with a coloured span,
                    // and "Rejected" is displayed as Regretted. Only Approved makes div_cancel
                    // visible.
                    if (status == "Under process")
                    {
                        string strstatus = "<span style='color:Blue'>Under process</span>";
                        div_current_status.InnerHtml = strstatus;
                        div_cancel.Visible = false;
                    }

                    if (status == "Waiting")
                    {
                        string strstatus = "<span style='color:orange'>Wait Listed with waiting No." + waiting_no + "</span>";
                        div_current_status.InnerHtml = strstatus;
                        div_cancel.Visible = false;
                    }

                    if (status == "Rejected")
                    {
                        string strstatus = "<span style='color:red'>Regretted</span>";
                        div_current_status.InnerHtml = strstatus;
                        div_cancel.Visible = false;
                    }

                    if (status == "Approved")
                    {
                        string strstatus = "<span style='color:green'>Approved</span>";
                        div_current_status.InnerHtml = strstatus;
                        div_cancel.Visible = true;
                        // Four random bytes become a non-negative Int32 by clearing the sign bit:
                        // FF FF FF FF reads as -1, and -1 & int.MaxValue is 2147483647. The number
                        // and the registration number are stored in session before the link that
                        // opens print_permission.aspx in a new window is wired up.
                        byte[] rnd_bytes = new byte[4];
                        using (System.Security.Cryptography.RNGCryptoServiceProvider objrand = new System.Security.Cryptography.RNGCryptoServiceProvider())
                        {
                            objrand.GetBytes(rnd_bytes);
                        }
                        string rndm_no = (BitConverter.ToInt32(rnd_bytes, 0) & int.MaxValue).ToString();
                        Session["sn_rnd_permission"] = rndm_no;
                        Session["sn_reg_no"] = lbl_reg_no.Text.Trim();
                        string script = "javascript:void(window.open('print_permission.aspx','new'," +
                            "'width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50'))";
                        lnk_permision.Attributes.Add("onclick", script);
                    }
                }
                else
                {
                    lbl_msg.Text = "Registration No or Date of birth is Invalid";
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
            // Uses the number from the last successful lookup. If the label is empty, the stored
            // procedure receives an empty string.
            cancel_visit(lbl_reg_no.Text.Trim());
        }
    }
}
