/*
 * Lets a signed-in user in one of the listed roles change their own password. The first load
 * stores a random number in Session sn_rnd and attaches browser script handlers that receive the
 * password boxes, the user name field and the id of a hidden field; the server later reads those
 * hidden fields. Only the old-password handler is also given the session number. On the Change
 * click the server runs its checks in a fixed order and calls chgpwd only if all pass; each failed
 * check writes to lbl_msg and stops.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using code_src;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public class Change_pwd : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected HtmlGenericControl div_chgpwd;
        protected Label lbl_user_name;
        protected HiddenField hid_user;
        protected TextBox txt_old_pwd;
        protected HiddenField txt_old_hidden;
        protected TextBox txt_new_pwd;
        protected HiddenField txt_hidden;
        protected HiddenField hid_pwd_complexity;
        protected TextBox txt_re_pwd;
        protected RequiredFieldValidator Req_txt_re_pwd;
        protected HiddenField hid_validate;
        protected Label lbl_msg;
        protected Button btn_Change;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        RandomNumberGenerator rnd = RandomNumberGenerator.Create();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                String[] roles = Roles.GetRolesForUser();
                if (Ou1.allow_roles(new String[] { "admin","user","jtcp","guide","officer","poi","deo","pao" }, roles))
                {
                    lbl_user_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(User.Identity.Name);
                    hid_user.Value = Microsoft.Security.Application.Encoder.HtmlEncode(User.Identity.Name);
                }
                else
                {
                   // Redirect with false does not end the response, so the random number and
                   // script handlers below are still set up for a user who is sent away.
                   Response.Redirect("Error.aspx",false);
                }

                byte[] rndBytes = new byte[4];
                rnd.GetBytes(rndBytes);
                // Masking with int.MaxValue clears the sign bit, so the stored number is never
                // negative: bytes reading as -5 (0xFFFFFFFB) become 2147483643. A new number
                // replaces the old one on every first load, keeping the session value equal to the
                // one written into the most recently loaded page.
                Session["sn_rnd"] = (BitConverter.ToInt32(rndBytes, 0) & int.MaxValue).ToString();
                String tmpStr = Session["sn_rnd"].ToString();


                // The control ids are hard-coded with the ContentPlaceHolder1_ prefix, so they
                // must match the client ids these controls render with.
                txt_old_pwd.Attributes.Add("onchange", "javascript:PwdEncrypt(this.id,true,'ContentPlaceHolder1_hid_user'," +
                   "'ContentPlaceHolder1_txt_old_hidden','" + tmpStr + "');");

                txt_new_pwd.Attributes.Add("onchange", "javascript:PwdEncrypt(this.id,true,'ContentPlaceHolder1_hid_user'," +
                    "'ContentPlaceHolder1_txt_hidden');");

                txt_re_pwd.Attributes.Add("onchange", "javascript:PwdComplexity(this.id,'ContentPlaceHolder1_hid_pwd_complexity');");

                // The confirmation box goes through the same call shape as the new password,
                // without the session number, so the click handler can compare hid_validate with
                // txt_hidden instead of the raw texts.
                btn_Change.Attributes.Add("onclick", "javascript:PwdEncrypt('ContentPlaceHolder1_txt_re_pwd',true,'ContentPlaceHolder1_hid_user'," +
                    "'ContentPlaceHolder1_hid_validate');");

            }
           
        }

        protected void btn_Change_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                lbl_msg.Text = "Invalid Entry";
                return;
            }

            try
            {
                if (txt_hidden.Value == "")
                {
                    lbl_msg.Text = "Invalid Password";
                    return;
                }

                // Only the exact value POK, set by the complexity handler on the confirmation box,
                // lets the change continue.
                if (hid_pwd_complexity.Value != "POK")
                {
                    lbl_msg.Text = "Password Complexity does not match";
                    return;
                }


                System.Guid UserID = System.Guid.Empty;

                SqlCommand Cmd1 = new SqlCommand("select userid from aspnet_users where username = @username");
                Cmd1.Parameters.AddWithValue("@username", User.Identity.Name);
                // The user id is looked up in aspnet_users by the signed-in name; with no matching
                // row UserID keeps its initial value for the checks below.
                SqlDataReader Reader1 = Ou1.GetReaderP(Cmd1);
                if (Reader1.Read())
                {
                    UserID = (System.Guid)Reader1["userid"];
                }
                Ou1.CloseCon();

                if(Ou1.verify_old_pwd(UserID,txt_hidden.Value))
                {
                    lbl_msg.Text = "New and Old password should not be same";
                    return;
                }
                // The old value is verified with the session number from page load; a missing
                // Session sn_rnd makes ToString throw, which the catch reports as Invalid
                // Password.
                if (!Ou1.verify_user(UserID, txt_old_hidden.Value, Session["sn_rnd"].ToString()))
                {
                    lbl_msg.Text = "Invalid Old Password";
                    return;
                }
                else
                {
                    if (hid_validate.Value == txt_hidden.Value)
                    {
                        // chgpwd takes Session sn_userId, not the UserID read above, and whatever
                        // text it returns is shown as the result.
                        String vls = Ou1.chgpwd(Session["sn_userId"].ToString(), txt_hidden.Value);
                        lbl_msg.Text = vls;
                    }
                    else
                    {
                        lbl_msg.Text = "Password doesnot Match";
                    }

                }
            }
            catch (Exception)
            {
                lbl_msg.Text = "Invalid Password";
            }
        }
     
        
        }
    }
