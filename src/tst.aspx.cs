/*
 * Test page for a payment gateway exchange built on the AES128Bit helper with a salt and 128
 * iterations. On a non-postback request it decrypts the posted encdata field. Button1 builds
 * pipe-separated transaction, billing and shipping strings, encrypts each one, and posts them with
 * the merchant code to the test URL from app settings. Exceptions in both paths are swallowed, so
 * a failure leaves the page unchanged.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Web.UI;
using System.Collections.Specialized;

namespace visitor_emanegment
{
    public partial class tst : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                getdata();
            }
        }

        private void getdata()
        {
            string str = string.Empty;
            try
            {
                // IsPostBack is false for a cross-site POST without view state, so a post carrying
                // encdata reaches this code. On a plain GET the field is null.
                string encryptedText = System.Web.HttpContext.Current.Request.Form["encdata"];

                string salt = "YOUR_SALT";
                Int32 iterations = 128;

                string encryptdata = com.toml.dp.util.AES128Bit.Decrypt(encryptedText, salt, iterations);
            }
            catch (Exception ex)
            { }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                string LS_merchantCode = "YOUR_MERCHANT_CODE";
                string LS_currency = "DOM";
                string LS_country = "IN";
                string LS_currency1 = "INR";
                string LS_toal_amount = "10";
                string LS_ref_no = "rb/mustest4";
                string LS_atrnumber = "NONE";
                string LS_successURL = System.Configuration.ConfigurationManager.AppSettings["tst_return_url"];
                string LS_failUrl = System.Configuration.ConfigurationManager.AppSettings["tst_return_url"];

                // The same salt and 128 iterations are used here as in getdata.
                string salt = "YOUR_SALT";
                Int32 iterations = 128;

                // Fourteen fields are joined by position: merchant code, the two currency and
                // country codes, amount, NONE, success and fail URLs (both from one setting), a
                // fixed channel token, the reference number, then four fixed values.
                String encryptorTransData = LS_merchantCode + "|" + LS_currency + "|" + LS_country + "|" + LS_currency1 + "|" + LS_toal_amount +
                            "|" + LS_atrnumber + "|" + LS_successURL + "|" + LS_failUrl + "|SBIEPAY|" + LS_ref_no + "|" +
                            "NA|NB|ONLINE|ONLINE";

                encryptorTransData = com.toml.dp.util.AES128Bit.Encrypt(encryptorTransData, salt, iterations);

                // Billing and shipping each have 11 pipe-separated fields and are encrypted
                // separately.
                string LS_billingDetail = "testname|city|city|000000|IN|001|123|000000|5550100000|user@example.com|N";
                LS_billingDetail = com.toml.dp.util.AES128Bit.Encrypt(LS_billingDetail, salt, iterations);

                string LS_shiiping = "asd|sdf|sdf|sdf|sdf|asdas|IN|12321|asd|asd|N";
                LS_shiiping = com.toml.dp.util.AES128Bit.Encrypt(LS_shiiping, salt, iterations);

                // The keys are sent as the posted field names exactly as written here.
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("EncryptTrans", encryptorTransData);
                nvc.Add("merchIdVal", LS_merchantCode);
                nvc.Add("EncryptbillingDetails", LS_billingDetail);
                nvc.Add("EncryptshippingDetais", LS_shiiping);

                HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["sbi_epay_test_url"], nvc);
            }
            catch (Exception ex)
            { }
        }
    }
}
