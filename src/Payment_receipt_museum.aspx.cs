/*
 * Shows a museum booking's registration number, visitor name, party size and cost for the
 * registration held in Session["sn_reg_no"], and records payments against it. On the first
 * request, Page_Load checks sign-in and that session value, then bind_data fills the labels.
 * Client script calls the static payment method with a terminal response string and a payment
 * mode. That method refuses registrations with no pending ('P') row, turns the response into an
 * action code, and runs proc_offline_payment_museum with an amount recomputed on the server.
 * btn_pay_Click runs the same procedure as mode "M" and status "S", and on success opens the
 * receipt page in a popup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Services;
using code_src;
using System.Threading;

using Microsoft.Security.Application;

namespace visitor_emanegment
{
    public partial class Payment_receipt_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Shared by bind_data and btn_pay_Click for reads and procedure calls. The static payment
        /// method cannot reach page fields, so it creates its own utility and tools instances.
        /// </summary>
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding happens only on the first request; postbacks keep the label text from view
            // state.
            if (!IsPostBack)
            {
                if (Request.IsAuthenticated)
                {
                    if (Session["sn_reg_no"] == null)
                    {
                        // Redirect with false does not end the response, so bind_data still runs.
                        // With a null session value its Session["sn_reg_no"].ToString() throws,
                        // and the catch there sets lbl_msg.
                        Response.Redirect("RB-Error.aspx",false);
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
        /// A static WebMethod on a page can be called from client script as a page method. It
        /// reports every outcome as one of a few fixed strings, which the caller tells apart by
        /// text.
        /// </summary>
        [WebMethod]
        public static string payment(string responseCode, string regnumber, string Totalpayment, string ph_PaymentMode)
        {
            try
            {
                // Only signed-in staff of the counter page that opens this one (offline_payment_museum)
                // record a payment; a visitor's citizen ticket has none of these roles.
                if (!new utility().allow_roles(new string[] { "admin", "user", "deo" }, System.Web.Security.Roles.GetRolesForUser()))
                {
                    return "Error Occured while payment";
                }
                utility U1 = new utility();

                // Counts the registration's payment rows that are still pending ('P').
                SqlCommand cmd = new SqlCommand("select count(*)cnt from payment_details_museum where regno=@regno and pay_status='P'");
                cmd.Parameters.AddWithValue("@regno", regnumber);
                SqlDataReader dr = U1.GetReaderP(cmd);
                // count(*) returns one row even when nothing matches, so Read succeeds and the
                // default of 1 is normally replaced.
                Int32 count = 1;
                if (dr.Read())
                {
                    count = (Int32)dr["cnt"];
                }
                U1.CloseCon();
                // Zero pending rows covers both an already paid registration and one with no
                // payment row at all; both get the same reply.
                if (count == 0)
                {
                    return "Payment already received";
                }

                // confirm_by goes to the procedure as @payment_action: "00" accepts and "XX"
                // rejects. For example, "RC=00&RRN=77&IN=00001500" gives "00", "RC=05&RRN=77"
                // gives "XX", and "RC=00&RRN=77&IN=00000000" gives "XX".
                string confirm_by = string.Empty;
                ///VALIDATE THE RESPONSE STRING
                if (responseCode.Contains("RC=00") && responseCode.Contains("RRN"))
                {
                    //Validate the amount is zero
                    if (responseCode.Contains("IN=00000000"))
                    {
                        confirm_by = "XX";
                    }
                    else
                    {
                        confirm_by = "00";
                    }
                }
                else
                {
                    confirm_by = "XX";
                }
                //1 is Cash and 2 is Demand Draft
                if (ph_PaymentMode == "1")
                {
                    ph_PaymentMode = "C";
                }
                else if (ph_PaymentMode == "2")
                {
                    // A demand draft is accepted whatever the response string holds. Modes other
                    // than "1" and "2" are passed through unchanged.
                    confirm_by = "00";
                    ph_PaymentMode = "H";
                }

                SqlCommand cmd1 = new SqlCommand();
                cmd1.CommandText = "proc_offline_payment_museum";
                cmd1.Parameters.AddWithValue("@responseCode", responseCode);
                cmd1.Parameters.AddWithValue("@payment_action", confirm_by);
                cmd1.Parameters.AddWithValue("@visit_type", 2);
                cmd1.Parameters.AddWithValue("@p_RegNo", regnumber);
                // The amount comes from cal_cost_museum for the registration rather than from any
                // client-side figure.
                cmd1.Parameters.AddWithValue("@p_amount_received", new tools().cal_cost_museum(regnumber));
                cmd1.Parameters.AddWithValue("@p_pay_mode", ph_PaymentMode);
                Boolean res = U1.ExecuteSP("proc_offline_payment_museum", cmd1);
                if (res)
                {
                    // The procedure has already run at this point, so a rejected cash response is
                    // still written. Only mode "C" with "XX" reports an invalid transaction; a
                    // rejected response with another mode returns "Payment Success."
                    if (confirm_by == "XX" && ph_PaymentMode == "C")
                    {
                        return "Invalid Transaction please try again";
                    }
                    else
                    {
                        return "Payment Success.";
                    }
                }
                else
                {
                    return "Error Occured while payment"; ;
                }
            }
            catch (Exception e)
            {
               // Any exception, including a failed database call, gives the same reply as a failed
               // procedure.
               return "Error Occured while payment";
            }
        }

        /// <summary>
        /// Joins the museum payment and visitor request rows for the session's registration and
        /// fills the labels from the first row. The cost label is set after the read, so it is
        /// filled even when no row matches.
        /// </summary>
        public void bind_data()
        {
            try
            {
                String qry = " select name,adult,children from payment_details_museum join visitor_request_museum ";
                qry += "on regno=registration_no where regno = @regno";
                SqlCommand cmd = new SqlCommand(qry);
                cmd.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());
                SqlDataReader dr = Ou1.GetReaderP(cmd);

                if (dr.Read())
                {
                    lbl_regno.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Session["sn_reg_no"].ToString().Trim());
                    lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["name"].ToString());
                    lbl_person.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["name"].ToString());
                    // Direct casts require non-null int columns; a DBNull throws and lands in the
                    // catch below.
                    Int32 adl = (Int32)dr["adult"];
                    Int32 chd = (Int32)dr["children"];
                    String adult=string.Empty;
                    String children = string.Empty;
                    // Example: adl=2 and chd=1 give "2Adults 1child". adl=1 and chd=0 leave
                    // children empty, giving "1Adult " with a trailing space.
                    if (adl > 1)
                    {
                        adult = adl.ToString() + "Adults";
                    }
                    else
                    {
                        adult = adl.ToString() + "Adult";
                    }
                    if (chd > 1)
                    {
                        children = chd.ToString() + "children";
                    }
                    else if (chd == 1)
                    {
                        children = chd.ToString() + "child";
                    }
                    // This replaces the name written into lbl_person above, so the label ends up
                    // showing only the counts.
                    lbl_person.Text = adult + " " + children;
                    
                    lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["name"].ToString());
                }
                Ou1.CloseCon();
                lbl_cost.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim()).ToString());

            }
            catch (Exception )
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }

        protected void btn_cancel_Click(object sender, EventArgs e)
        {
        }

        protected void btn_pay_Click(object sender, EventArgs e)
        {
            // Pauses the request thread for half a second before recording the payment.
            Thread.Sleep(500);
            lbl_msg.Text = "";
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "proc_offline_payment_museum";
                cmd.Parameters.AddWithValue("@p_RegNo", Session["sn_reg_no"].ToString().Trim());
                cmd.Parameters.AddWithValue("@p_amount_received", Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim()));
                cmd.Parameters.AddWithValue("@p_pay_mode", "M");
                cmd.Parameters.AddWithValue("@p_pay_status", "S");
                // The date is formatted with the server's current culture.
                cmd.Parameters.AddWithValue("@p_pay_date", DateTime.Now.ToShortDateString());
                
                Boolean res = Ou1.ExecuteSP("proc_offline_payment_museum", cmd);
                if (res)
                {
                    // The receipt window opens only after the procedure reports success, through a
                    // startup script in the response.
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "OfflineReceipt", "window.open('offline_payment_receipt_museum.aspx','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50');", true);
                }
                else
                {
                    lbl_msg.Text = "Error Occured while payment";
                }
            }
            catch (Exception)
            {
                lbl_msg.Text = "Error Occured while payment";
            }
        }
    }
}
