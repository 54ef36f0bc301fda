/*
 * Shows the payment summary for the booking whose number sits in Session["sn_reg_no"], and starts
 * payment for it or cancels it. The number picks one of three table sets. A 17-character number
 * containing "GRD" uses the garden tables and cost method, any other 17-character number the
 * museum ones, and every other length the default ones; Page_Load and btn_pay_Click route the same
 * way. btn_pay_Click recomputes the fee on the server, encrypts a pipe-delimited transaction
 * string with the private key and posts four fields to the gateway URL from configuration.
 * btn_cancel_Click records status C through a stored procedure and redirects to lansavia.aspx.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography;
using code_src;
using System.Threading;
using Microsoft.Security.Application;
using Encoder = Microsoft.Security.Application.Encoder;

namespace visitor_emanegment
{
    public class payementepay : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected UpdatePanel UP1;
        protected AjaxControlToolkit.ModalPopupExtender mdl_contact;
        protected Panel pnl_info;
        protected HtmlTable tbl_lansavia;
        protected HtmlTable tbl_rbmus;
        protected Button btn_ok;
        protected Button btn_pay;
        protected Label lbl_name;
        protected Label lbl_person;
        protected System.Web.UI.WebControls.Image Image1;
        protected Label lbl_cost;
        protected Button btn_cancel;
        protected Button btn_proceed;
        protected Label lbl_msg;
        protected UpdateProgress UpdateProgress1;

        /// <summary>
        /// Each request gets its own helpers: Ou1 serves the readers, CloseCon and ExecuteSP, and
        /// Ot1 the cost methods.
        /// </summary>
        public utility Ou1 = new utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_PreInit(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding runs only on the first request; button postbacks go straight to their
            // handlers without reading the booking again.
            if (IsPostBack == false)
            {
                if (Request.IsAuthenticated == true)
                {
                    if (Session["sn_reg_no"] == null)
                    {
                        // Redirect with false does not end the request, so the return is what
                        // stops the ToString calls below from running on a null session value.
                        Response.Redirect("RB-Error.aspx", false);
                        return;
                    }

                    // For example, a 17-character number containing GRD goes to bind_data_garden,
                    // a 17-character number without it to bind_data_museum, and a 12-character one
                    // to bind_data.
                    if (Session["sn_reg_no"].ToString().Trim().Length == 17)
                    {
                        if (Session["sn_reg_no"].ToString().Trim().Contains("GRD"))
                        {
                            bind_data_garden();
                        }
                        else
                        {
                            bind_data_museum();
                        }
                    }
                    else
                    {
                        bind_data();
                    }
                }
                else
                    Response.Redirect("RB-Error.aspx", false);

            }
        }

        /// <summary>
        /// Reads name, adult and children for the booking, builds the party text and shows the fee
        /// from Ot1.cal_cost. Only the first row is used, and the fee is filled in even when no row
        /// matched. A DBNull column fails the cast and, like a missing session value, ends in the
        /// generic error message.
        /// </summary>
        public void bind_data()
        {
            try
            {
                string cmd_sel = " select name,adult,children from payment_details join visitor_request ";
                cmd_sel = cmd_sel + "on regno=registration_no where regno = @regno";

                SqlCommand cmd_selsel = new SqlCommand(cmd_sel);
                cmd_selsel.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                SqlDataReader dr = Ou1.GetReaderP(cmd_selsel);
                if (dr.Read())
                {
                    // The name comes from the database and is HTML-encoded before it reaches the
                    // label.
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                    lbl_person.Text = Encoder.HtmlEncode((string)dr["name"]);

                    int adt = (int)dr["adult"];
                    int chd = (int)dr["children"];
                    string p1 = string.Empty, p2 = string.Empty;
                    // Party text examples: 2 adults and 1 child give "2Adults 1child", while 1
                    // adult and 0 children give "1Adult " with a trailing space, since no text is
                    // set for zero children.
                    if (adt > 1)
                        p1 = adt.ToString() + "Adults";
                    else
                        p1 = adt.ToString() + "Adult";

                    if (chd > 1)
                        p2 = chd.ToString() + "children";
                    else if (chd == 1)
                        p2 = chd.ToString() + "child";

                    lbl_person.Text = p1 + " " + p2;
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);

                }
                // CloseCon runs before the fee lookup whether or not a row was read.
                Ou1.CloseCon();
                int fee = Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim());
                lbl_cost.Text = fee.ToString();
            }
            catch (Exception)
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }
        /// <summary>
        /// Same steps as bind_data, against payment_details_museum and visitor_request_museum, with
        /// the fee from cal_cost_museum.
        /// </summary>
        public void bind_data_museum()
        {
            try
            {
                string cmd_sel = " select name,adult,children from payment_details_museum join visitor_request_museum ";
                cmd_sel = cmd_sel + "on regno=registration_no where regno = @regno";

                SqlCommand cmd_selsel = new SqlCommand(cmd_sel);
                cmd_selsel.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                SqlDataReader dr = Ou1.GetReaderP(cmd_selsel);
                if (dr.Read())
                {
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                    lbl_person.Text = Encoder.HtmlEncode((string)dr["name"]);

                    int adt = (int)dr["adult"];
                    int chd = (int)dr["children"];
                    string p1 = string.Empty, p2 = string.Empty;
                    if (adt > 1)
                        p1 = adt.ToString() + "Adults";
                    else
                        p1 = adt.ToString() + "Adult";

                    if (chd > 1)
                        p2 = chd.ToString() + "children";
                    else if (chd == 1)
                        p2 = chd.ToString() + "child";

                    lbl_person.Text = p1 + " " + p2;
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);

                }
                Ou1.CloseCon();
                int fee = Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim());
                lbl_cost.Text = fee.ToString();
            }
            catch (Exception)
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }
        /// <summary>
        /// Same steps again for the garden tables, with the fee from cal_cost_garden.
        /// </summary>
        public void bind_data_garden()
        {
            try
            {
                string cmd_sel = " select name,adult,children from payment_details_garden join visitor_request_garden ";
                cmd_sel = cmd_sel + "on regno=registration_no where regno = @regno";

                SqlCommand cmd_selsel = new SqlCommand(cmd_sel);
                cmd_selsel.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());

                SqlDataReader dr = Ou1.GetReaderP(cmd_selsel);
                if (dr.Read())
                {
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                    lbl_person.Text = Encoder.HtmlEncode((string)dr["name"]);

                    int adt = (int)dr["adult"];
                    int chd = (int)dr["children"];
                    string p1 = string.Empty, p2 = string.Empty;
                    if (adt > 1)
                        p1 = adt.ToString() + "Adults";
                    else
                        p1 = adt.ToString() + "Adult";

                    if (chd > 1)
                        p2 = chd.ToString() + "children";
                    else if (chd == 1)
                        p2 = chd.ToString() + "child";

                    lbl_person.Text = p1 + " " + p2;
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);

                }
                Ou1.CloseCon();
                int fee = Ot1.cal_cost_garden(Session["sn_reg_no"].ToString().Trim());
                lbl_cost.Text = fee.ToString();
            }
            catch (Exception)
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }
        /// <summary>
        /// Recomputes the fee with the same routing as Page_Load instead of reading lbl_cost, tags
        /// the request with a source name, and posts the encrypted request to the gateway. A
        /// missing session value or any failure from the cost call or encryption lands in the catch
        /// and shows a generic message.
        /// </summary>
        protected void btn_pay_Click(object sender, EventArgs e)
        {
            try
            {
                string amount_rt = string.Empty, src_ = string.Empty;

                if (Session["sn_reg_no"].ToString().Trim().Length == 17)
                {
                    if (Session["sn_reg_no"].ToString().Trim().Contains("GRD"))
                    {
                        int fee = Ot1.cal_cost_garden(Session["sn_reg_no"].ToString().Trim());
                        amount_rt = fee.ToString();
                        src_ = "RBGarden";
                    }
                    else
                    {
                        int fee = Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim());
                        amount_rt = fee.ToString();
                        src_ = "RBMuseum";
                    }
                }
                else
                {
                    int fee = Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim());
                    amount_rt = fee.ToString();
                    src_ = "LansaVia";
                }
                // A fee of 4 stops the payment here with an error message, before anything is
                // encrypted or posted.
                if (amount_rt == "4")
                {
                    lbl_msg.Text = "Invalid Payment";
                    return;
                }
                string MerchantId, PrivateKey, CurrencyType, TxnType, ItemCode, ResponseUrl, SuccessUrl, req_src, amount, reg_no;

                MerchantId = "YOUR_MERCHANT_ID";
                PrivateKey = "YOUR_PRIVATE_KEY";

                CurrencyType = "INR";
                TxnType = "DOM";
                ItemCode = "IN";
                // The same configured URL is used for both the response and the success address.
                ResponseUrl = System.Configuration.ConfigurationManager.AppSettings["epay_response_url"];
                SuccessUrl = System.Configuration.ConfigurationManager.AppSettings["epay_response_url"];
                amount = amount_rt;
                req_src = src_;
                reg_no = Session["sn_reg_no"].ToString().Trim();

                // Passed as the key size to every AES128Bit.Encrypt call below.
                int ENCYPTION_KEYSIZE = 128;

                string responseit = "", my_req_sb = "";
                // The transaction is one pipe-delimited string with fixed field positions: amount,
                // source tag, the two URLs and the booking number sit between constant fields.
                // MerchantId is reused to hold the plain and then the encrypted string.
                MerchantId = MerchantId + "|" + TxnType + "|" + ItemCode + "|" + CurrencyType + "|" + amount + "|" + req_src + "|" + ResponseUrl + "|" + SuccessUrl + "|SBIEPAY|" + reg_no + "|NA|NB|ONLINE|ONLINE";
                MerchantId = com.toml.dp.util.AES128Bit.Encrypt(MerchantId, PrivateKey, ENCYPTION_KEYSIZE);
                // The billing and shipping strings are fixed NA-filled texts, encrypted with the
                // same key so all three fields go out in the same form.
                responseit = "NA|NA|NA|NA|NA|NA|NA|NA|NA|NA|N";
                responseit = com.toml.dp.util.AES128Bit.Encrypt(responseit, PrivateKey, ENCYPTION_KEYSIZE);
                my_req_sb = "NA|NA|NA|NA|NA|NA|NA|NA|NA|NA|N";
                my_req_sb = com.toml.dp.util.AES128Bit.Encrypt(my_req_sb, PrivateKey, ENCYPTION_KEYSIZE);
                // Four form fields are posted: the encrypted transaction, the merchant id in plain
                // text, and the encrypted billing and shipping strings.
                NameValueCollection nvCollection = new NameValueCollection();
                nvCollection.Add("EncryptTrans", MerchantId);
                nvCollection.Add("merchIdVal", "YOUR_MERCHANT_ID");
                nvCollection.Add("EncryptbillingDetails", responseit);
                nvCollection.Add("EncryptshippingDetais", my_req_sb);
                btn_pay.Enabled = false;
                btn_pay.Text = "Submitting...";
                Thread.Sleep(500);
                // RedirectAndPOST receives this page, the gateway URL from app settings and the
                // field collection.
                HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["sbi_epay_url"], nvCollection);

            }
            catch (Exception ex)
            { 
                lbl_msg.Text = "Unknown error occured while connecting to payment gateway";
            }
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the input with MD5 and writes each byte as two lowercase hex
        /// digits, so the result is always 32 characters; "abc" gives
        /// 900150983cd24fb0d6963f7d28e17f72. ASCIIEncoding.UTF8 is the inherited Encoding.UTF8, so
        /// non-ASCII text is hashed as UTF-8, not ASCII.
        /// </summary>
        protected string GetMD5Hash(string name)
        {
            MD5 hashString = new MD5CryptoServiceProvider();
            Byte[] toBeHashed = ASCIIEncoding.UTF8.GetBytes(name);
            Byte[] sum = hashString.ComputeHash(toBeHashed);
            StringBuilder returnValue = new StringBuilder(sum.Length * 2);
            foreach (byte d in sum)
            {
                returnValue.AppendFormat("{0:x2}", d); // Two hex digits with padding.
            }
            return returnValue.ToString();
        }

       

        protected void btn_cancel_Click(object sender, EventArgs e)
        {
            // Without a booking number in the session (it has expired) there is nothing to cancel,
            // so the user is sent to the error page, as Page_Load does.
            if (Session["sn_reg_no"] == null)
            {
                Response.Redirect("RB-Error.aspx", false);
                return;
            }
            // The cancellation is recorded with bank reference NA, amount 0 and status C; the
            // redirect follows whatever payement_update returns.
            payement_update("NA", 0, Session["sn_reg_no"].ToString().Trim().ToString(), "C");
            Response.Redirect("lansavia.aspx", false);
        }

        /// <summary>
        /// Runs SP_payement_update on its own connection built from the E-management_temp app
        /// setting. It returns false when ExecuteNonQuery reports 0 rows and true for any other
        /// count; an exception clears lbl_msg and returns false.
        /// </summary>
        private bool payement_update_old(string BankRefNo, int amount, string RB_REF_NO, string Status)
        {
            try
            {


                string db = ConfigurationSettings.AppSettings["E-management_temp"].ToString();
                SqlConnection cn = new SqlConnection(db);
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cn;
                cmd.CommandType = CommandType.StoredProcedure;


                cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
                cmd.Parameters.AddWithValue("@amount", amount);
                cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
                cmd.Parameters.AddWithValue("@Status", Status);
                cn.Open();
                cmd.CommandText = "SP_payement_update";
                cmd.CommandType = CommandType.StoredProcedure;
                int i = cmd.ExecuteNonQuery();
                if (i == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "";
                return false;

            }
        }
        /// <summary>
        /// Sends the same four parameters to SP_payement_update, but through Ou1.ExecuteSP, which
        /// receives the procedure name and the command and whose bool result is returned unchanged;
        /// the command itself carries only its type and parameters. Any exception clears lbl_msg
        /// and returns false.
        /// </summary>
        private bool payement_update(string BankRefNo, int amount, string RB_REF_NO, string Status)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
                cmd.Parameters.AddWithValue("@amount", amount);
                cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
                cmd.Parameters.AddWithValue("@Status", Status);
                bool i = Ou1.ExecuteSP("SP_payement_update", cmd);
                return i;
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "";
                return false;

            }
        }

    }
}
