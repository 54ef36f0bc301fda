/*
 * Handles the payment post-back: decrypts encdata, parses the '|'-separated name=value pairs, and
 * picks a result from Status and the registration number's length. Seventeen-character numbers use
 * the museum tables and procedures; the waiting path needs exactly 10 characters, and other paths
 * use the plain tables for any other length. Status 'W' reads the waiting number and mobile, sends
 * an SMS and shows the waiting message. 'S' records the payment through payement_update, then
 * confirms. Any other status records the failure unless a pay_mode 'M' payment exists, then shows
 * a failure message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Data.SqlClient;
namespace visitor_emanegment
{
    public partial class lansaviagpay : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        /// <summary>
        /// Only the first request is processed; post-backs do nothing.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                getdata();
            }
        }
        private void getdata()
        {
            // Declared outside the try so the catch can tell whether a result message was already
            // built.
            string Msg_result = string.Empty;
            try
            {
                var data = Request.Form["encdata"];
                string resbank = data.ToString();

                string merchant_data = Ot1.Decrypt(resbank, Server.MapPath("key//RB-VISIT.key"));
                 
                string[] val = merchant_data.Split('|');
                string BankRefNo = string.Empty, RB_REF_NO = string.Empty, Amount = string.Empty, Status = string.Empty;
                // Substring matching: 'Status_desc' pairs are kept out of Status, and a later
                // matching pair overwrites an earlier one.
                for (int a = 0; a < val.Length; a++)
                {
                    if (val[a].Contains(@"BankRefNo"))
                    {
                        BankRefNo = val[a].Split('=')[1];
                    }
                    if (val[a].Contains(@"RB_REF_NO"))
                    {
                        RB_REF_NO = val[a].Split('=')[1];
                    }
                    if (val[a].Contains(@"Amount"))
                    {
                        Amount = val[a].Split('=')[1];
                    }
                    if (!val[a].Contains(@"Status_desc"))
                    {
                        if (val[a].Contains(@"Status"))
                        {
                            Status = val[a].Split('=')[1];
                        }
                    }
                }

                if (BankRefNo.Trim() == "null")
                {
                    Amount = "0";
                    BankRefNo = "N.A";
                }

                // Waiting status with a 10-character number records no payment; it reads the
                // waiting number and mobile from visitor_request.
                if (Status == "W" && RB_REF_NO.Length == 10)
                {
                    // Keeps the last 10 characters of mob_no when at least 10 exist, otherwise
                    // '0'. For example, 12 digits with a two-digit prefix give the last 10 digits,
                    // and 9 digits give '0'.
                    SqlCommand cmdR = new SqlCommand("select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                       @"then reverse(substring(REVERSE(mob_no),1,10)) 
	                                    else '0' end 'mobile',waiting_no
                                        from visitor_request 
                                        where registration_no=@reg_no");
                    cmdR.Parameters.AddWithValue("@reg_no", RB_REF_NO);
                    DataSet dsR = Ou1.fillGridP(cmdR);
                    string mob_no= "0";
                    string wait_no = string.Empty;
                    if (dsR.Tables[0].Rows.Count > 0)
                    {
                        wait_no = dsR.Tables[0].Rows[0][1].ToString().Trim();
                        mob_no = dsR.Tables[0].Rows[0][0].ToString().Trim(); 
                    } 
                    // '0' stands for no row or too short a number, so no SMS is sent.
                    if (mob_no != "0")
                    {
                        Ot1.sendsms(mob_no, "Your Request to visit Crestmoor Palace is Registered with waiting no:" + wait_no+ " Your Registration No is:- " + RB_REF_NO);
                    }
                    Msg_result = " Your Booking is Registered Successfully!!! ";
                    Msg_result += " <br/> Your Request to visit Crestmoor Palace is Registered with Waiting No:" + wait_no + "<br/>Your Registration No is:- " + RB_REF_NO;
                    div_status.InnerHtml = Msg_result;
                    // spn_note is shown for registered results and hidden on the failure paths.
                    spn_note.Visible = true;
                    return;
                }
                // Same waiting path for 17-character numbers, reading visitor_request_museum.
                if (Status == "W" && RB_REF_NO.Length == 17)
                {
                    SqlCommand cmdR = new SqlCommand("select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                       @"then reverse(substring(REVERSE(mob_no),1,10)) 
	                                    else '0' end 'mobile',waiting_no
                                        from visitor_request_museum 
                                        where registration_no=@reg_no");
                    cmdR.Parameters.AddWithValue("@reg_no", RB_REF_NO);
                    DataSet dsR = Ou1.fillGridP(cmdR);
                    string mob_no= "0";
                    string wait_no = string.Empty;
                    if (dsR.Tables[0].Rows.Count > 0)
                    {
                        wait_no = dsR.Tables[0].Rows[0][1].ToString().Trim();
                        mob_no = dsR.Tables[0].Rows[0][0].ToString().Trim(); 
                    }
                    if (mob_no != "0")
                    {
                        Ot1.sendsms(mob_no, "Your Request to visit Crestmoor Palace Museum is Registered with waiting no:" + wait_no + " Your Registration No is:- " + RB_REF_NO);
                    }
                    Msg_result = " Your Booking is Registered Successfully!!! ";
                    Msg_result += " <br/> Your Request to visit Crestmoor Palace Museum is Registered with Waiting No:" + wait_no + "<br/>Your Registration No is:- " + RB_REF_NO;
                    div_status.InnerHtml = Msg_result;
                    spn_note.Visible = true;
                    return;
                }
                // Status 'S' records the payment first; an SMS is only attempted after the update
                // reports success.
                if (Status == "S")
                {
                    bool Val_store = payement_update(BankRefNo, Convert.ToDouble(Amount), RB_REF_NO, Status);
                    if (Val_store == false)
                    {
                        // When the update fails, the message is set but no lookup or SMS follows.
                        Msg_result = "Payment received but some error occurred while updating data";
                    }
                    else if (RB_REF_NO.Length == 17)
                    {
                        Msg_result = " Your Booking is Registered Successfully!!! ";
                        Msg_result += " <br/> Your Request to visit Crestmoor Palace Museum is Registered with Registration No:- " + RB_REF_NO;
                        SqlCommand cmdR = new SqlCommand("select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                       @"then reverse(substring(REVERSE(mob_no),1,10)) 
	                                    else '0' end 'mobile'
                                        from visitor_request_museum 
                                        where registration_no=@reg_no");
                        cmdR.Parameters.AddWithValue("@reg_no", RB_REF_NO);
                        DataSet dsR = Ou1.fillGridP(cmdR);
                        string mob_no = "0";
                        if (dsR.Tables[0].Rows.Count > 0)
                        {
                            mob_no = dsR.Tables[0].Rows[0][0].ToString().Trim();
                        }
                        if (mob_no != "0")
                        {
                            Ot1.sendsms(mob_no, "Your Request to visit Crestmoor Palace Museum is Registered with Registration No:" + RB_REF_NO);
                        }
                    }
                    else
                    {
                        Msg_result = " Your Booking is Registered Successfully!!! ";
                        Msg_result += " <br/> Your Request to visit Crestmoor Palace is Registered with Registration No:- " + RB_REF_NO;
                        SqlCommand cmdR = new SqlCommand("select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 " +
                       @"then reverse(substring(REVERSE(mob_no),1,10)) 
	                                    else '0' end 'mobile'
                                        from visitor_request 
                                        where registration_no=@reg_no");
                        cmdR.Parameters.AddWithValue("@reg_no", RB_REF_NO);
                        DataSet dsR = Ou1.fillGridP(cmdR);
                        string mob_no = "0";
                        if (dsR.Tables[0].Rows.Count > 0)
                        {
                            mob_no = dsR.Tables[0].Rows[0][0].ToString().Trim();
                        }
                        if (mob_no != "0")
                        {
                            Ot1.sendsms(mob_no, "Your Request to visit Crestmoor Palace is Registered with Registration No:" + RB_REF_NO);
                        }
                    }
                    div_status.InnerHtml = Msg_result;
                    spn_note.Visible = true;
                }
                else if (RB_REF_NO.Length == 17)
                {
                    // Any other status for a 17-character number goes through payement_update only
                    // when payment_details_museum has no pay_mode 'M' row for it.
                    SqlCommand cmdR = new SqlCommand(@"select 1 from payment_details_museum
                                         where pay_mode='M' and RegNo = @p_RegNo");
                    cmdR.Parameters.AddWithValue("@p_RegNo", RB_REF_NO);
                    DataSet dsR = Ou1.fillGridP(cmdR);
                    if (dsR.Tables[0].Rows.Count <= 0)
                    {
                        payement_update(BankRefNo, Convert.ToDouble(Amount), RB_REF_NO, Status);
                    }
                    Msg_result = " Sorry, due to transaction cancellation/failure your Request to visit Crestmoor Palace Museum is not registred. Please try again. ";
                    div_status.InnerHtml = Msg_result;
                    spn_note.Visible = false;
                }
                else
                {
                    // The same rule for other lengths, checked against payment_details.
                    SqlCommand cmdR = new SqlCommand(@"select 1 from payment_details
                                         where pay_mode='M' and RegNo = @p_RegNo");
                    cmdR.Parameters.AddWithValue("@p_RegNo", RB_REF_NO);
                    DataSet dsR = Ou1.fillGridP(cmdR);
                    if (dsR.Tables[0].Rows.Count <= 0)
                    {
                        payement_update(BankRefNo, Convert.ToDouble(Amount), RB_REF_NO, Status);
                    }
                    Msg_result = " Sorry, due to transaction cancellation/failure your Request to visit Crestmoor Palace is not registred. Please try again. ";
                    div_status.InnerHtml = Msg_result;
                    spn_note.Visible = false;
                }
            }
            catch (Exception)
            {
                // Once the payment is recorded, Msg_result holds its message; a failure after it (the
                // SMS lookup or sending) leaves that message shown.
                if (Msg_result != string.Empty)
                {
                    div_status.InnerHtml = Msg_result;
                    return;
                }
                // With no message built, a missing encdata, a malformed pair or a non-numeric
                // amount all end as "Invalid Transaction".
                Msg_result = "Invalid Transaction";

                // InnerText encodes the plain message, whereas built messages go through InnerHtml
                // for their <br/> tags.
                div_status.InnerText = Msg_result;
            }
        }

        /// <summary>
        /// Sends the four gateway values to SP_payement_update_museum when the reference has 17
        /// characters, otherwise to SP_payement_update, and returns ExecuteSP's result. On an
        /// exception it writes the message to div_msg and returns false.
        /// </summary>
        private bool payement_update(string BankRefNo, double amount, string RB_REF_NO, string Status)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
                cmd.Parameters.AddWithValue("@amount", amount);
                cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
                cmd.Parameters.AddWithValue("@Status", Status);
                bool val_store = false;

                if (RB_REF_NO.Length == 17)
                {
                    val_store = Ou1.ExecuteSP("SP_payement_update_museum", cmd);
                }
                else
                {
                    val_store = Ou1.ExecuteSP("SP_payement_update", cmd);
                }
                return val_store;
            }
            catch (Exception ex)
            {
                div_msg.InnerText = ex.Message;
                return false;
            }
        }
    }
}
