using System;
using System.Web;
using System.Security.Principal;
using System.Web.Security;
using System.Web.SessionState;
using code_src;
using System.Web.Caching;

namespace visitor_emanegment
{
    public class Global : System.Web.HttpApplication
    {
        #region Declarations
        public tools Ot1 = new tools();
        #endregion

        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown
        }

        /// <summary>
        /// Every unhandled error is logged. All except a missing-file error are cleared and sent to
        /// RB-Error.aspx; a missing file is left to the default error handling.
        /// </summary>
        void Application_Error(object sender, EventArgs e)
        {
            
            try
            {
                Exception exc = Server.GetLastError();
                Ot1.Log(exc.Message.Trim());

                // This is an exact text match after trimming, so any other wording of the message
                // takes the redirect path.
                if (exc.Message.Trim() != "File does not exist.")
                {
                    Server.ClearError();
                    Response.Redirect("RB-Error.aspx");
                }
            }
            catch (Exception ex)
            {
                Server.ClearError();
                Response.Redirect("RB-Error.aspx");
            }
        }

        void Session_Start(object sender, EventArgs e)
        {
            //Code that runs when a new session is started
        }

        void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
        }
              
    }
}
