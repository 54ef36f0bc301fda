/*
 * A user control that holds the visitor's own details and one name box for each accompanying
 * person, placed on the visitor_details pages as uc_details. On the first load the page calls
 * bind_data, which fills the state and identity-document lists, the districts of the selected
 * state and the name rows. A change of state rebinds the districts. The submit button hands
 * control back to the page's save, which calls check once the validators pass and, when check
 * returns an empty string, calls add_params to put every field on the insert command.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    /// <summary>
    /// The visitor's details form of the visitor-details pages (visitor_details.cs): the lists,
    /// the district list following the state, one name box per accompanying person (at most 10),
    /// and the details as parameters of the request insert procedures.
    /// </summary>
    public class visitor_details_form : System.Web.UI.UserControl
    {
        public TextBox txt_name, txt_dob, txt_passport, txt_id_no, txt_address1, txt_address2;
        public TextBox txt_email, txt_mob_no, txt_tel_no, txt_veh_no;
        public RadioButtonList rd_nationality, rd_visiting_option;
        public DropDownList ddl_id_type, ddl_state, ddl_district;
        /// <summary>
        /// This row holds rd_visiting_option. It is hidden on the garden and museum pages, whose
        /// save sends G or M instead of the visitor's choice.
        /// </summary>
        public HtmlTableRow tr_visiting_option;
        public RequiredFieldValidator Req_txt_email;
        public Repeater rpt_names;
        public Label lbl_msg;
        /// <summary>
        /// Ou1 runs the list-binding queries, and Ot1 reshapes the typed date of birth before it is
        /// parsed.
        /// </summary>
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        /// <summary>First showing: persons accompanying persons, the visiting choice (main visit only), e-mail required or not.</summary>
        public void bind_data(int persons, bool visiting_option, bool email_required)
        {
            Ou1.bindddl("select state_code,state_name from state_info order by state_name", ddl_state, "state_code", "state_name");
            // The placeholder is inserted after binding so that it comes first and is selected by
            // default, so the bind_district call on the next line queries with state_code XX.
            ddl_state.Items.Insert(0, new ListItem("--Select--", "XX"));
            bind_district();
            Ou1.bindddl("select id_code,id_name from id_info order by id_name", ddl_id_type, "id_code", "id_name");
            ddl_id_type.Items.Insert(0, new ListItem("--None--", "XX"));
            // The number of rows is clamped to 0..10, for example -3 gives no rows, 4 gives items
            // 1..4 and 12 gives items 1..10.
            rpt_names.DataSource = Enumerable.Range(1, Math.Min(Math.Max(persons, 0), 10));
            rpt_names.DataBind();
            tr_visiting_option.Visible = visiting_option;
            // The page passes !staff here, so only citizens must give an e-mail address.
            Req_txt_email.Enabled = email_required;
        }

        private void bind_district()
        {
            bind_district(Ou1, ddl_state, ddl_district);
        }

        /// <summary>The districts of the state chosen in ddl_state (also guide_registration.aspx).</summary>
        internal static void bind_district(code_src.utility Ou1, DropDownList ddl_state, DropDownList ddl_district)
        {
            SqlCommand cmd = new SqlCommand("select district_code,district_name from district_info where state_code=@state_code order by district_name");
            cmd.Parameters.AddWithValue("@state_code", ddl_state.SelectedValue.Trim());
            Ou1.bindddlP(cmd, ddl_district, "district_code", "district_name");
            // The placeholder is added after binding, so it stays first even when the state has no
            // districts.
            ddl_district.Items.Insert(0, new ListItem("--Select--", "XXX"));
        }

        /// <summary>
        /// Any exception from the district query is reduced to a fixed message in lbl_msg.
        /// </summary>
        protected void ddl_state_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bind_district();
            }
            catch (Exception)
            {
                lbl_msg.Text = "Error occured while binding districts";
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            ((visitor_details)Page).save();
        }

        /// <summary>The checks the validators cannot make; an empty string when the details may be saved.</summary>
        public string check()
        {
            DateTime dob;
            // An unparseable date stops here, so the Convert.ToDateTime call in add_params does
            // not throw later.
            if (!DateTime.TryParse(Ot1.getddmmyy(txt_dob.Text.Trim()), out dob)) return "Invalid date of birth";
            // A leader who turns 15 today passes, because AddYears(15) equals Today and is not
            // greater; a leader who turns 15 tomorrow fails.
            if (dob.AddYears(15) > DateTime.Today) return "Age Limit of Leader is older than 15 years";
            // Any nationality other than I, including no selection at all, requires a passport
            // number.
            if (rd_nationality.SelectedValue != "I" && txt_passport.Text.Trim() == "") return "Enter the passport number of a foreign visitor";
            // A document number is required only when a document type other than --None-- is
            // chosen.
            if (ddl_id_type.SelectedValue != "XX" && txt_id_no.Text.Trim() == "") return "Enter the number of the identity document";
            return "";
        }

        /// <summary>Adds the details to the parameters of proc_visitor_request_insert(_garden|_museum).</summary>
        public void add_params(SqlCommand cmd)
        {
            cmd.Parameters.AddWithValue("@p_name", txt_name.Text.Trim());
            cmd.Parameters.AddWithValue("@p_dob", Convert.ToDateTime(Ot1.getddmmyy(txt_dob.Text.Trim())));
            cmd.Parameters.AddWithValue("@p_nationality", rd_nationality.SelectedValue);
            // Indian visitors send an empty passport number even if one was typed.
            cmd.Parameters.AddWithValue("@p_passport_no", rd_nationality.SelectedValue == "I" ? "" : txt_passport.Text.Trim());
            cmd.Parameters.AddWithValue("@p_id_type", ddl_id_type.SelectedValue);
            cmd.Parameters.AddWithValue("@p_id_no", ddl_id_type.SelectedValue == "XX" ? "" : txt_id_no.Text.Trim());
            cmd.Parameters.AddWithValue("@p_address1", txt_address1.Text.Trim());
            cmd.Parameters.AddWithValue("@p_address2", txt_address2.Text.Trim());
            cmd.Parameters.AddWithValue("@p_state", ddl_state.SelectedValue);
            cmd.Parameters.AddWithValue("@p_district", ddl_district.SelectedValue);
            cmd.Parameters.AddWithValue("@p_email", txt_email.Text.Trim());
            cmd.Parameters.AddWithValue("@p_mob_no", txt_mob_no.Text.Trim());
            cmd.Parameters.AddWithValue("@p_tel_no", txt_tel_no.Text.Trim());
            cmd.Parameters.AddWithValue("@p_veh_no", txt_veh_no.Text.Trim());
            // The loop adds @p_name1 to @p_nameN in row order, so there are at most ten of these
            // parameters, and with zero rows none is added.
            foreach (RepeaterItem item in rpt_names.Items)
            {
                cmd.Parameters.AddWithValue("@p_name" + (item.ItemIndex + 1), ((TextBox)item.FindControl("txt_pname")).Text.Trim());
            }
        }
    }
}
