/*
 * Page with a phone box and a message box that, on send, calls an SMS gateway over HTTP GET and
 * writes the gateway's raw reply straight into the response, or the exception text if the call
 * fails. The gateway address comes from the sms_gateway_url app setting, while username, pin and
 * signature are fixed literals in the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Data.SqlClient;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace lansavia
{
    public partial class sms_test : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            string Ls_log = string.Empty;
            foreach (string key in Request.Form.AllKeys)
            {
                Ls_log += key + "=" + Request.QueryString[key] + "&";
            }
        }

        protected void tabcontainer2_ActiveTabChanged(object sender, EventArgs e)
        { }
        protected void ddl_Pstate_SelectedIndexChanged(object sender, EventArgs e)
        { }

        protected void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Message and number are trimmed and URL-encoded so that spaces, & or + in them
                // cannot split or corrupt the query string; for example, "hi there" is sent as
                // hi+there.
                string strURL = System.Configuration.ConfigurationManager.AppSettings["sms_gateway_url"] + "?" +
                    "username=YOUR_USERNAME&pin=YOUR_PIN&message=" + HttpUtility.UrlEncode(txtMessage.Text.Trim()) +
                    "&mnumber=" + HttpUtility.UrlEncode(txtPhone.Text.Trim()) + "&signature=YOUR_SIGNATURE";

                HttpWebRequest HttpWReq = (HttpWebRequest)WebRequest.Create(strURL);

                // GetResponse throws a WebException on a failed request or error status, which
                // lands in the catch below and is written out as text.
                WebResponse HttpWRes = HttpWReq.GetResponse();

                StreamReader HttpWStrmRdr = new StreamReader(HttpWRes.GetResponseStream());

                string pagecontent = HttpWStrmRdr.ReadToEnd();

                // Closing the reader also closes the response stream it wraps.
                HttpWStrmRdr.Close();

                Response.Write(pagecontent);
            }
            catch (Exception obj)
            {
                obj.ToString();
                Response.Write(obj.ToString());
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        { }
    }
}
