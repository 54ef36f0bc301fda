/*
 * Handles the return post from the payment gateway. The encdata form field is decrypted with
 * AES128Bit and split on '|' into eight fields, and the status text is reduced to S, F or P.
 * Registration numbers 17 characters long go to the garden tables when they contain GRD and to the
 * museum tables otherwise; all other numbers go to the general tables, and payement_update picks
 * its stored procedure by the same rule. A success records the payment, looks up the visitor's
 * mobile number and sends an SMS. A failure or pending result is recorded only when no pay_mode
 * 'M' row exists. The message shown is also kept in session GPay_Result for epayment_confirm_page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using com.toml.dp.util;

namespace visitor_emanegment
{
    public class lansaviagepay : System.Web.UI.Page
    {
        /// <summary>
        /// Receives the exception text when payement_update fails.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_msg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_status;
        /// <summary>
        /// Made visible only after a successful payment has been recorded, and hidden on failure.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl spn_note;

        #region Declarations
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        #endregion
       
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The gateway's form post carries no view state of this page, so IsPostBack is
                // false and getdata runs for it.
                getdata();
            }
        }

        private void getdata()
        {
            // Stays empty until a message is built; the catch block uses this to tell whether a
            // message already exists.
            string result = string.Empty;
            try
            {
                string encrypted_data = HttpContext.Current.Request.Form["encdata"];
                string Key = "YOUR_EPAYMENT_AES_KEY";
                int KeySize = 128;

                // Field order is registration number, bank reference, status, amount, currency,
                // payment mode, other details and bank remark. Fewer than eight fields makes an
                // index below throw, and because result is still empty the catch shows Invalid
                // Transaction.
                string[] paySuccessDetail = AES128Bit.Decrypt(encrypted_data, Key, KeySize).Split('|');

                string RB_Reg_no = paySuccessDetail[0];
                string _BankRefNo = paySuccessDetail[1];
                string _Status = paySuccessDetail[2];
                string _Amount = paySuccessDetail[3];
                string _Currency = paySuccessDetail[4];
                string _PaymentMode = paySuccessDetail[5];
                string _Other_Details = paySuccessDetail[6];
                string bank_remark = paySuccessDetail[7];

                // Only the exact trimmed texts FAIL and SUCCESS map to F and S. Any other text,
                // including a lower-case form, becomes P and takes the failure path below.
                if (_Status.Trim() == "FAIL")
                {
                    _Status = "F";
                }
                else if (_Status.Trim() == "SUCCESS")
                {
                    _Status = "S";
                }
                else
                {
                    _Status = "P";
                }

                if (_Status == "S")
                {
                    bool res_payment = payement_update(RB_Reg_no, _BankRefNo, _Status, Convert.ToDouble(_Amount), _Currency, _PaymentMode, _Other_Details, bank_remark);
                    
                    // Here result becomes non-empty, so this message is stored in the session
                    // below, and the catch keeps it too.
                    if (res_payment == false)
                    {
                        result = "Payment received but some error occurred while updating data";
                        div_status.InnerHtml = result;
                    }
                    else
                    {
                        // For example, a 17-character number containing GRD uses the garden
                        // tables, a 17-character number without GRD uses the museum tables, and a
                        // number of any other length uses the general visitor_request table.
                        if (RB_Reg_no.Length == 17)
                        {
                            if (RB_Reg_no.Contains("GRD"))
                            {
                                result = " Your Booking is Registered Successfully!!! ";
                                // The number is HTML-encoded because result is written with
                                // InnerHtml; the SMS text below uses the raw number.
                                result = result + " <br/> Your Request to visit Quatalor Melrazo Garden is Registered with Registration No:- " + HttpUtility.HtmlEncode(RB_Reg_no);

                                SqlCommand cmdsel = new SqlCommand();
                                // Reversing, taking 10 characters and reversing back keeps the
                                // last 10 characters of mob_no. A value shorter than 10, or null,
                                // gives '0'. For example, a 12-character value keeps its last 10
                                // characters, while a 9-character value gives '0'.
                                cmdsel.CommandText = "select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                                                                "	then reverse(substring(REVERSE(mob_no),1,10)) " +
                                                                "	    else '0' end 'mobile'" +
                                                                    "from visitor_request_garden " +
                                                                    "where registration_no=@reg_no";

                                cmdsel.Parameters.AddWithValue("@reg_no", RB_Reg_no);
                                DataSet ds2 = Ou1.fillGridP(cmdsel);
                                // "0" is also the value when no request row matches, so no SMS is
                                // sent in that case.
                                string sms_mob = "0";

                                if (ds2.Tables[0].Rows.Count > 0)
                                {
                                    sms_mob = ds2.Tables[0].Rows[0][0].ToString().Trim();
                                }

                                if (sms_mob != "0")
                                {
                                    Ot1.sendsms(sms_mob, "Your Request to visit Quatalor Melrazo Garden is Registered with Registration No:" + RB_Reg_no);
                                }
                            }
                            else
                            {
                                result = " Your Booking is Registered Successfully!!! ";
                                result = result + " <br/> Your Request to visit Quatalor Melrazo Museum is Registered with Registration No:- " + HttpUtility.HtmlEncode(RB_Reg_no);

                                SqlCommand cmdsel = new SqlCommand();
                                cmdsel.CommandText = "select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                                                                "	then reverse(substring(REVERSE(mob_no),1,10)) " +
                                                                "	    else '0' end 'mobile'" +
                                                                    "from visitor_request_museum " +
                                                                    "where registration_no=@reg_no";

                                cmdsel.Parameters.AddWithValue("@reg_no", RB_Reg_no);
                                DataSet ds2 = Ou1.fillGridP(cmdsel);
                                string sms_mob = "0";

                                if (ds2.Tables[0].Rows.Count > 0)
                                {
                                    sms_mob = ds2.Tables[0].Rows[0][0].ToString().Trim();
                                }

                                if (sms_mob != "0")
                                {
                                    Ot1.sendsms(sms_mob, "Your Request to visit Quatalor Melrazo Museum is Registered with Registration No:" + RB_Reg_no);
                                }
                            }
                        }
                        else
                        {
                            result = " Your Booking is Registered Successfully!!! ";
                            result = result + " <br/> Your Request to visit Quatalor Melrazo is Registered with Registration No:- " + HttpUtility.HtmlEncode(RB_Reg_no);

                            SqlCommand cmdsel = new SqlCommand();
                            cmdsel.CommandText = "select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                                                            "	then reverse(substring(REVERSE(mob_no),1,10)) " +
                                                            "	    else '0' end 'mobile'" +
                                                                "from visitor_request " +
                                                                "where registration_no=@reg_no";

                            cmdsel.Parameters.AddWithValue("@reg_no", RB_Reg_no);
                            DataSet ds2 = Ou1.fillGridP(cmdsel);
                            string sms_mob = "0";

                            if (ds2.Tables[0].Rows.Count > 0)
                            {
                                sms_mob = ds2.Tables[0].Rows[0][0].ToString().Trim();
                            }

                            if (sms_mob != "0")
                            {
                                Ot1.sendsms(sms_mob, "Your Request to visit Quatalor Melrazo is Registered with Registration No:" + RB_Reg_no);
                            }
                        }

                        // The status text is rendered as HTML only after the payment update has
                        // reported success.
                        div_status.InnerHtml = result;
                        spn_note.Visible = true;
                    }
                }
                else
                {
                    // Reached for F and P. The number is routed by the same length and GRD rule to
                    // pick the payment table to check.
                    if (RB_Reg_no.Length == 17)
                    {
                        if (RB_Reg_no.Contains("GRD"))
                        {
                            //ensure entry in payment info 
                            SqlCommand cmdsel = new SqlCommand();
                            // Looks only for an existing row with pay_mode 'M' for this number. If
                            // none is found, the F or P result is written through payement_update,
                            // and its return value is not checked.
                            cmdsel.CommandText = "select 1 from payment_details_garden " +
                                                     "where pay_mode='M' and RegNo = @p_RegNo";
                            cmdsel.Parameters.AddWithValue("@p_RegNo", RB_Reg_no);
                            DataSet ds = Ou1.fillGridP(cmdsel);
                            if (ds.Tables[0].Rows.Count <= 0)
                            {
                                payement_update(RB_Reg_no, _BankRefNo, _Status, Convert.ToDouble(_Amount), _Currency, _PaymentMode, _Other_Details, bank_remark);
                            }

                            result = " Sorry, due to transaction cancellation/failure your Request to visit Quatalor Melrazo Garden is not registred. Please try again. ";

                            div_status.InnerHtml = result;
                            spn_note.Visible = false;
                        }
                        else
                        {
                            //ensure entry in payment info 
                            SqlCommand cmdsel = new SqlCommand();
                            cmdsel.CommandText = "select 1 from payment_details_museum " +
                                                     "where pay_mode='M' and RegNo = @p_RegNo";
                            cmdsel.Parameters.AddWithValue("@p_RegNo", RB_Reg_no);
                            DataSet ds = Ou1.fillGridP(cmdsel);
                            if (ds.Tables[0].Rows.Count <= 0)
                            {
                                payement_update(RB_Reg_no, _BankRefNo, _Status, Convert.ToDouble(_Amount), _Currency, _PaymentMode, _Other_Details, bank_remark);
                            }

                            result = " Sorry, due to transaction cancellation/failure your Request to visit Quatalor Melrazo Museum is not registred. Please try again. ";

                            div_status.InnerHtml = result;
                            spn_note.Visible = false;
                        }
                    }
                    else
                    {
                        //ensure entry in payment info 
                        SqlCommand cmdsel = new SqlCommand();
                        cmdsel.CommandText = "select 1 from payment_details " +
                                                 "where pay_mode='M' and RegNo = @p_RegNo";
                        cmdsel.Parameters.AddWithValue("@p_RegNo", RB_Reg_no);
                        DataSet ds = Ou1.fillGridP(cmdsel);
                        if (ds.Tables[0].Rows.Count <= 0)
                        {
                            payement_update(RB_Reg_no, _BankRefNo, _Status, Convert.ToDouble(_Amount), _Currency, _PaymentMode, _Other_Details, bank_remark);
                        }

                        result = " Sorry, due to transaction cancellation/failure your Request to visit Quatalor Melrazo is not registred. Please try again. ";

                        div_status.InnerHtml = result;
                        spn_note.Visible = false;
                    }
                }
                // Reached only when no exception occurred above. epayment_confirm_page reads this
                // key to show the outcome again.
                Session["GPay_Result"] = result;
            }
            catch (Exception ex)
            {
                // Once the payment is recorded, result holds its message; a failure after it (the
                // SMS lookup or sending) leaves that message shown and kept.
                if (result != string.Empty)
                {
                    div_status.InnerHtml = result;
                    Session["GPay_Result"] = result;
                    return;
                }
                // With no message built yet, the failure is shown as plain text, and the session
                // value is left unchanged.
                result = "Invalid Transaction";
                div_status.InnerText = result;
            }
        }

        /// <summary>
        /// Sends all eight fields as parameters to one of three stored procedures, chosen by the
        /// same 17-character and GRD rule, and returns the result of Ou1.ExecuteSP. Any exception
        /// puts its message in div_msg and makes the method return false.
        /// </summary>
        private bool payement_update(string RB_REF_NO, string BankRefNo, string Status, double Amount, string Currency, string Paymode, string Other_Details, string bank_remark)
        {
            try
            {
                SqlCommand sqlc = new SqlCommand();
                sqlc.CommandType = CommandType.StoredProcedure;

                sqlc.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
                sqlc.Parameters.AddWithValue("@BankRefNo", BankRefNo);
                sqlc.Parameters.AddWithValue("@Status", Status);
                // The amount goes to the procedure as a double rather than as the gateway's text.
                sqlc.Parameters.AddWithValue("@amount", Amount);
                sqlc.Parameters.AddWithValue("@Currency", Currency);
                sqlc.Parameters.AddWithValue("@Paymode", Paymode);
                sqlc.Parameters.AddWithValue("@Other_Details", Other_Details);
                sqlc.Parameters.AddWithValue("@bank_remark", bank_remark);

                bool x = false;
                if (RB_REF_NO.Length == 17)
                {
                    if (RB_REF_NO.Contains("GRD"))
                    {
                        x = Ou1.ExecuteSP("SP_payement_update_garden", sqlc);
                    }
                    else
                    {
                        x = Ou1.ExecuteSP("SP_payement_update_museum", sqlc);
                    }
                }
                else
                {
                    x = Ou1.ExecuteSP("SP_payement_update", sqlc);
                }

                return x;
            }
            catch (Exception ex)
            {
                div_msg.InnerText = ex.Message;
                return false;
            }
        }

    }
}
