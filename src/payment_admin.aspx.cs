/*
 * Shows the amount due for the registration number in Session["sn_reg_no"] and sends it to the
 * gateway's admin URL, or cancels it. Page_Load checks sign-in and the session on every request,
 * binds on the first, and makes the pay button hide itself in the browser once clicked.
 * btn_pay_Click builds, hashes and encrypts the reference-and-amount string and posts it with the
 * merchant code. Cancel writes status "C" through SP_payement_update on a connection of its own
 * and redirects to lansavia.aspx.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;
using System.Security;
using Microsoft.Security.Application;
using System.Data;
using System.Data.SqlClient;
using Encoder = Microsoft.Security.Application.Encoder;


namespace visitor_emanegment
{
    public partial class payment_admin : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.IsAuthenticated)
            {
                // Unlike payment.aspx, the session check here also runs on postbacks, so the click
                // handlers can read Session["sn_reg_no"] after it.
                if (Session["sn_reg_no"] == null)
                {
                    Response.Redirect("RB-Error.aspx");
                    return;
                }
                if (!IsPostBack)
                {
                    bind_data();
                    // The inline script hides the button by its rendered client id as soon as it
                    // is clicked, so it cannot be clicked a second time while the first request
                    // runs.
                    btn_pay.Attributes.Add("onclick", "ContentPlaceHolder1_btn_pay.style.display = 'none';");
                }
            }
            else
            {
                Response.Redirect("RB-Error.aspx");
            }
        }
        /// <summary>
        /// Does the same binding as the standard path in payment.aspx: the name, party text such as
        /// "2Adults 1child", and the cal_cost amount, which is set even when no row matched.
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
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                    lbl_person.Text = Encoder.HtmlEncode((string)dr["name"]);

                    int adult = (int)dr["adult"];
                    int child = (int)dr["children"];
                    string adult_pesrons = string.Empty;
                    string child_persons=string.Empty;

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
                    lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                   
                }
                Ou1.CloseCon();
                // There is no 17-character museum branch here, so every number is priced with
                // cal_cost.
                lbl_cost.Text = Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim()).ToString();
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Error Occured while Binding Data";
            }
        }

        protected void btn_pay_Click(object sender, EventArgs e)
        {
            btn_pay.Enabled = false;
            btn_pay.Text = "Submitting...";
            Thread.Sleep(500);
            
            
            try
            {

                string merchantcode = "RB-VISIT";
                var myCol = new NameValueCollection();
                // The cal_cost result goes into the string as it is. The checksum is taken before
                // "|checkSum=" is appended, so it covers only RB_REF_NO and Amount.
                string forEncryption = "RB_REF_NO=" + Session["sn_reg_no"].ToString().Trim().ToString() + "|";
                    forEncryption += "Amount=" + Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim().ToString()).ToString();
                    forEncryption += "|checkSum=" + GetMD5Hash(forEncryption);
                    forEncryption = Ot1.Encrypt(forEncryption, Server.MapPath("key//RB-VISIT.key"));
                
                    myCol.Add("encdata", forEncryption);
                    myCol.Add("merchant_code", merchantcode);
                    // Posts to the admin gateway URL, which is read from a different app-settings
                    // key than the one payment.aspx uses.
                    HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["sbi_prelogin_admin_url"], myCol);
                
                
            }
            catch (Exception ex)
            {
                lbl_msg.Text = "Unknown error occured while connecting to payment gateway";
            }
        }
        /// <summary>
        /// Returns the MD5 digest of the UTF-8 bytes as lowercase hex, two characters per byte, 32
        /// in all.
        /// </summary>
        protected string GetMD5Hash(string name)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            byte[] array = md5.ComputeHash(bytes);

            var sb = new StringBuilder(array.Length * 2);
            foreach (byte num in array)
            {
                sb.AppendFormat("{0:x2}", num);
            }
            return sb.ToString();
        }
        protected void btn_cancel_Click(object sender, EventArgs e)
        {           
            // Records status "C" with reference "NA" and amount 0, ignores the result and
            // redirects.
            payement_update("NA", 0, Session["sn_reg_no"].ToString().Trim().ToString(), "C");
            Response.Redirect("lansavia.aspx", false);
        }
        /// <summary>
        /// Opens its own connection from the E-management_temp app setting instead of going through
        /// Ou1, runs SP_payement_update and closes the connection. Only a count of exactly zero
        /// means failure, so -1, which ExecuteNonQuery returns when the procedure reports no row
        /// counts, yields true.
        /// </summary>
        private bool payement_update(string BankRefNo, int amount, string RB_REF_NO,string Status)
        {
            try
            {
                string cn = ConfigurationSettings.AppSettings["E-management_temp"].ToString();
                SqlConnection c1 = new SqlConnection(cn);
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = c1;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
                cmd.Parameters.AddWithValue("@amount", amount);
                cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
                cmd.Parameters.AddWithValue("@Status", Status);
                c1.Open();
                cmd.CommandText = "SP_payement_update";          
                cmd.CommandType = CommandType.StoredProcedure;
                int res = cmd.ExecuteNonQuery();
                c1.Close();
                if (res == 0)
                {

                    return false;
                }
                else
                    return true;


            }
            catch (Exception ex)
            {
                lbl_msg.Text = "";
                return false;
            }
        }

    }
 }
