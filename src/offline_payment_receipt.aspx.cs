/*
 * Shows a printable receipt for the registration number in Session["sn_reg_no"] and lets the user
 * resend it by email or SMS. Page_Load checks sign-in and the session value, then binds on the
 * first request only. Bind reads the visitor, slot and payment rows, fills the labels, and stores
 * the email address and mobile number in the two link buttons' CommandName. On postback the click
 * handlers read those values back, query the same registration again and pass the details to the
 * mail or SMS helper. Each handler reports its outcome in lblMsg.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;

namespace visitor_emanegment
{
    public partial class offline_payment_receipt : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.IsAuthenticated)
            {
                
                // This check runs before the IsPostBack test, so a postback after the session has
                // lost the number also redirects instead of failing at the Session lookups in the
                // click handlers.
                if (Session["sn_reg_no"] == null)
                {
                    Response.Redirect("RB-Error.aspx");
                    return;
                }
                // Bind runs only on the first request. On later postbacks the labels and the
                // CommandName values come back from view state, and the click handlers depend on
                // that.
                if (!IsPostBack)
                {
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
            try
            {
                // An empty registration number skips the query and leaves every label blank.
                if(reg_no !="")
                {
                    // date_visit uses style 103 (dd/mm/yyyy). visit_slot takes the style 109 text,
                    // keeps its last 15 characters, replaces the seconds and milliseconds with one
                    // space and trims, so 10:05:00.000 AM becomes "10:05 AM". payment_date joins
                    // both forms. mobile reverses mob_no, trims, takes ten characters and reverses
                    // back, so it keeps the last ten characters after trailing spaces are dropped:
                    // "00 1234567890" gives "1234567890".
                    string str = " select name,adult,children, \r\n                                (select convert(varchar,slot_date_time,103) \r\n                                  from slot_info \r\n                                  where slot_id = vr.slot_id)date_visit,\r\n                                 (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))\r\n                                  from slot_info \r\n                                  where slot_id = vr.slot_id) visit_slot,\r\n                                  convert(varchar,pd.pay_date,103)  +' '+ ltrim((stuff(right( convert( varchar(26), pay_date, 109 ),15 ), 7, 7, ' ' ))) as payment_date,\r\n                                  vr.email,\r\n                                  reverse(SUBSTRING(ltrim(reverse(vr.mob_no)),1,10)) mobile\r\n                         from visitor_request vr inner join payment_details pd\r\n                                on vr.registration_no=pd.RegNo\r\n                         where pd.RegNo = @regno";
                    SqlCommand cmd = new SqlCommand(str);
                    cmd.Parameters.AddWithValue("@regno", reg_no.Trim());
                    SqlDataReader dr = Ou1.GetReaderP(cmd);
                    // Only the first row is read. With no matching row, the labels stay empty and
                    // both links keep the state set in the markup.
                    if (dr.Read())
                    {
                        // The shown number comes from the session, not from the row, and every
                        // value is HTML-encoded before display.
                        lbl_reg_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Session["sn_reg_no"].ToString().Trim());
                        lbl_visitor_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["name"]);
                        lblPaymentDateTime.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["payment_date"]);
                        // The payment mode is fixed text, not read from the row.
                        lbl_pay_mode.Text = "Cash";
                        lblVisitDate.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["date_visit"]);
                        lblVisitSlot.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["visit_slot"]);
                        lblNoOfAdults.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["adult"].ToString());
                        lblNoOfChild.Text = Microsoft.Security.Application.Encoder.HtmlEncode(dr["children"].ToString());
                        // The casts need adult and children to be non-null integers. A DBNull
                        // throws, and the catch below ends the binding with the later labels
                        // unset.
                        int adult = (int)dr["adult"];
                        int child = (int)dr["children"];
                        lblTotalVisitors.Text = Microsoft.Security.Application.Encoder.HtmlEncode((adult + child).ToString());
                        // The whole cost that cal_cost returns for the registration goes into the
                        // adults' amount label. The total label copies that label's text, so both
                        // show the same figure.
                        lblAmtForAdults.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim()).ToString());
                        lblTotalAmt.Text = Microsoft.Security.Application.Encoder.HtmlEncode(lblAmtForAdults.Text.Trim());
                        string email = dr["email"].ToString().Trim();
                        string mobile = dr["mobile"].ToString().Trim();
                        // An address or number that is empty after trimming disables its link and
                        // colours it red. Otherwise the link turns green and carries the value in
                        // CommandName for its click handler.
                        if (email != string.Empty)
                        {
                            lnkEmail.Enabled = true;
                            lnkEmail.ForeColor = Color.Green;
                            lnkEmail.CommandName = email;
                        }
                        else
                        {
                            lnkEmail.Enabled = false;
                            lnkEmail.ForeColor = Color.Red;
                        }
                        if (mobile != string.Empty)
                        {
                            lnkSms.Enabled = true;
                            lnkSms.ForeColor = Color.Green;
                            lnkSms.CommandName = mobile;
                        }
                        else
                        {
                            lnkSms.Enabled = false;
                            lnkSms.ForeColor = Color.Red;
                        }
                      
                    }
                    dr.Close();
                    Ou1.CloseCon();
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        protected void lnkEmail_Click(object sender, EventArgs e)
        {

            // Holds the email address that Bind saved. It is empty when the link was disabled, and
            // then nothing is sent and lblMsg keeps its current text.
            string mobileno = lnkEmail.CommandName.ToString().Trim();
            if (mobileno != string.Empty)
            {
                SqlCommand cmd = new SqlCommand();      
                // The counts come from payment_details through isnull, so a missing count becomes
                // 0. This query differs from the SMS query only in also reading visit_slot.
                cmd.CommandText = "select pd.amount_received,\r\n	                                       vr.name,isnull(pd.adult,0)adult,\r\n	                                       isnull(pd.children,0)children,\r\n		                                    (select convert(varchar,slot_date_time,103) \r\n                                              from slot_info \r\n                                              where slot_id = vr.slot_id)date_visit,\r\n                                            (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))\r\n                                                                                from slot_info \r\n                                                                                where slot_id = vr.slot_id) visit_slot\r\n                                     from visitor_request vr inner join payment_details pd\r\n                                            on vr.registration_no=pd.RegNo\r\n                                     where pd.RegNo = @regno";
                // The registration number is read from the session again, not from the link.
                cmd.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());
                DataSet ds = Ou1.fillGridP(cmd);
                // When no row matches, nothing is sent and no message is shown.
                if (ds.Tables[0].Rows.Count > 0)
                {

                    // The arguments go in this order: address, name, registration number, amount
                    // received, visit date, visit slot. A false return shows the failure message.
                    bool status = Ot1.send_mail_offline_payment(mobileno, ds.Tables[0].Rows[0]["name"].ToString(), Session["sn_reg_no"].ToString().Trim(), ds.Tables[0].Rows[0]["amount_received"].ToString(), ds.Tables[0].Rows[0]["date_visit"].ToString(), ds.Tables[0].Rows[0]["visit_slot"].ToString());
                    if (status)
                        lblMsg.Text = "Email has been sent";
                    else
                        lblMsg.Text = "Email could not be sent";
              
                }
            }
        }
        protected void lnkSms_Click(object sender, EventArgs e)
        {
            // Holds the ten-character number that Bind saved. It is empty when the link was
            // disabled, and then nothing is sent.
            string mobileno = lnkSms.CommandName.ToString().Trim();
            if (mobileno != string.Empty)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "select pd.amount_received,\r\n	                                       vr.name,isnull(pd.adult,0)adult,\r\n	                                       isnull(pd.children,0)children,\r\n		                                    (select convert(varchar,slot_date_time,103) \r\n                                              from slot_info \r\n                                              where slot_id = vr.slot_id)date_visit\r\n                                     from visitor_request vr inner join payment_details pd\r\n                                            on vr.registration_no=pd.RegNo\r\n                                     where pd.RegNo = @regno";
                cmd.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());
                DataSet ds = Ou1.fillGridP(cmd);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The text is built in three parts. For example, amount 500, 2 adults and 1
                    // child give "Cash Amount of Rs. 500/- has been received for the Reg. No.
                    // <number>, <name> to Visit … for 2 Adult and 1 children on <date>."
                    string msgText = "Cash Amount of Rs. " + ds.Tables[0].Rows[0]["amount_received"].ToString().Trim() + "/- has been received for the";
                    msgText += " Reg. No. " + Session["sn_reg_no"].ToString().Trim() + ", " + ds.Tables[0].Rows[0]["name"].ToString().Trim() + " to Visit Zendara Melrazo";
                    msgText += " for " + ds.Tables[0].Rows[0]["adult"].ToString().Trim() + " Adult and " + ds.Tables[0].Rows[0]["children"].ToString().Trim() + " children on " + ds.Tables[0].Rows[0]["date_visit"].ToString().Trim() + ".";
                    // The result only chooses which message is shown. The number sent to the user
                    // is echoed in the success text.
                    bool status = Ot1.sendsms(mobileno, msgText);
                    if (status)
                        lblMsg.Text = "SMS has been sent on your mobile no. "+mobileno;
                    else
                        lblMsg.Text = "SMS could not be sent";

                }
            }
        }
    }
}
