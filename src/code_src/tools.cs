using System;
using System.IO;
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
