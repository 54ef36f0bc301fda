/*
 * Admin page that deletes membership users or resets their passwords. On first load it attaches
 * client-side PwdEncrypt to both password boxes, passing the ids of the hidden fields txt_hidden
 * and hid_validate, and lists all membership users if the caller has the admin role. Each button
 * handler checks the role again before acting. The two password handlers compare the hidden
 * values, look up the user's GUID in aspnet_users, and pass it with txt_hidden to Ou1.chgpwd.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlClient;

namespace visitor_emanegment
{
	public partial class remove_user : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        private Random rnd = new Random();
		protected void Page_Load(object sender, EventArgs e)
        {
			if(!IsPostBack)
            {
                // The client ids carry the ContentPlaceHolder1_ prefix, so these strings must
                // match the rendered ids of the controls.
                PasswordTextbox.Attributes.Add("onchange", "javascript:PwdEncrypt('ContentPlaceHolder1_PasswordTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_txt_hidden');");
                PasswordConfirmTextbox.Attributes.Add("onchange", "javascript:PwdEncrypt('ContentPlaceHolder1_PasswordConfirmTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_hid_validate');");
            string[] roles = Roles.GetRolesForUser();
            // Non-admins are sent to Error.aspx before any user list is bound.
            if (Ou1.allow_roles(new string[] { "admin" }, roles))
            {

                MembershipUserCollection uc = Membership.GetAllUsers();
                ddl_user.DataSource = uc;
                ddl_user.DataBind();

            }
            else
            {
                Response.Redirect("Error.aspx",false);
            }	                   
            }
        }
        /// <summary>
        /// True only when Ou1.allow_roles accepts the current user's roles against "admin".
        /// </summary>
        private bool is_admin()
        {
            return Ou1.allow_roles(new string[] { "admin" }, Roles.GetRolesForUser());
        }
        protected void btn_remove_user_Click(object sender, EventArgs e)
        {
            if (!is_admin())
            {
                Response.Redirect("Error.aspx", false);
                return;
            }
            // Deletes by the selected item's text, then rebinds the list so the removed user no
            // longer appears.
            Membership.DeleteUser(ddl_user.SelectedItem.Text.Trim());
            MembershipUserCollection uc = Membership.GetAllUsers();
                    ddl_user.DataSource = uc;
                    ddl_user.DataBind();
        }
        protected void btn_change_pwd_Click(object sender, EventArgs e)
        {
            if (!is_admin())
            {
                Response.Redirect("Error.aspx", false);
                return;
            }
            if (!this.Page.IsValid)
            {
                Msg.Text = "invalid entry";
                return;
            }
            try
            {
                // The two hidden fields hold the client-processed password and confirmation; only
                // equal values proceed.
                if (hid_validate.Value == txt_hidden.Value)
                {
                    // Stays Guid.Empty if no aspnet_users row matches the name, and is still
                    // passed on to chgpwd.
                    Guid guid_user = Guid.Empty;
                    SqlCommand cmd = new SqlCommand(@"select userid from aspnet_users where username = @username");
                    cmd.Parameters.AddWithValue("@username", ddl_user.SelectedItem.Text.Trim());
                    SqlDataReader dr = Ou1.GetReaderP(cmd);
                    if (dr.Read())
                    {
                        guid_user = (Guid)dr["userid"];
                    }
                    Ou1.CloseCon();
                    string message = Ou1.chgpwd(guid_user.ToString(), txt_hidden.Value);
                    lbl_msg.Text = message;
                }
                else
                {
                    lbl_msg.Text = "Password doesnot Match";
                }
            }
            catch (Exception)
            {
                // Any exception in the lookup or change shows the same "Invalid Password" alert.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Invalid Password');", true);
            }
        }
        protected void ddl_user_SelectedIndexChanged(object sender, EventArgs e)
        {
            // After a selection change, clicking the change-password button also runs PwdEncrypt
            // on the password box.
            btn_change_pwd.Attributes.Add("onclick", "javascript:PwdEncrypt('ContentPlaceHolder1_PasswordTextbox',true,'ContentPlaceHolder1_ddl_user','ContentPlaceHolder1_txt_hidden');");
        }
        /// <summary>
        /// Performs the same steps as btn_change_pwd_Click, including the role and validator
        /// checks.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (!is_admin())
            {
                Response.Redirect("Error.aspx", false);
                return;
            }
            if (!this.Page.IsValid)
            {
                Msg.Text = "invalid entry";
                return;
            }
            try
            {
                if (hid_validate.Value == txt_hidden.Value)
                {
                    Guid guid_user = Guid.Empty;
                    SqlCommand cmd = new SqlCommand(@"select userid from aspnet_users where username = @username");
                    cmd.Parameters.AddWithValue("@username", ddl_user.SelectedItem.Text.Trim());
                    SqlDataReader dr = Ou1.GetReaderP(cmd);
                    if (dr.Read())
                    {
                        guid_user = (Guid)dr["userid"];
                    }
                    Ou1.CloseCon();
                    string message = Ou1.chgpwd(guid_user.ToString(), txt_hidden.Value);
                    lbl_msg.Text = message;
                }
                else
                {
                    lbl_msg.Text = "Password doesnot Match";
                }
            }
            catch (Exception)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Invalid Password');", true);
            }
        }
    }
}
