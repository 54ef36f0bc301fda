using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace code_src
{
    /// <summary>
    /// Shared helpers of the site: logging, cache headers, dates, costs, letters, mail and SMS.
    /// </summary>
    public class tools
    {
        /// <summary>Appends a time-stamped line to ~/writereaddata/log/error_yyyyMMdd.txt.</summary>
        public void Log(string message)
        {
            write_log("error", message);
        }

        /// <summary>Appends a time-stamped line to ~/writereaddata/log/sms_yyyyMMdd.txt.</summary>
        public void Log_sms(string message)
        {
            write_log("sms", message);
        }

        private void write_log(string kind, string message)
        {
            try
            {
                string dir = HttpContext.Current != null ? HttpContext.Current.Server.MapPath("~/writereaddata/log") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "writereaddata", "log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, kind + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Turns dd/mm/yyyy into mm/dd/yyyy.</summary>
        public string getddmmyy(string date)
        {
            string[] p = date.Split('/');
            return p[1] + "/" + p[0] + "/" + p[2];
        }

        /// <summary>Fee of a visit booking (10-character number), from dbo.CalCost; 4 means invalid.</summary>
        public int cal_cost(string regno)
        {
            return scalar_cost("select dbo.CalCost(@reg)", regno);
        }

        /// <summary>Fee of a museum booking (17 characters), from dbo.CalCost_museum; 4 means invalid.</summary>
        public int cal_cost_museum(string regno)
        {
            return scalar_cost("select dbo.CalCost_museum(@reg)", regno);
        }

        /// <summary>Fee of a garden booking (17 characters with "GRD"), from dbo.CalCost_garden; 4 means invalid.</summary>
        public int cal_cost_garden(string regno)
        {
            return scalar_cost("select dbo.CalCost_garden(@reg)", regno);
        }

        private int scalar_cost(string sql, string regno)
        {
            SqlCommand cmd = new SqlCommand(sql);
            cmd.Parameters.AddWithValue("@reg", regno);
            return Convert.ToInt32(new utility().fillGridP(cmd).Tables[0].Rows[0][0]);
        }

        /// <summary>AES-128 (ECB, PKCS7) of the UTF-8 text as Base64; the key file holds the key in Base64.</summary>
        public string Encrypt(string text, string keyFile)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (ICryptoTransform t = cipher(keyFile).CreateEncryptor())
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>Reverses Encrypt.</summary>
        public string Decrypt(string text, string keyFile)
        {
            byte[] data = Convert.FromBase64String(text);
            using (ICryptoTransform t = cipher(keyFile).CreateDecryptor())
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
        }

        private Aes cipher(string keyFile)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Convert.FromBase64String(File.ReadAllText(keyFile).Trim());
            return aes;
        }

        /// <summary>Sends text to the comma-separated numbers through the SMS gateway; true when the gateway answered.</summary>
        public bool sendsms(string numbers, string text)
        {
            string url = ConfigurationManager.AppSettings["sms_gateway_url"] + "?username=YOUR_USERNAME&pin=YOUR_PIN&message=" +
                HttpUtility.UrlEncode(text) + "&mnumber=" + HttpUtility.UrlEncode(numbers) + "&signature=YOUR_SIGNATURE";
            try
            {
                using (WebClient wc = new WebClient())
                {
                    Log_sms(numbers + " " + wc.DownloadString(url));
                }
                return true;
            }
            catch (Exception ex)
            {
                Log_sms(numbers + " failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Mail on a visit request: approval "True" approves (with the route file at path, and the
        /// fee to pay at the counter when pay_status is "P"); anything else tells of a cancellation.
        /// </summary>
        public bool sendmail(string path, string reg_no, string email, string date, string time, string approval, string name, string persons, string pay_status, int cost)
        {
            return request_mail("visit", path, reg_no, email, date, time, approval, name, persons, pay_status, cost);
        }

        /// <summary>As sendmail, for a museum visit (path: the museum map).</summary>
        public bool sendmail_museum(string path, string reg_no, string email, string date, string time, string approval, string name, string persons, string pay_status, int cost)
        {
            return request_mail("museum visit", path, reg_no, email, date, time, approval, name, persons, pay_status, cost);
        }

        /// <summary>As sendmail, for a garden visit (path: the garden map).</summary>
        public bool sendmail_garden(string path, string reg_no, string email, string date, string time, string approval, string name, string persons, string pay_status, int cost)
        {
            return request_mail("garden visit", path, reg_no, email, date, time, approval, name, persons, pay_status, cost);
        }

        private bool request_mail(string what, string path, string reg_no, string email, string date, string time, string approval, string name, string persons, string pay_status, int cost)
        {
            string body = "Dear " + name + ",\n\n";
            if (approval == "True")
            {
                body += "Your request for a " + what + " with Registration No. " + reg_no + " is approved.\n" +
                    "Date of visit: " + date + "\nTime: " + time + "\nAccompanying persons: " + persons + "\n";
                if (pay_status.Trim() == "P")
                    body += "At the time of visit you need to pay Rs. " + cost + " at the payment counter.\n";
                return mail(email, "Request approved: " + reg_no, body, path);
            }
            body += "Your " + what + " with Registration No. " + reg_no + " on " + date + " " + time + " is cancelled.\n";
            return mail(email, "Visit cancelled: " + reg_no, body, null);
        }

        /// <summary>Mail confirming a cash payment at the counter for a visit.</summary>
        public bool send_mail_offline_payment(string email, string name, string reg_no, string amount, string date, string slot)
        {
            return mail(email, "Payment received: " + reg_no, "Dear " + name + ",\n\nCash amount of Rs. " + amount +
                " has been received for the visit with Registration No. " + reg_no + " on " + date + " " + slot + ".\n", null);
        }

        /// <summary>Mail confirming a cash payment at the counter for a museum visit.</summary>
        public bool send_mail_offline_payment_museum(string email, string name, string reg_no, string amount, string date, string slot)
        {
            return mail(email, "Payment received: " + reg_no, "Dear " + name + ",\n\nCash amount of Rs. " + amount +
                " has been received for the museum visit with Registration No. " + reg_no + " on " + date + " " + slot + ".\n", null);
        }

        /// <summary>Mail to the comma-separated addresses that their visit moved to date and slot, with the route.</summary>
        public bool reschedule_visit(string emails, string date, string slot)
        {
            return mail(emails, "Visit rescheduled", "Your visit has been rescheduled to " + date + " " + slot + ".\n",
                HttpContext.Current.Server.MapPath("~/pdf/rbroute.pdf"));
        }

        /// <summary>Mail to the comma-separated addresses that their museum visit moved to date and slot, with the map.</summary>
        public bool reschedule_visit_museum(string emails, string date, string slot)
        {
            return mail(emails, "Museum visit rescheduled", "Your museum visit has been rescheduled to " + date + " " + slot + ".\n",
                HttpContext.Current.Server.MapPath("~/pdf/map_museum.pdf"));
        }

        /// <summary>Mail to the comma-separated addresses that their visit on date is cancelled for reason.</summary>
        public bool cancel_visit(string emails, string reason, string date)
        {
            return mail(emails, "Visit cancelled", "Your visit on " + date + " is cancelled.\nReason: " + reason + "\n", null);
        }

        /// <summary>
        /// HTML of the permission letter for an approved visit; the values come HTML-encoded.
        /// waiting is not used (callers pass false).
        /// </summary>
        public string approve_letter(string reg_no, string date, string time, string name, string persons, bool waiting, string pay_status, int cost)
        {
            return letter("Visit", reg_no, date, time, name, persons, pay_status, cost);
        }

        /// <summary>As approve_letter, for a museum visit.</summary>
        public string approve_letter_museum(string reg_no, string date, string time, string name, string persons, bool waiting, string pay_status, int cost)
        {
            return letter("Museum Visit", reg_no, date, time, name, persons, pay_status, cost);
        }

        /// <summary>As approve_letter, for a garden visit.</summary>
        public string approve_letter_garden(string reg_no, string date, string time, string name, string persons, bool waiting, string pay_status, int cost)
        {
            return letter("Garden Visit", reg_no, date, time, name, persons, pay_status, cost);
        }

        private string letter(string what, string reg_no, string date, string time, string name, string persons, string pay_status, int cost)
        {
            string html = "<h3>Permission Letter: " + what + "</h3><p>Registration No.: " + reg_no + "<br />Name: " + name +
                "<br />Date of visit: " + date + "<br />Time: " + time + "<br />Accompanying persons: " + persons + "</p>";
            if (pay_status.Trim() == "P")
                html += "<p>At the time of visit you need to pay Rs. " + cost + " at the payment counter.</p>";
            return html + "<p>Please bring this letter and a photo identity document.</p>";
        }

        /// <summary>Keeps only the letters A-Z, a-z and digits.</summary>
        public string filter_alfa_numeric(string text)
        {
            return Regex.Replace(text, "[^A-Za-z0-9]", "");
        }

        /// <summary>
        /// Sends a plain text mail from appSettings "mail_from" through the SMTP server of
        /// system.net/mailSettings, with the attachment when that file exists; false on error.
        /// </summary>
        private bool mail(string to, string subject, string body, string attachment)
        {
            try
            {
                using (MailMessage msg = new MailMessage())
                using (SmtpClient smtp = new SmtpClient())
                {
                    msg.From = new MailAddress(ConfigurationManager.AppSettings["mail_from"]);
                    msg.To.Add(to);
                    msg.Subject = subject;
                    msg.Body = body;
                    if (attachment != null && File.Exists(attachment))
                        msg.Attachments.Add(new Attachment(attachment));
                    smtp.Send(msg);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log("mail to " + to + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>Marks the current response as expired, not cacheable and not to be stored.</summary>
        public void nocache_store()
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Cache.SetNoStore();
        }
    }
}
