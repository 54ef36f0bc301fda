/*
 * Admin-only page that lists approved but locked-out membership users in a drop-down and unlocks
 * the chosen one through proc_unlock_user. The role check and first binding happen only on the
 * initial request. After a successful unlock the list is rebound.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class unlock_password : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // This block, including the role test, runs only on the first request; postbacks
                // skip it.
                string[] Ls_rolenames = Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new string[] { "admin" }, Ls_rolenames))
                    {
                        bindUser();
                    }
                    else
                        Response.Redirect("Error.aspx");
                }
                else
                    Response.Redirect("Error.aspx");
            }
        }

        private void bindUser()
        {
            try
            {
                // Both conditions sit in the join, so only users who are approved and locked out
                // at the same time are listed.
                string strSql = @"select au.UserName
                                 from aspnet_users au
	                                inner join aspnet_Membership am 
		                                on au.UserId=am.UserId	and IsApproved=1 and IsLockedOut=1";
                Ou1.bindddl(strSql, ddlUser, "UserName", "UserName");
                // This placeholder at index 0, with value -1, is what the SelectedIndex > 0 test
                // in btnUnlock_Click rejects.
                ddlUser.Items.Insert(0, new ListItem("---Select---", "-1"));
            }
            catch
            {
                lblMsg.Text = "Some technical problem occur while user binding";
            }
        }

        protected void btnUnlock_Click(object sender, EventArgs e)
        {
            try
            {
                // With the placeholder selected nothing happens, not even a message.
                if (ddlUser.SelectedIndex > 0)
                {
                    lblMsg.Text = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandText = "proc_unlock_user";

                    // The value is the user name, because bindUser uses UserName for both the text
                    // and the value.
                    cmd.Parameters.AddWithValue("@p_user_name", ddlUser.SelectedValue.ToString().Trim());

                    Boolean Lb_out = Ou1.ExecuteSP("proc_unlock_user", cmd);
                    if (Lb_out)
                    {
                        lblMsg.Text = "Successfully Unlocked.";
                        // Rebinding re-runs the locked-user query, so the drop-down reflects the
                        // state after the unlock.
                        bindUser();
                    }
                    else
                    {
                        lblMsg.Text = "Unable to Unlock.";
                    }
                }
            }
            catch
            {
                lblMsg.Text = "Some technical problem occur while unlocking.";
            }
        }
    }
}
