/*
 * Lets admins and users re-check electronic payments with the bank gateway and write the outcome
 * to the database. A single check starts from a grid link. A batch starts from
 * btnUpdateAllPending: updateAll puts each registration with pay_status 'P' and pay_mode 'E' into
 * a Session["UpdateAll"] dictionary, DoubleVerificationGateway picks one not yet done, and
 * SendToDoubleVerification posts an encrypted request away from the page. The reply comes back to
 * Page_Load as an encdata form post. getdata decrypts it, calls payement_update and, in batch
 * mode, marks the number and sends the next one, so a batch takes one round trip per booking until
 * every entry is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;
using code_src;

namespace visitor_emanegment
{
    public partial class payment_re_verification : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Every request, postbacks from the search and update buttons included, gets the role
            // check; only the gateway's reply carries "encdata".
            {
                // Roles are read before the sign-in check. Response.Redirect with its default ends
                // the response, so a rejected request never reaches getdata or a button handler.
                string[] UserRoles = System.Web.Security.Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new string[] { "admin", "user" }, UserRoles))
                    {
                        if (HttpContext.Current.Request.Form["encdata"] != null)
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

        /// <summary>
        /// Handles one gateway reply: it pulls the reference, registration number, amount and
        /// status out of the decrypted pairs, saves them through payement_update, then either shows
        /// the outcome of a single check or moves the batch on. Any exception, such as a pair with
        /// no '=' or an amount that is not a number, ends in the generic error text.
        /// </summary>
        protected void getdata()
        {
            try
            {
                string textToDecrypt = HttpContext.Current.Request.Form["encdata"];

                // The reply decrypts with the same key file SendToDoubleVerification encrypts
                // with, into "name=value" pairs joined by '|', the last "checkSum=" the MD5 of the
                // text before it.
                string decrypted_reply = Ot1.Decrypt(textToDecrypt, Server.MapPath("key//RB-VISIT.key"));
                string[] paymentResponce_Params = decrypted_reply.Split('|');

                // Each field stays empty when its pair is absent, and an empty status is later
                // reported as pending.
                string BankRefNo = "";
                string reg_no = "";
                string amount = "";
                string status = "";

                foreach (var Params in paymentResponce_Params)
                {
                    // A pair is matched by substring, and its value is the text between the first
                    // and second '='; for example 'sbi_ref_no=ABC' gives 'ABC'.
                    if (Params.Contains("sbi_ref_no"))
                    {
                        BankRefNo = Params.Split('=')[1];
                    }
                    if (Params.Contains("rb_ref_no"))
                    {
                        reg_no = Params.Split('=')[1];
                    }
                    if (Params.Contains("amount"))
                    {
                        amount = Params.Split('=')[1];
                    }

                    // Status_desc also contains Status, so it is excluded here: 'Status=S' sets
                    // status to S, while 'Status_desc=...' leaves it alone.
                    if (Params.Contains("Status_desc") == false && Params.Contains("Status"))
                    {
                        status = Params.Split('=')[1];
                    }
                }

                // An empty rb_ref_no means the reply named no booking, and a checksum that does not
                // match means the reply is not the bank's, so nothing is written to the database.
                if (reg_no.Trim() != "" && Ou1.checksum_matches(decrypted_reply))
                {
                    // The update runs for every status, failures and pending included, before the
                    // single or batch branch is chosen. Its bool result is read only for a single
                    // check with status S.
                    bool is_series_change = payement_update(BankRefNo, Convert.ToDouble(amount), reg_no, status);
                    // A null UpdateAll means this reply answers a single link click, so the result
                    // is shown to the user.
                    if (Session["UpdateAll"] == null)
                    {
                        // Only S counts as paid. An empty status (no Status pair) is shown as
                        // pending, and any other code as a payment failure.
                        if (status == "S")
                        {
                            string msg = string.Empty;
                            if (is_series_change)
                            {
                                msg = " Booking is Registered Successfully ";
                                msg += " with Registration No:- " + reg_no;
                                SqlCommand cmd_mob = new SqlCommand();
                                // Keeps the last ten characters of mob_no when it has at least
                                // ten, else returns '0'. A 12-character number yields its final
                                // 10, while an 8-character or null one yields '0', and then no SMS
                                // is sent.
                                cmd_mob.CommandText = @"select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 
				                                then reverse(substring(REVERSE(mob_no),1,10)) 
			                                        else '0' end 'mobile'
                                            from visitor_request 
                                            where registration_no=@reg_no";


                                cmd_mob.Parameters.AddWithValue("@reg_no", reg_no);
                                DataSet ds_mob = Ou1.fillGridP(cmd_mob);
                                string mob = "0";
                                // When no visitor row is found, mob stays '0', which also skips
                                // the SMS.
                                if (ds_mob.Tables[0].Rows.Count > 0)
                                {
                                    mob = ds_mob.Tables[0].Rows[0][0].ToString().Trim();
                                }

                                if (mob != "0")
                                {
                                    Ot1.sendsms(mob, "Your Request to visit Quatalor Melrazo is Registered with Registration No:" + reg_no);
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
                            div_status.InnerHtml = "Your Booking status is still pending";
                        }
                        else
                        {
                            div_status.InnerHtml = " Request to visit Quatalor Melrazo is not registred, due to Payment Failure";
                        }
                    }
                    else
                    {
                        // In batch mode the booking is marked done whether or not the update
                        // succeeded, so a failed one is not sent again and again; it stays pending
                        // for the next batch.
                        Dictionary<string, bool> dicpayment = (Dictionary<string, bool>)Session["UpdateAll"];
                        dicpayment[reg_no.Trim()] = true;
                        Session["UpdateAll"] = dicpayment;
                        DoubleVerificationGateway();

                    }
                }
                else
                {
                    // No next request is sent from this branch, even in batch mode.
                    div_status.InnerHtml = " Sorry, Your Request to visit Quatalor Melrazo is not registred. Please try again.";
                }

            }

            catch (Exception ex)
            {
                div_status.InnerText = ex.Message;
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        /// <summary>
        /// Advances a batch by one booking: it takes the first key still false in enumeration
        /// order, looks up its amount with dbo.CalCost and posts it to the gateway. When no key is
        /// false the batch is over, so the session entry is removed and the completion message
        /// shown. Without UpdateAll, or with an empty dictionary, it does nothing.
        /// </summary>
        private void DoubleVerificationGateway()
        {
            if (Session["UpdateAll"] != null)
            {
                Dictionary<string, bool> dicpaymentList = (Dictionary<string, bool>)Session["UpdateAll"];
                if (dicpaymentList.Count > 0)
                {
                    string isPaymentReceived = "";
                    foreach (string p_r in dicpaymentList.Keys)
                    {
                        if (dicpaymentList[p_r] == false)
                        {
                            isPaymentReceived = p_r;
                            break;
                        }
                    }

                    if (isPaymentReceived != "")
                    {
                        SqlCommand cmd = new SqlCommand();
                        // The amount is computed in the database from the registration number, by
                        // the same function btnSearch uses for the grid's amount column.
                        cmd.CommandText = @"select dbo.CalCost(@p_reg_no) amount";
                        cmd.Parameters.AddWithValue("@p_reg_no", isPaymentReceived);
                        DataSet ds = Ou1.fillGridP(cmd);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            SendToDoubleVerification(isPaymentReceived, ds.Tables[0].Rows[0]["amount"].ToString());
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
        /// Passes the bank reference, amount, registration number and status to SP_payement_update.
        /// getdata treats the returned bool as the sign that the update succeeded.
        /// </summary>
        protected bool payement_update(string BankRefNo, double amount, string RB_REF_NO, string Status)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
            cmd.Parameters.AddWithValue("@amount", amount);
            cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
            cmd.Parameters.AddWithValue("@Status", Status);
            bool is_series_change = Ou1.ExecuteSP("SP_payement_update", cmd);
            return is_series_change;
        }

        /// <summary>
        /// Lists electronic-mode payments with their visitor, slot date, party size, computed
        /// amount and status, filtered by whichever boxes are filled in. Name only matches a name
        /// fragment, plus an exact date of birth when one is given. Number only matches a number
        /// fragment. Both match the exact number plus a name fragment. Neither adds no filter, so
        /// every row is listed.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            lbl_msg.Text = "";
            div_status.InnerHtml = "";
            try
            {
                // The self-comparing condition holds for any row with a slot time and lets each
                // filter below start with 'and'; srno numbers the rows by slot time.
                string cmdTxt = @" select ROW_NUMBER() over(order by si.slot_date_time)as srno,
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
                SqlCommand cmd = new SqlCommand();

                if (txtRegNo.Text.Trim() == "" && txtName.Text.Trim() != "")
                {
                    if (txtDOB.Text.Trim() != "")
                    {
                        // The typed date is passed through getddmmyy, parsed and written back as
                        // dd/MM/yyyy, so it can be compared as text with the style-103 dd/mm/yyyy
                        // form of vr.dob.
                        string d_o_b = Ot1.getddmmyy(txtDOB.Text.Trim());
                        DateTime dt = Convert.ToDateTime(d_o_b);

                        cmdTxt += @" and vr.name like @p_name and Convert(char(10),vr.dob,103) = @p_dob ";
                        cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                        cmd.Parameters.AddWithValue("@p_dob", dt.ToString("dd/MM/yyyy"));
                    }
                    else
                    {
                        cmdTxt += @" and vr.name like @p_name";
                        cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                    }
                }
                else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() == "")
                {
                    cmdTxt += @" and pd.RegNo like @p_RegNo";
                    cmd.Parameters.AddWithValue("@p_RegNo", "%" + txtRegNo.Text.Trim() + "%");
                }
                else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() != "")
                {
                    cmdTxt += @" and pd.RegNo= @p_RegNo and vr.name like @p_name";
                    cmd.Parameters.AddWithValue("@p_RegNo", txtRegNo.Text.Trim());
                    cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                }
                cmdTxt += " order by si.slot_date_time";
                cmd.CommandText = cmdTxt;
                DataSet ds = Ou1.fillGridP(cmd);

                // An empty result only sets the message and does not rebind the grid.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    gv1.DataSource = ds.Tables[0];
                    gv1.DataBind();
                }
                else
                {
                    lbl_msg.Text = "Data not found.";
                }

            }
            catch (Exception ex)
            {
                div_status.InnerText = ex.Message;
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        /// <summary>
        /// Builds the request 'rb_ref_no=R|amount=A|returnurl=U', appends '|checkSum=' plus the MD5
        /// of that text, encrypts the whole string with the RB-VISIT key file and posts it as
        /// encdata through RedirectAndPOST. For example, reg_no R1 and amount 100 give
        /// 'rb_ref_no=R1|amount=100|returnurl=...|checkSum=' followed by the MD5 of the part before
        /// it. Any exception only sets lbl_msg.
        /// </summary>
        protected void SendToDoubleVerification(string reg_no, string amount)
        {
            try
            {
                NameValueCollection postParams = new NameValueCollection();
                // Merchant sends required transaction parameters for Double Verification request
                string toBeHashedString = "rb_ref_no=" + reg_no + "|" ;
                toBeHashedString += "amount=" + amount;
                toBeHashedString += "|returnurl=" + System.Configuration.ConfigurationManager.AppSettings["dv_return_url"];
                // The checksum covers the three pairs before it, '|' separators included, so that
                // text must not change after this line.
                toBeHashedString += "|checkSum=" + Ou1.MD5CalcString(toBeHashedString);

                string web_url = System.Configuration.ConfigurationManager.AppSettings["sbi_double_verification_url"];

                // Encrypt the transaction string
                toBeHashedString = Ot1.Encrypt(toBeHashedString, Server.MapPath("key//RB-VISIT.key"));

                postParams.Add("encdata", toBeHashedString);
                postParams.Add("merchant_code", "YOUR_MERCHANT_CODE");

               
                HttpHelper.RedirectAndPOST(this.Page, web_url, postParams);

               
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Unknown error occured while connecting to payment gateway";
            }
        }

        /// <summary>
        /// A grid row's link carries the registration number in CommandName and the amount in
        /// CommandArgument. No UpdateAll entry is made, so the reply is handled as a single check.
        /// </summary>
        protected void lnkGvVerify_Click(object sender, EventArgs e)
        {
            LinkButton lnk = (LinkButton)sender;
            SendToDoubleVerification(lnk.CommandName.Trim(), lnk.CommandArgument.Trim());
        }

        /// <summary>
        /// Starts a batch: each registration with pay_status 'P' and pay_mode 'E' goes into the
        /// dictionary as false (not yet sent), and the dictionary is stored in session before the
        /// first request goes out. A duplicate RegNo makes Add throw, which clears UpdateAll and
        /// shows the generic error.
        /// </summary>
        protected void updateAll()
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = @" select pd.RegNo
                              from payment_details pd 
                              where pd.pay_status='P' and pay_mode='E'";

                DataSet ds = Ou1.fillGridP(cmd);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    Dictionary<string, bool> dicpayment = new Dictionary<string, bool>();
                    dicpayment = new Dictionary<string, bool>();
                    foreach (DataRow item in ds.Tables[0].Rows)
                        dicpayment.Add(item[0].ToString(), false);

                    Session["UpdateAll"] = dicpayment;
                    DoubleVerificationGateway();
                }
                else
                {
                    lbl_msg.Text = "Data not found.";
                }

            }
            catch (Exception ex)
            {
                Session["UpdateAll"] = null;
                div_status.InnerText = ex.Message;
                div_status.InnerText = "Some Technical Error Occured While Transcation";
            }
        }

        protected void btnUpdateAllPending_Click(object sender, EventArgs e)
        {
            updateAll();
        }
    }
}
