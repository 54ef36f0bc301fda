/*
 * Registers a guide without sign-in. Page_Load fills the state and district lists and wires the
 * browser scripts that hash the password, rate its complexity and hash the retyped copy. On
 * submit, hidden fields filled by those scripts are checked in turn: a hash is present, the
 * complexity is "POK", and both hashes are equal. The form then goes to the stored procedure. The
 * first row of its first result set supplies the registration number, which is passed on in the
 * session before the redirect.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using code_src;

namespace visitor_emanegment
{
    /// <summary>
    /// Guide registration, open without signing in: the guide's staff account (the password hashed in the
    /// browser by PwdEncrypt and checked by PwdComplexity, as on Change_pwd.aspx) and the guide_info details
    /// that guide_availability.aspx and mellelia_guide_availability.aspx read, made in one step by
    /// proc_guide_registration; the new number goes to guide_confirmation.aspx in Session["sn_reg_no_guide"].
    /// </summary>
    public class guide_registration : System.Web.UI.Page
    {
        protected TextBox txt_user;
        protected TextBox txt_pwd;
        protected HiddenField hid_pwd;
        protected TextBox txt_re_pwd;
        protected HiddenField hid_pwd_complexity;
        protected HiddenField hid_validate;
        protected TextBox txt_name;
        protected TextBox txt_address1;
        protected TextBox txt_address2;
        protected DropDownList ddl_state;
        protected DropDownList ddl_district;
        protected TextBox txt_mob_no;
        protected TextBox txt_tel_no;
        protected TextBox txt_email;
        protected Button btn_submit;
        protected Label lbl_msg;

        public utility Ou1 = new utility();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The "XX" item is inserted at index 0 as the placeholder before any state is
                // chosen.
                Ou1.bindddl("select state_code,state_name from state_info order by state_name", ddl_state, "state_code", "state_name");
                ddl_state.Items.Insert(0, new ListItem("--Select--", "XX"));
                // The same call runs on each state change, so the district list is rebuilt from
                // the state currently selected.
                visitor_details_form.bind_district(Ou1, ddl_state, ddl_district);
                // Unlike sign-in, PwdEncrypt gets no random value here, so hid_pwd receives the
                // plain password hash that the procedure stores.
                txt_pwd.Attributes.Add("onchange", "javascript:PwdEncrypt(this.id,true,'" + txt_user.ClientID + "','" + hid_pwd.ClientID + "');");
                // PwdComplexity writes its verdict into hid_pwd_complexity, and the submit handler
                // accepts only "POK".
                txt_re_pwd.Attributes.Add("onchange", "javascript:PwdComplexity(this.id,'" + hid_pwd_complexity.ClientID + "');");
                // On submit, the retyped password is hashed into hid_validate. Equal hashes mean
                // both boxes held the same password.
                btn_submit.Attributes.Add("onclick", "javascript:PwdEncrypt('" + txt_re_pwd.ClientID + "',true,'" + txt_user.ClientID + "','" + hid_validate.ClientID + "');");
            }
        }

        protected void ddl_state_SelectedIndexChanged(object sender, EventArgs e)
        {
            visitor_details_form.bind_district(Ou1, ddl_state, ddl_district);
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                lbl_msg.Text = "Invalid Entry";
                return;
            }
            // An empty hid_pwd means the password box's script never ran.
            if (hid_pwd.Value == "")
            {
                lbl_msg.Text = "Invalid Password";
                return;
            }
            if (hid_pwd_complexity.Value != "POK")
            {
                lbl_msg.Text = "Password Complexity does not match";
                return;
            }
            // Hashes are compared rather than passwords, since only the hashes are posted in the
            // hidden fields.
            if (hid_validate.Value != hid_pwd.Value)
            {
                lbl_msg.Text = "Password doesnot Match";
                return;
            }
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@p_user_name", txt_user.Text.Trim());
                cmd.Parameters.AddWithValue("@p_password", hid_pwd.Value);
                cmd.Parameters.AddWithValue("@p_name", txt_name.Text.Trim());
                cmd.Parameters.AddWithValue("@p_address1", txt_address1.Text.Trim());
                cmd.Parameters.AddWithValue("@p_address2", txt_address2.Text.Trim());
                cmd.Parameters.AddWithValue("@p_state", ddl_state.SelectedValue);
                cmd.Parameters.AddWithValue("@p_district", ddl_district.SelectedValue);
                cmd.Parameters.AddWithValue("@p_mob_no", txt_mob_no.Text.Trim());
                cmd.Parameters.AddWithValue("@p_tel_no", txt_tel_no.Text.Trim());
                cmd.Parameters.AddWithValue("@p_email", txt_email.Text.Trim());
                // The user account and the guide details are created in the one procedure call.
                // The code expects a reg_no column in the first row of the first result set.
                DataSet ds = Ou1.ExeDataSetSP("proc_guide_registration", cmd);
                Session["sn_reg_no_guide"] = ds.Tables[0].Rows[0]["reg_no"].ToString();
                // Passing false lets the request finish without aborting the thread, and the
                // registration number is already in the session for the confirmation page.
                Response.Redirect("guide_confirmation.aspx", false);
            }
            catch (SqlException ex)
            {
                // A SqlException, such as one the procedure raises, is shown to the user
                // HTML-encoded because the Label writes its text unencoded. Other exception types
                // are not caught here.
                lbl_msg.Text = Microsoft.Security.Application.Encoder.HtmlEncode(ex.Message);
            }
        }
    }
}
