/*
 * Shows a cash payment receipt for the registration number held in session under "sn_reg_no" and
 * lets staff send the payment details by e-mail or SMS. Page_Load requires an authenticated user
 * and that session value, and fills the labels only on the first request. Bind reads the visitor
 * and payment row, HTML-encodes the values it shows, and stores the e-mail address and mobile
 * number in the two link buttons' CommandName. Each link's click handler reads its address back,
 * queries the payment again and reports the send result in lblMsg.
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
using System.Security.Cryptography;


namespace visitor_emanegment
{
    public partial class offline_payment_receipt_museum : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        /// <summary>
        /// Ot1 supplies the amount calculation, the e-mail sender and the SMS sender used on this
        /// page.
        /// </summary>
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.IsAuthenticated)
            {

                // Without a registration number in session there is nothing to show, so the user
                // is sent to the error page.
                if (Session["sn_reg_no"] == null)
                {
                   Response.Redirect("RB-Error.aspx");
                }
                else if (!IsPostBack)
                {
                    // Labels and link CommandNames keep their values in view state, so link clicks
                    // post back without running Bind again.
                    Bind(Session["sn_reg_no"].ToString().Trim());
                   
                }

            }
            else
            {
                Response.Redirect("RB-Error.aspx");
            }
        }
        protected void Bind(string reg_no)
        {
            lblMsg.Text = "";

            // Any exception in this block is swallowed, so the page shows whatever labels were
            // filled before it occurred.
            try
            {
                // An empty registration number skips the query and leaves the labels blank.
                if (reg_no != "")
                {
                    string str;
                    str = " select name,adult,children, ";
                    str = str + " (select convert(varchar,slot_date_time,103) ";
                    str = str + "   from slot_info_museum ";
                    str = str + "   where slot_id = vr.slot_id)date_visit,";
                    // Same slot-time expression as the search pages: style 109 text ending in
                    // "10:30:00:000AM" becomes "10:30 AM".
                    str = str + "  (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))";
                    str = str + "   from slot_info_museum ";
                    str = str + "   where slot_id = vr.slot_id) visit_slot,";
                    // Style 103 renders dates as dd/mm/yyyy.
                    str = str + "   convert(varchar,pd.pay_date,103) as payment_date,";
                    str = str + "   vr.email,";
                    // Keeps the last ten characters of the mobile number after dropping trailing
                    // spaces. The value is reversed, left-trimmed, cut to ten characters and
                    // reversed back, so "+001234567890" becomes "1234567890".
                    str = str + "   reverse(SUBSTRING(ltrim(reverse(vr.mob_no)),1,10)) mobile";
                    str = str + "   from visitor_request_museum vr inner join payment_details_museum pd";
                    str = str + "	on vr.registration_no=pd.RegNo";
                    str = str + "   where pd.RegNo = @regno";
                
                    SqlCommand sq1 = new SqlCommand(str);
                    sq1.Parameters.AddWithValue("@regno", reg_no.Trim());
                    SqlDataReader dr = Ou1.GetReaderP(sq1);
                    // Only the first row returned is used.
                    if (dr.Read())
                    {
                        // Each displayed value is HTML-encoded before it is put into a label.
                        lbl_reg_no.Text =  Microsoft.Security.Application.Encoder.HtmlEncode(Session["sn_reg_no"].ToString().Trim());
                         lbl_visitor_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string) dr["name"]);
                        lblPaymentDateTime.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["payment_date"]);
                        // The payment mode is fixed to Cash.
                        lbl_pay_mode.Text = "Cash";
                        lblVisitDate.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["date_visit"]);
                        lblVisitSlot.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["visit_slot"]);

                        lblNoOfAdults.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["adult"].ToString());
                        lblNoOfChild.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["children"].ToString());

                        // adult and children are cast straight to int, so these columns must hold
                        // non-NULL ints. Their sum is the visitor total, for example 2 adults and
                        // 3 children give 5.
                        int noa = (int)dr["adult"];
                        int noc = (int)dr["children"];

                        lblTotalVisitors.Text = Microsoft.Security.Application.Encoder.HtmlEncode((noa + noc).ToString());

                        // The amount comes from cal_cost_museum for the registration number, and
                        // the total label repeats the same figure.
                        lblAmtForAdults.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim()).ToString());

                        lblTotalAmt.Text = Microsoft.Security.Application.Encoder.HtmlEncode(lblAmtForAdults.Text.Trim());

                        string email=dr["email"].ToString().Trim();
                        string mobile_no=dr["mobile"].ToString().Trim();

                        // A non-empty address enables the e-mail link in green and stores the
                        // address in its CommandName for lnkEmail_Click. Otherwise the link is
                        // disabled and shown in red.
                        if (email != string.Empty)
                        {
                            lnkEmail.Enabled=true;
                            lnkEmail.ForeColor = System.Drawing.Color.Green;
                            lnkEmail.CommandName =email;

                        }
                        else
                        {
                            lnkEmail.Enabled = false;
                            lnkEmail.ForeColor = System.Drawing.Color.Red;
                        }

                        // The SMS link follows the same rule with the trimmed mobile number, for
                        // lnkSms_Click.
                        if (mobile_no != string.Empty)
                        {
                            lnkSms.Enabled = true;
                            lnkSms.ForeColor = System.Drawing.Color.Green;
                            lnkSms.CommandName = mobile_no;

                        }
                        else
                        {
                            lnkSms.Enabled = false;
                            lnkSms.ForeColor = System.Drawing.Color.Red;
                        }
                    }
                    // The reader and the helper's connection are closed once the row has been
                    // read.
                    dr.Close();
                    Ou1.CloseCon();
                }
            }
            catch (Exception)
            {
            }
        }
        protected void lnkEmail_Click(object sender, EventArgs e)
        {
            string email_id;

            // The address comes from the CommandName set in Bind, not from a text box.
            email_id = lnkEmail.CommandName.ToString().Trim();
            if (email_id != string.Empty)
            {
                SqlCommand sqlcmd = new SqlCommand();
                // The amount, name, visit date and slot are fetched again for the message. adult
                // and children default to 0 when NULL.
                sqlcmd.CommandText = "select pd.amount_received,"
                                   + "       vr.name,isnull(pd.adult,0)adult,"
                                   + "       isnull(pd.children,0)children,"
                                   + "	(select convert(varchar,slot_date_time,103) "
                                   + "                          from slot_info_museum "
                                   + "                          where slot_id = vr.slot_id) as date_visit,"
                                   + "  (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))"
                                   + "  from slot_info_museum "
                                   + "  where slot_id = vr.slot_id) visit_slot"
                                   + " from visitor_request_museum vr inner join payment_details_museum pd"
                                   + " on vr.registration_no=pd.RegNo"
                                   + " where pd.RegNo = @regno";
                sqlcmd.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                DataSet ds;
                ds = Ou1.fillGridP(sqlcmd);

                // When the registration has no payment row, nothing is sent and lblMsg is not
                // changed.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    Boolean flag;
                    // The mailer gets the address, name, registration number, amount, visit date
                    // and slot from the first row, and returns whether sending succeeded.
                    flag = Ot1.send_mail_offline_payment_museum(email_id, ds.Tables[0].Rows[0]["name"].ToString(), Session["sn_reg_no"].ToString().Trim(), ds.Tables[0].Rows[0]["amount_received"].ToString(), ds.Tables[0].Rows[0]["date_visit"].ToString(), ds.Tables[0].Rows[0]["visit_slot"].ToString());
                    if (flag == true)
                    {
                        lblMsg.Text = "Email has been sent";
                    }
                    else
                    {
                        lblMsg.Text = "Email could not be sent";
                    }
                }

            }
        }
        protected void lnkSms_Click(object sender, EventArgs e)
        {
            string mobile_no;

            // This is the ten-character number stored by Bind.
            mobile_no = lnkSms.CommandName.ToString().Trim();
            if (mobile_no != string.Empty)
            {
                SqlCommand sqlcmd = new SqlCommand();
                // Same lookup as the e-mail handler, minus the slot time, which the SMS text does
                // not use.
                sqlcmd.CommandText = "select pd.amount_received,"
                                   + "       vr.name,isnull(pd.adult,0)adult,"
                                   + "       isnull(pd.children,0)children,"
                                   + "	(select convert(varchar,slot_date_time,103) "
                                   + "                          from slot_info_museum "
                                   + "                          where slot_id = vr.slot_id)date_visit"
                                   + " from visitor_request_museum vr inner join payment_details_museum pd"
                                   + " on vr.registration_no=pd.RegNo"
                                   + " where pd.RegNo = @regno";
                sqlcmd.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                DataSet ds;
                ds = Ou1.fillGridP(sqlcmd);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    string str;

                    // The message combines the amount, registration number, name, adult and child
                    // counts and visit date.
                    str = "Cash Amount of Rs. " + ds.Tables[0].Rows[0]["amount_received"].ToString().Trim() + "/- has been received for the";
                    str = str + " Reg. No. " + Session["sn_reg_no"].ToString().Trim() + ", " + ds.Tables[0].Rows[0]["name"].ToString().Trim() + " to Visit Zendara Melrazo";
                    str = str + " for " + ds.Tables[0].Rows[0]["adult"].ToString().Trim() + " Adult and " + ds.Tables[0].Rows[0]["children"].ToString().Trim() + " children on " + ds.Tables[0].Rows[0]["date_visit"].ToString().Trim() + ".";

                    Boolean flag;
                    // sendsms returns whether sending succeeded. On success the number is echoed
                    // in the message.
                    flag = Ot1.sendsms(mobile_no, str);
                    if (flag == true)
                    {
                        lblMsg.Text = "SMS has been sent on your mobile no. " + mobile_no;
                    }
                    else
                    {
                        lblMsg.Text = "SMS could not be sent";
                    }
                }

            }
        }

    }
}
