/*
 * Signs staff in by checking the aspnet_Users and aspnet_Membership tables directly, using a
 * challenge and response. The page gives the browser script a fresh random value, the browser
 * posts a hash built from it, and utility.verify_user rebuilds that hash from the stored password
 * hash. A wrong password raises the failed-attempt count and locks the account at the limit. A
 * correct one resets the count, sets the forms cookie and Session["sn_userId"], and redirects to
 * the role's page. Every rejection calls new_rnd, so the next attempt uses a new value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI.WebControls;
using code_src;

namespace visitor_emanegment
{
    /// <summary>
    /// Staff sign-in. The browser posts only the hash of (stored password hash + Session["sn_rnd"]) made by
    /// PwdEncrypt (js/pwd.js); Membership.MaxInvalidPasswordAttempts wrong passwords in a row lock the
    /// account until unlock_password.aspx clears it.
    /// </summary>
    public partial class Login_verify : System.Web.UI.Page
    {
        protected TextBox txt_user;
        protected TextBox txt_pwd;
        protected HiddenField hid_pwd;
        protected Button btn_login;
        protected Label lbl_msg;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        /// <summary>
        /// The cryptographic generator behind the per-session random value. Each page instance
        /// creates its own.
        /// </summary>
        RandomNumberGenerator rnd = RandomNumberGenerator.Create();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The random value is made only on the first GET. A failed postback makes a new one
            // through new_rnd.
            if (!IsPostBack)
            {
                new_rnd();
            }
        }

        /// <summary>A new per-session random value for the browser's hash, as Change_pwd makes it.</summary>
        private void new_rnd()
        {
            byte[] rndBytes = new byte[4];
            rnd.GetBytes(rndBytes);
            // Masking with int.MaxValue clears the sign bit, so the text is a non-negative
            // decimal. For example, bytes that read as -5 (0xFFFFFFFB) give 0x7FFFFFFB, which is
            // 2147483643.
            Session["sn_rnd"] = (BitConverter.ToInt32(rndBytes, 0) & int.MaxValue).ToString();
            // The script gets the client ids of the password box, the user box and the hidden
            // field, plus the random value. It is wired to both the password change and the button
            // click.
            string js = "javascript:PwdEncrypt('" + txt_pwd.ClientID + "',true,'" + txt_user.ClientID + "','" + hid_pwd.ClientID + "','" + Session["sn_rnd"] + "');";
            txt_pwd.Attributes["onchange"] = js;
            btn_login.Attributes["onclick"] = js;
            // Clears any hash built with the previous random value so it is not posted again.
            hid_pwd.Value = "";
        }

        protected void btn_login_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty hid_pwd means the script did not run. A null sn_rnd means the session
                // has no random value, for example after it expired.
                if (!Page.IsValid || hid_pwd.Value == "" || Session["sn_rnd"] == null)
                {
                    lbl_msg.Text = "Enter the user name and the password";
                    new_rnd();
                    return;
                }
                SqlCommand cmd = new SqlCommand(@"select u.UserId, u.UserName, m.IsApproved, m.IsLockedOut, m.FailedPasswordAttemptCount
                    from aspnet_Users u inner join aspnet_Membership m on m.UserId = u.UserId where u.LoweredUserName = @name");
                // The lookup uses LoweredUserName with a trimmed, invariant-lowercased name, so
                // the user name matches regardless of case.
                cmd.Parameters.AddWithValue("@name", txt_user.Text.Trim().ToLowerInvariant());
                DataTable dt = Ou1.fillGridP(cmd).Tables[0];
                // An unknown user and an unapproved user get the same message as a wrong password.
                if (dt.Rows.Count == 0 || !Convert.ToBoolean(dt.Rows[0]["IsApproved"]))
                {
                    lbl_msg.Text = "Invalid user name or password";
                    new_rnd();
                    return;
                }
                DataRow row = dt.Rows[0];
                Guid user_id = (Guid)row["UserId"];
                string user_name = row["UserName"].ToString();
                if (Convert.ToBoolean(row["IsLockedOut"]))
                {
                    lbl_msg.Text = "The account is locked. Ask the administrator to unlock it.";
                    new_rnd();
                    return;
                }
                // One command serves both update branches below. @userid and @now are added once,
                // and each branch sets only its own text and any extra parameter.
                SqlCommand upd = new SqlCommand();
                upd.Parameters.AddWithValue("@userid", user_id);
                upd.Parameters.AddWithValue("@now", DateTime.UtcNow);
                if (!Ou1.verify_user(user_id, hid_pwd.Value, Session["sn_rnd"].ToString()))
                {
                    // The new count is the stored count read above plus one. For example, with
                    // MaxInvalidPasswordAttempts 5 and a stored count of 4, failed is 5 and the
                    // account is locked.
                    int failed = Convert.ToInt32(row["FailedPasswordAttemptCount"]) + 1;
                    bool locked = failed >= Membership.MaxInvalidPasswordAttempts;
                    upd.CommandText = "update aspnet_Membership set FailedPasswordAttemptCount = @failed"
                        + (locked ? ", IsLockedOut = 1, LastLockoutDate = @now" : "") + " where UserId = @userid";
                    upd.Parameters.AddWithValue("@failed", failed);
                    Ou1.fillGridP(upd);
                    lbl_msg.Text = locked ? "The account is locked. Ask the administrator to unlock it." : "Invalid user name or password";
                    new_rnd();
                    return;
                }
                // Roles are checked only after the password. An account without a staff role gets
                // no cookie and no counter reset.
                string page = next_page(Roles.GetRolesForUser(user_name));
                if (page == null)
                {
                    lbl_msg.Text = "No role is assigned to this account";
                    new_rnd();
                    return;
                }
                // The failed-attempt count returns to 0 only on a successful sign-in with a role.
                upd.CommandText = "update aspnet_Membership set FailedPasswordAttemptCount = 0, LastLoginDate = @now where UserId = @userid";
                Ou1.fillGridP(upd);
                FormsAuthentication.SetAuthCookie(user_name, false);
                Session["sn_userId"] = user_id.ToString();
                // Passing false means the request is not aborted, so no ThreadAbortException
                // reaches the catch below.
                Response.Redirect(page, false);
            }
            catch (Exception ex)
            {
                // Only the exception message goes to the log, and the user sees a generic text.
                Ot1.Log("Login_verify: " + ex.Message);
                lbl_msg.Text = "Sign-in failed";
                new_rnd();
            }
        }

        /// <summary>The page each role works with; null for none of the staff roles.</summary>
        private string next_page(string[] roles)
        {
            // The order matters because the first matching group wins. For example, a user with
            // both "officer" and "jtcp" goes to the booking status page.
            if (Ou1.allow_roles(new string[] { "admin", "user", "officer", "poi" }, roles)) return "norsatix-visit_booking_status.aspx";
            if (Ou1.allow_roles(new string[] { "jtcp" }, roles)) return "Search.aspx";
            if (Ou1.allow_roles(new string[] { "deo" }, roles)) return "Off_payment.aspx";
            if (Ou1.allow_roles(new string[] { "pao" }, roles)) return "mellelia_daily_payment1.aspx";
            if (Ou1.allow_roles(new string[] { "guide" }, roles)) return "guide_availability.aspx";
            return null;
        }
    }
}
