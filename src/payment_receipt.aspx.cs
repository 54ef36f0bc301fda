/*
 * Shows the payment details for the registration number in Session["sn_reg_no"] and records
 * offline payments. Page_Load binds the number, name, party text and cost on the first request.
 * The static web method payment is called from the browser with a response string. It checks the
 * caller's roles and the registration's paid count, works out an action code and a payment-mode
 * letter, and runs proc_offline_payment. btn_pay_Click runs the same procedure for the session's
 * number with mode "M", and on success opens offline_payment_receipt.aspx in a popup that reads
 * the same session value.
 */
using System;
using System.Web.Services;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace visitor_emanegment
{
    public partial class payment_receipt : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.IsAuthenticated)
                {
                    if (Session["sn_reg_no"] == null)
                    {
                        // Passing false does not end the response, so the return keeps bind_data
                        // from reading a null session value.
                        Response.Redirect("RB-Error.aspx", false);
                        return;
                    }
                    bind_data();
                    
                }
                else
                {
                    Response.Redirect("RB-Error.aspx", false);
                }
            }
        }
        /// <summary>
        /// Unlike the other pages, this one also shows the registration number, taken from the
        /// session and encoded. The cost label is set even when no row matched.
        /// </summary>
        public void bind_data()
        {
            try
            {
                string Query = " select name,adult,children from payment_details join visitor_request ";
                Query += "on regno=registration_no where regno = @regno";
                SqlCommand cmd_Query = new SqlCommand(Query);
                cmd_Query.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                SqlDataReader dr = Ou1.GetReaderP(cmd_Query);
                
                if (dr.Read())
                {
                    lbl_regno.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Session["sn_reg_no"].ToString().Trim());
                    lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["name"]);
                    lbl_person.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["name"]);

                    int adult = (int)dr["adult"];
                    int child = (int)dr["children"];
                    string adult_pesrons = string.Empty;
                    string child_persons=string.Empty;

                    // Uses the same wording as the other pages: 3 adults and no children give
                    // "3Adults " with an empty child part.
                    if (adult > 1)
                    {
                        adult_pesrons = adult.ToString() + "Adults";
                    }
                    else
                    {
                        adult_pesrons = adult.ToString() + "Adult";
                    }
                    if (child > 1)
                    {
                        child_persons = child.ToString() + "children";
                    }
                    else if (child == 1)
                    {
                        child_persons = child.ToString() + "child";
                    }
                    lbl_person.Text = adult_pesrons + " " + child_persons;
                    lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["name"]);
                   
                }
                Ou1.CloseCon();
                // The integer from cal_cost is encoded like the other labels before display.
                lbl_cost.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim()).ToString());
                
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }
        

        protected void btn_cancel_Click(object sender, EventArgs e)
        {           

        }
        /// <summary>
        /// As a static page method, it cannot use the page's Ou1 and Ot1 fields, so it creates its
        /// own utility and tools objects.
        /// </summary>
        [WebMethod]
        public static string payment(string responseCode, string regnumber, string Totalpayment, string ph_PaymentMode)
        {
            try
            {
                // Only signed-in staff of the counter page that opens this one (Off_payment) record
                // a payment; a visitor's citizen ticket has none of these roles.
                if (!new code_src.utility().allow_roles(new string[] { "admin", "user", "deo" }, System.Web.Security.Roles.GetRolesForUser()))
                {
                    return "Error Occured while payment";
                }
                //check regno is already paid
                code_src.utility Ou1 = new code_src.utility();
                // Counts this registration's rows that have pay_status 'P'. If no row is read, the
                // count keeps its default of 1.
                SqlCommand cmd_check = new SqlCommand("select count(*)cnt from payment_details where regno=@regno and pay_status='P'");
                cmd_check.Parameters.AddWithValue("@regno", regnumber);
                SqlDataReader dr_check = Ou1.GetReaderP(cmd_check);
                int already_paid = 1;
                if (dr_check.Read())
                {
                    already_paid = (int)dr_check["cnt"];
                }
                Ou1.CloseCon();
                // A count of zero ends the call with "Payment already received". Any other count
                // goes on to record the payment.
                if (already_paid == 0)
                {
                    return "Payment already received";
                }

                string payment_action = string.Empty;
                // The action is "00" only when the response contains both "RC=00" and "RRN" but
                // not "IN=00000000". For example, "RC=00|RRN=123" gives "00", the same text with
                // "IN=00000000" gives "XX", and a response without "RRN" gives "XX".
                if (responseCode.Contains("RC=00") && responseCode.Contains("RRN"))
                {
                    if (responseCode.Contains("IN=00000000"))
                    {
                        payment_action = "XX";
                    }
                    else
                        payment_action = "00";
                }
                else
                {
                    payment_action = "XX";
                }
                // Mode "1" becomes "C" and keeps the action from the response. Mode "2" becomes
                // "H" and forces "00" whatever the response said. Any other value is passed on
                // unchanged.
                if (ph_PaymentMode == "1")
                {
                    ph_PaymentMode = "C";
                }
                else if (ph_PaymentMode == "2")
                {
                    payment_action = "00";
                    ph_PaymentMode = "H";
                }


                SqlCommand cmd = new SqlCommand();

                cmd.CommandText = "proc_offline_payment";
                cmd.Parameters.AddWithValue("@responseCode", responseCode);
                cmd.Parameters.AddWithValue("@payment_action", payment_action);
                // visit_type is fixed at 1. The amount is computed here by cal_cost from the
                // registration number rather than taken from the caller.
                cmd.Parameters.AddWithValue("@visit_type",1);
                cmd.Parameters.AddWithValue("@p_RegNo", regnumber);
                cmd.Parameters.AddWithValue("@p_amount_received", new code_src.tools().cal_cost(regnumber));
                cmd.Parameters.AddWithValue("@p_pay_mode", ph_PaymentMode);
                bool rs = Ou1.ExecuteSP("proc_offline_payment", cmd);
                if (rs)
                {
                    // A recorded call can still report failure: action "XX" with mode "C" returns
                    // the retry message. Every other successful call returns "Payment Success.".
                    if (payment_action == "XX" && ph_PaymentMode == "C")
                    {
                        return "Invalid Transaction Please try again";
                    }
                    return "Payment Success.";
                }
                else
                    return "Error Occured while payment";
               
            }
            catch (Exception ex)
            {
                // Any exception, whether from the role lookup or the database, returns the same
                // text as a failed procedure call.
                return "Error Occured while payment";
            }

        }
        /// <summary>
        /// Records the session's registration with mode "M", status "S", the amount from cal_cost,
        /// and today's date as a short date string in the server's current culture.
        /// </summary>
        protected void btn_pay_Click(object sender, EventArgs e)
        {
            
            System.Threading.Thread.Sleep(500);
            lbl_msg.Text = "";
            try
            {
                
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "proc_offline_payment";
                
                cmd.Parameters.AddWithValue("@p_RegNo", Session["sn_reg_no"].ToString().Trim());
                cmd.Parameters.AddWithValue("@p_amount_received", Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim()));
                cmd.Parameters.AddWithValue("@p_pay_mode", "M");
                cmd.Parameters.AddWithValue("@p_pay_status", "S");
                cmd.Parameters.AddWithValue("@p_pay_date", DateTime.Now.ToShortDateString());
                bool rs = Ou1.ExecuteSP("proc_offline_payment", cmd);
                if (rs)
                {
                    // The popup loads offline_payment_receipt.aspx, which binds from the same
                    // Session["sn_reg_no"] and so shows this registration's receipt.
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "OfflineReceipt", "window.open('offline_payment_receipt.aspx','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50');", true);

                }
                else
                {
                    lbl_msg.Text = "Error Occured while payment";
                    
                }

            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Error Occured while payment";
            }

           

        }
       
        
        
    }
}
