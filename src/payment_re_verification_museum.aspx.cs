/*
 * Re-checks online ('E') payments with the bank gateway, for both museum and other bookings.
 * SendToDoubleVerification builds a pipe-separated text with an MD5 checksum, encrypts it with the
 * key file and posts it to the gateway. The gateway posts encdata back to this page, and getdata
 * decrypts it, checks the checksum and updates the payment through a stored procedure. For "update
 * all", Session["UpdateAll"] maps each pending registration to a done flag. Each return marks one
 * registration done and DoubleVerificationGateway posts the next, so the batch runs as a chain of
 * round trips. A 17-character registration number selects the museum procedure and cost function.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using code_src;
using System.Collections.Specialized;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class payment_re_verification_museum : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            {
                string[] userRoles = System.Web.Security.Roles.GetRolesForUser();
                // encdata is processed on any request, postbacks included, as long as the user
                // holds an allowed role.
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new String[] { "admin", "user" }, userRoles))
                    {
                        if (System.Web.HttpContext.Current.Request.Form["encdata"] != null)
                        {
                            getdata();
                        }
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
        }

        protected void getdata()
        {
            try
            {
                string encData = System.Web.HttpContext.Current.Request.Form["encdata"];
                String decryptedData = Ot1.Decrypt(encData, Server.MapPath("key//RB-VISIT.key"));

                // Example decrypted text:
                // "rb_ref_no=R1|sbi_ref_no=B9|amount=100.00|Status=S|Status_desc=ok". Each pair is
                // matched by substring, and a later pair matching the same name overwrites an
                // earlier one.
                string[] decryptRes = decryptedData.Split('|');
                string BANK_REF_NO = string.Empty;
                string RB_REF_NO = string.Empty;
                string Amount = string.Empty;
                string status = string.Empty;

                foreach (string res in decryptRes)
                {
                    if (res.Contains("sbi_ref_no"))
                    {
                        // Takes the text between the first and second '='. A pair with no '='
                        // throws IndexOutOfRangeException, which the outer catch reports.
                        BANK_REF_NO = res.Split('=')[1];
                    }
                    if (res.Contains("rb_ref_no"))
                    {
                        RB_REF_NO = res.Split('=')[1];
                    }
                    if (res.Contains("amount"))
                    {
                        Amount = res.Split('=')[1];
                    }
                    if (res.Contains("Status"))
                    {
                        // "Status_desc" also contains "Status", so it is excluded to keep the
                        // plain status code.
                        if (!res.Contains("Status_desc"))
                        {
                            status = res.Split('=')[1];
                        }
                    }
                }
                if (RB_REF_NO.Trim() != "" && Ou1.checksum_matches(decryptedData))
                {
                    bool return_res = payement_update(BANK_REF_NO, Convert.ToDouble(Amount), RB_REF_NO, status);
                    // With no batch in the session, the result is shown to the user. Otherwise the
                    // batch moves on without any message.
                    if (Session["UpdateAll"] == null)
                    {
                        if (status == "S")
                        {
                            String msg = string.Empty;
                            if (return_res)
                            {
                                msg = " Booking is Registered Successfully ";
                                msg += " with Registration No:- " + RB_REF_NO;
                                
                                SqlCommand cmd = new SqlCommand();
                                // Keeps the last 10 characters of mob_no. A 13-character value
                                // yields its last 10, while a 5-character value yields '0', which
                                // skips the SMS.
                                cmd.CommandText = @"select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 
                                    				then reverse(substring(REVERSE(mob_no),1,10)) 
			                                        else '0' end 'mobile'
                                            from visitor_request_museum 
                                            where registration_no=@reg_no";
                                cmd.Parameters.AddWithValue("@reg_no", RB_REF_NO);
                                DataSet ds = Ou1.fillGridP(cmd);
                                String obMobile = "0";
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    obMobile = ds.Tables[0].Rows[0][0].ToString().Trim();
                                }
                                if (obMobile != "0")
                                {
                                    // The SMS goes out only after a successful update with status
                                    // "S".
                                    Ot1.sendsms(obMobile, "Your Request to visit Quatalor Bhavan is Registered with Registration No:" + RB_REF_NO);
                                }
                            }
                            else
                            {
                                msg = "Payment received but some error occurred while updating data";
                            }
                            div_status.InnerHtml = msg;
                        }
                        else if (status == "")
                        {
                            // An empty status means the decrypted text had no plain Status pair.
                            div_status.InnerHtml = "Your Booking status is still pending";
                        }
                        else
                        {
                            div_status.InnerHtml = " Request to visit Quatalor Bhavan is not registred, due to Payment Failure";
                        }
                    }
                    else
                    {
                        Dictionary<String, Boolean> payStatus;
                        payStatus = (Dictionary<String, Boolean>)Session["UpdateAll"];
                        // The registration is marked done whatever payement_update returned, so a
                        // failed update is not retried in this batch. The indexer also adds a
                        // registration that was not in the dictionary.
                        payStatus[RB_REF_NO.Trim()] = true;
                        Session["UpdateAll"] = payStatus;
                        DoubleVerificationGateway();
                    }
                }
                else
                {
                    div_status.InnerHtml = " Sorry, Your Request to visit Quatalor Bhavan is not registred. Please try again.";
                }
            }
            catch (Exception ex)
            {
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        /// <summary>
        /// Picks the first registration still flagged false and posts it to the gateway. When none
        /// remain, it clears the batch and reports completion.
        /// </summary>
        private void DoubleVerificationGateway()
        {
            if (Session["UpdateAll"] != null)
            {
                Dictionary<String, Boolean> payStatus = (Dictionary<String, Boolean>)Session["UpdateAll"];
                if (payStatus.Count > 0)
                {
                    String next = "";
                    foreach (string p in payStatus.Keys)
                    {
                        if (!payStatus[p])
                        {
                            next = p;
                            break;
                        }
                    }

                    if (next != "")
                    {
                        SqlCommand cmd = new SqlCommand();
                        // The same 17-character rule as payement_update picks the museum cost
                        // function, so the amount sent matches the table it will update.
                        if (next.Length == 17)
                        {
                            cmd.CommandText = "select dbo.CalCost_museum(@p_reg_no) amount";
                        }
                        else
                        {
                            cmd.CommandText = "select dbo.CalCost(@p_reg_no) amount";
                        }
                        cmd.Parameters.AddWithValue("@p_reg_no", next);
                        DataSet ds = Ou1.fillGridP(cmd);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // If the cost query returns no row, nothing is posted and the batch
                            // stays in the session unfinished.
                            SendToDoubleVerification(next, ds.Tables[0].Rows[0]["amount"].ToString());
                        }
                    }
                    else
                    {
                        Session["UpdateAll"] = null;
                        lbl_msg.Text = "All pending request have been updated.";
                    }
                }
            }
        }

        /// <summary>
        /// The procedure name is passed to ExecuteSP, and the command type is set to
        /// StoredProcedure so that name is called directly. The return value is the Boolean that
        /// ExecuteSP reports.
        /// </summary>
        protected bool payement_update(string BankRefNo, double amount, string RB_REF_NO, string Status)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
            cmd.Parameters.AddWithValue("@amount", amount);
            cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
            cmd.Parameters.AddWithValue("@Status", Status);
            bool res = false;
            if (RB_REF_NO.Length == 17)
            {
                res = Ou1.ExecuteSP("SP_payement_update_museum", cmd);
            }
            else
            {
                res = Ou1.ExecuteSP("SP_payement_update", cmd);
            }
            return res;
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            lbl_msg.Text = "";
            div_status.InnerHtml = "";
            try
            {
                String qry = string.Empty;
                // "M" selects the museum tables and CalCost_museum; any other value uses the
                // general tables. Both list only online ('E') payments.
                if(ddl_visit_type.SelectedValue == "M")
                {
                    qry = @" select ROW_NUMBER() over(order by si.slot_date_time)as srno,
                                                pd.RegNo,vr.name,Convert(char(10),vr.dob,103) dob,
                                                CONVERT(char(10),si.slot_date_time,103) visit_date,
                                                pd.adult,pd.children,dbo.CalCost_museum(pd.RegNo) as amount,
                                                ps.payment_status_name 'payment_status'
                                     from payment_details_museum pd inner join visitor_request_museum vr
                                       on pd.RegNo = vr.registration_no and pd.pay_mode='E'
                                     inner join slot_info_museum si
                                       on vr.slot_id = si.slot_id
                                      left join payment_status ps
                                       on pd.pay_status = ps.payment_status_code
                                  where si.slot_date_time = si.slot_date_time   ";
                }
                else
                {
                    qry = @" select ROW_NUMBER() over(order by si.slot_date_time)as srno,
                                                pd.RegNo,vr.name,Convert(char(10),vr.dob,103) dob,
                                                CONVERT(char(10),si.slot_date_time,103) visit_date,
                                                pd.adult,pd.children,dbo.CalCost(pd.RegNo) as amount,
                                                ps.payment_status_name 'payment_status'
                                     from payment_details pd inner join visitor_request vr
                                       on pd.RegNo = vr.registration_no and pd.pay_mode='E'
                                     inner join slot_info si
                                       on vr.slot_id = si.slot_id
                                      left join payment_status ps
                                       on pd.pay_status = ps.payment_status_code
                                  where si.slot_date_time = si.slot_date_time   ";

                }
                SqlCommand cmd = new SqlCommand();
                // Name only (with an optional DOB) matches the name with wildcards. Registration
                // only matches it as a substring. Both together match the registration exactly
                // plus the name. Neither lists every online payment. The DOB is used only in the
                // name-only case.
                if (txtRegNo.Text.Trim() == "" && txtName.Text.Trim() != "")
                {
                    if (txtDOB.Text.Trim() != "")
                    {
                        // The parsed date is written back as dd/MM/yyyy to match SQL style 103.
                        // For example, 5 March 1990 becomes "05/03/1990".
                        String txtdob_dmy = Ot1.getddmmyy(txtDOB.Text.Trim());
                        DateTime dob = Convert.ToDateTime(txtdob_dmy);
                        qry += @" and vr.name like @p_name and Convert(char(10),vr.dob,103) = @p_dob ";
                        cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                        cmd.Parameters.AddWithValue("@p_dob", dob.ToString("dd/MM/yyyy"));
                    }
                    else
                    {
                        qry += " and vr.name like @p_name";
                        cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                    }
                }
                else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() == "")
                {
                    qry += " and pd.RegNo like @p_RegNo";
                    cmd.Parameters.AddWithValue("@p_RegNo", "%" + txtRegNo.Text.Trim() + "%");
                }
                else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() != "")
                {
                    qry += " and pd.RegNo= @p_RegNo and vr.name like @p_name";
                    cmd.Parameters.AddWithValue("@p_RegNo", txtRegNo.Text.Trim());
                    cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                }
                qry += " order by si.slot_date_time";
                cmd.CommandText = qry;
                DataSet data = Ou1.fillGridP(cmd);
                // When no rows match, gv1 is not rebound and only the message is set.
                if (data.Tables[0].Rows.Count > 0)
                { 
                    gv1.DataSource = data.Tables[0];
                    gv1.DataBind(); 
                }
                else
                { 
                    lbl_msg.Text = "Data not found."; 
                }
            }
            catch (Exception ex)
            {
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        protected void SendToDoubleVerification(string reg_no,string amount)
        {
            try
            {
                NameValueCollection v = new NameValueCollection();
                // With registration R1 and amount 100, the text is
                // "rb_ref_no=R1|amount=100|returnurl=<setting>|checkSum=<MD5>". The checksum
                // covers everything before "|checkSum=", and getdata checks the returned text with
                // checksum_matches.
                String ClearText = "rb_ref_no=" + reg_no + "|";
                ClearText += "amount=" + amount;
                ClearText += "|returnurl=" + System.Configuration.ConfigurationManager.AppSettings["dv_return_url_museum"];
                ClearText += "|checkSum=" + Ou1.MD5CalcString(ClearText);
                string encrypteds = Ot1.Encrypt(ClearText, Server.MapPath("key//RB-VISIT.key"));
                v.Add("encdata", encrypteds);
                v.Add("merchant_code", "YOUR_MERCHANT_CODE");
                // Posts the encrypted form to the gateway URL from configuration, so the browser
                // leaves this page. The reply arrives as a new request carrying encdata.
                HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["sbi_double_verification_merchant_url"], v);
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Unknown error occured while connecting to payment gateway";
            }
        }

        protected void lnkGvVerify_Click(object sender, EventArgs e)
        {
            LinkButton clickedLink = (LinkButton)sender;
            // The clicked link's CommandName is used as the registration number and its
            // CommandArgument as the amount.
            SendToDoubleVerification(clickedLink.CommandName.Trim(), clickedLink.CommandArgument.Trim());
        }

        protected void updateAll()
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                // UNION removes duplicate registration numbers across the two tables, which keeps
                // Dictionary.Add below from throwing on a repeated key.
                cmd.CommandText = @" select pd.RegNo
                              from payment_details pd 
                              where pd.pay_status='P' and pay_mode='E'
                              union select RegNo from payment_details_museum
                              where pay_status='P' and pay_mode='E'";
                DataSet res = Ou1.fillGridP(cmd);
                if (res.Tables[0].Rows.Count > 0)
                {
                    Dictionary<String, Boolean> payStatus = new Dictionary<String, Boolean>();
                    payStatus = new Dictionary<String, Boolean>();
                    foreach (DataRow dr in res.Tables[0].Rows)
                    {
                        payStatus.Add(dr[0].ToString(), false);
                    }
                    // The batch state must be in the session before DoubleVerificationGateway
                    // runs, because it reads only Session["UpdateAll"].
                    Session["UpdateAll"] = payStatus;
                    DoubleVerificationGateway();
                }
                else
                {
                    lbl_msg.Text = "Data not found.";
                }
            }
            catch (Exception ex)
            {
                // Clearing the batch stops a later gateway return from continuing a half-built
                // list.
                Session["UpdateAll"] = null;
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        protected void btnUpdateAllPending_Click(object sender, EventArgs e)
        {
            updateAll();
        }
    }
}
