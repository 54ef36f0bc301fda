/*
 * Receives an incoming SMS pushed as the query-string values Sender, Message and Time. It logs the
 * whole query string, keeps the text only if it starts with a fixed keyword, reformats the
 * timestamp and stores the record through SP_sms_insert. Any failure, including a missing
 * parameter or a message that is too short, is caught and only logged.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class smspull : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string Ls_log = string.Empty;
                // Every query pair is logged before any checks, so malformed requests still leave
                // a trace.
                foreach (string key in Request.QueryString.AllKeys)
                {
                    Ls_log += key + "=" + Request.QueryString[key] + "&";
                }
                Ot1.Log_sms(Ls_log);

                string LS_sender = Request.QueryString["Sender"].ToString();
                string LS_msg = Request.QueryString["Message"].ToString();
                string LS_time = Request.QueryString["Time"].ToString();

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@mobno", LS_sender);
                // The keyword test ignores case. On a match, the Replace turns the lowered
                // 8-character prefix into the remainder, so the stored text is everything after
                // the keyword; for example, "LANSAVIA hello" becomes " hello", leading space
                // included. A message under 8 characters makes Substring throw.
                if (LS_msg.Substring(0, 8).ToLower() == "lansavia".ToLower())
                {
                    LS_msg = LS_msg.Substring(0, 8).ToLower().Replace("lansavia", LS_msg.Substring(8, LS_msg.Length - 8));
                }
                else
                    LS_msg = "Invalid Message";

                cmd.Parameters.AddWithValue("@Message", LS_msg);

                // Time is read by position: characters 0–9 as the date and 11–18 as the time, so a
                // shorter value throws. The date part passes through getddmmyy before
                // Convert.ToDateTime parses the joined string.
                string LS_date = LS_time.Substring(0, 10);
                string LS_time_1 = LS_time.Substring(11, 8);
                LS_time = Ot1.getddmmyy(LS_date) + " " + LS_time_1;
                cmd.Parameters.AddWithValue("@Time", Convert.ToDateTime(LS_time));
                Ou1.CloseCon();
                bool LB_out = Ou1.ExecuteSP("SP_sms_insert", cmd);
                if (LB_out == false)
                {
                    // A false result from the procedure is only logged, and the sender gets the
                    // same empty page either way.
                    Ot1.Log("error in sms log");
                }
            }
            catch (Exception e1)
            {
                Ot1.Log(e1.Message);
            }

        }
    }
}
