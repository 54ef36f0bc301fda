using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;

namespace visitor_emanegment
{
    /// <summary>
    /// Sends the browser on to another site with a POST, for the payment gateways.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// Replaces the response with a form holding the values as hidden fields, which the
        /// browser submits to url on load, and completes the request. Output after it is suppressed;
        /// the page's own code runs on without an abort (Response.End's ThreadAbortException would
        /// run callers' catch blocks, e.g. the one that drops the "UpdateAll" batch of re-verification).
        /// </summary>
        public static void RedirectAndPOST(Page page, string url, NameValueCollection data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><body onload=\"document.forms[0].submit()\">");
            sb.Append("<form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">");
            foreach (string key in data.AllKeys)
            {
                sb.Append("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(key) +
                    "\" value=\"" + HttpUtility.HtmlAttributeEncode(data[key]) + "\" />");
            }
            sb.Append("<noscript><input type=\"submit\" id=\"btn_continue\" name=\"btn_continue\" value=\"Continue\" /></noscript></form></body></html>");
            page.Response.Clear();
            page.Response.Write(sb.ToString());
            page.Response.Flush();
            page.Response.SuppressContent = true;
            HttpContext.Current.ApplicationInstance.CompleteRequest();
        }
    }
}
