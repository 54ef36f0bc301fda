using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;

namespace visitor_emanegment
{
    /// <summary>
    /// The visitor-details step of a booking (rb-visit*.aspx for citizens, norsatix-visit_admin.aspx
    /// and rb-visit_admin_*.aspx for staff): reads the booking the booking page left in the session
    /// (sn_slot, sn_grp_type, sn_person, sn_adult, sn_children; citizens' garden and museum keys end
    /// in _garden/_museum), creates the request and its payment row through
    /// proc_visitor_request_insert(site), puts the new number in Session["sn_reg_no"] and goes on.
    /// </summary>
    public class visitor_details : System.Web.UI.Page
    {
        protected visitor_details_form uc_details;
        public code_src.utility Ou1 = new code_src.utility();
        private string site, next_page, away_page;
        private bool staff;
        private static readonly string[] keys = { "sn_slot", "sn_grp_type", "sn_person", "sn_adult", "sn_children" };

        /// <summary>site: "", "_garden" or "_museum"; next_page: payment or confirmation; away_page: where a request without the booking goes.</summary>
        protected visitor_details(string site, bool staff, string next_page, string away_page)
        {
            this.site = site;
            this.staff = staff;
            this.next_page = next_page;
            this.away_page = away_page;
        }

        private string key(string name)
        {
            return staff ? name : name + site;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack && allowed())
                {
                    uc_details.bind_data(Convert.ToInt32(Session[key("sn_person")]), site == "", !staff);
                }
            }
            catch (Exception)
            {
                uc_details.lbl_msg.Text = "Error occured while binding data";
            }
        }

        /// <summary>Citizens need their ticket, staff a booking role, and both the booking in the session; otherwise redirects.</summary>
        private bool allowed()
        {
            bool ok = staff ? Ou1.allow_roles(new string[] { "user", "officer", "admin", "poi" }, Roles.GetRolesForUser())
                            : Request.IsAuthenticated;
            foreach (string k in keys)
            {
                ok = ok && Session[key(k)] != null;
            }
            if (!ok)
            {
                Response.Redirect(away_page, false);
            }
            return ok;
        }

        public void save()
        {
            try
            {
                if (!allowed()) return;
                if (!IsValid)
                {
                    uc_details.lbl_msg.Text = "Invalid Input";
                    return;
                }
                string msg = uc_details.check();
                if (msg != "")
                {
                    uc_details.lbl_msg.Text = msg;
                    return;
                }
                SqlCommand cmd = new SqlCommand();
                cmd.Parameters.AddWithValue("@p_slot_id", Convert.ToInt32(Session[key("sn_slot")].ToString()));
                cmd.Parameters.AddWithValue("@p_adult", Convert.ToInt32(Session[key("sn_adult")].ToString()));
                cmd.Parameters.AddWithValue("@p_children", Convert.ToInt32(Session[key("sn_children")].ToString()));
                cmd.Parameters.AddWithValue("@p_grp_type", Session[key("sn_grp_type")].ToString());
                cmd.Parameters.AddWithValue("@p_visting_option", site == "_garden" ? "G" : site == "_museum" ? "M" : uc_details.rd_visiting_option.SelectedValue);
                uc_details.add_params(cmd);
                if (staff)
                {
                    cmd.Parameters.AddWithValue("@p_registered_by", (Guid)Membership.GetUser().ProviderUserKey);
                }
                DataSet ds = Ou1.ExeDataSetSP("proc_visitor_request_insert" + site, cmd);
                Session["sn_reg_no"] = ds.Tables[0].Rows[0]["registration_no"].ToString().Trim();
                foreach (string k in keys)
                {
                    Session.Remove(key(k));
                }
                Response.Redirect(next_page, false);
            }
            catch (SqlException ex)
            {
                uc_details.lbl_msg.Text = Microsoft.Security.Application.Encoder.HtmlEncode(ex.Message);
            }
            catch (Exception)
            {
                uc_details.lbl_msg.Text = "Error occured while saving the request";
            }
        }
    }
}
