/*
 * Lists the guides available on one chosen day, with their contact details and grade, in
 * grd_mellelia. The submit handler queries guide_availablity rows whose visit_date falls in that
 * day, joined to guide_info, and binds them when any exist; otherwise it shows a not-found
 * message. Page_Load admits only authenticated users who pass allow_roles for admin or user and
 * marks the response uncacheable.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;
using System.Data.SqlClient;
using Microsoft.Security.Application;

namespace visitor_emanegment
{
    public partial class mellelia_guide_availability : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {

            String[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Request.IsAuthenticated == false || Ou1.allow_roles(new String[] {"admin", "user"}, roles) == false)
            {
                Response.Redirect("Error.aspx", true);
            }

            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
        }
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            try
            {
                string strslotdatefrm = Ot1.getddmmyy(txt_visit_date.Text.Trim());
                // Adding one day gives an exclusive upper bound, so availability anywhere within
                // the chosen day matches.
                DateTime dt_date_frm = (Convert.ToDateTime(strslotdatefrm)).AddDays(1);
                SqlCommand cmd = new SqlCommand();
                // The address joins address1, address2 and the district and state names looked up
                // by code. Under SQL Server's default null handling, any missing part makes the
                // whole address NULL. A null grade shows as N.A., and srno numbers the rows in
                // grade order.
                string str = " select ROW_NUMBER()over(order by grade)as srno, ";
                str += " Name,address1+' '+address2 + ' '+(select district_name from ";
                str += " district_info where district_code=gi.District) +' '+ ";
                str += " (select state_name from state_info where state_code=gi.State) address, ";
                str += " mob_no,tel_no,email,isnull(grade,'N.A.')grade ";
                str += " from guide_availablity ga join guide_info gi on guide_reg_no=reg_no ";
                str += " where visit_date >= @slot_date_timefrm and visit_date < @slot_date_time_upto order by grade ";
                cmd.Parameters.AddWithValue("@slot_date_timefrm", strslotdatefrm);
                cmd.Parameters.AddWithValue("@slot_date_time_upto", dt_date_frm);
                cmd.CommandText = str;

                int cnt = Ou1.fillGridP(cmd).Tables[0].Rows.Count;
                if (cnt == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                }
                else
                {
                    grd_mellelia.DataSource = Ou1.fillGridP(cmd);
                    grd_mellelia.DataBind();
                    div_grid.Visible = true;
                    div_info.Visible = false;
                    lbl_msg.Text = "";
                    spn_lbl.InnerText = "Guide Availability Report for " + txt_visit_date.Text;
                }

            }
            catch (Exception on)
            {
                // Any failure, such as an unreadable date, sets only this message and leaves the
                // grid's visibility as it was.
                lbl_msg.Text = "error with data";
            }
        }
    }
}
