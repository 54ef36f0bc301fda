/*
 * Shows the error page. On load it copies any message stored in the session under err_msg into the
 * label, and its link sends the user to Login_verify.aspx. Exceptions raised inside either handler
 * are caught and ignored.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;

namespace ZALVALIN
{
    public class Error : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Label lbl_msg;
        protected LinkButton link_home;

        #region Declarations
        public tools Ot1 = new tools();
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // With no session message, the label keeps whatever text the markup gives it.
                if (Session["err_msg"] != null)
                {
                    lbl_msg.Text = Session["err_msg"].ToString();
                }
            }
            catch (Exception ex)
            {

            }
        }
        protected void link_home_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect("Login_verify.aspx");
            }
            catch (Exception ex)
            {

            }
        }
    }
}
