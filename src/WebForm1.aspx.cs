/*
 * Adds the visit slots for a single date to one of three slot sets: LANSAVIA, museum or garden. A
 * submit takes the first filled date box and uses its verify method to check that no slot exists
 * on that date yet. It then calls the matching insert stored procedure fifteen times, once per
 * half-hour slot. Access is limited to the user and admin roles.
 */
namespace visitor_emanegment
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using code_src;

    public partial class WebForm1 : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public utility Ou2 = new utility();
        public tools Ot1 = new tools();

        /// <summary>
        /// Checks roles by identity name on every request; a user outside both roles is redirected
        /// to Error.aspx.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string[] roleNames = Roles.GetRolesForUser(User.Identity.Name);
            if (Ou1.allow_roles(new string[] { "user", "admin" }, roleNames) == true)
            { }
            else
            {
                Response.Redirect("Error.aspx");
            }
        }

        /// <summary>
        /// Returns true when slot_info has any slot on the entered date. Style 103 gives dd/mm/yyyy
        /// in char(30), whose trailing spaces SQL Server ignores in the = comparison, so the box
        /// text must use that same form to match.
        /// </summary>
        private bool verify_date()
        {
            bool flag = false;
            string str = " select distinct(convert(char,slot_date_time,103))dates ";
            str = str + "  from slot_info where convert(char,slot_date_time,103) = @slot_date_time ";
            SqlCommand cmd = new SqlCommand(str);
            cmd.Parameters.AddWithValue("@slot_date_time", txt_visit_date.Text.Trim());

            SqlDataReader dr = Ou1.GetReaderP(cmd);
            if (dr.Read())
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Same check against slot_info_museum, using the museum box.
        /// </summary>
        private bool verify_date_museum()
        {
            bool flag = false;
            string str = " select distinct(convert(char,slot_date_time,103))dates ";
            str = str + "  from slot_info_museum where convert(char,slot_date_time,103) = @slot_date_time ";
            SqlCommand cmd = new SqlCommand(str);
            cmd.Parameters.AddWithValue("@slot_date_time", txt_visit_date_museum.Text.Trim());

            SqlDataReader dr = Ou1.GetReaderP(cmd);
            if (dr.Read())
            {
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// Same check against slot_info_garden, using the garden box.
        /// </summary>
        private bool verify_date_garden()
        {
            bool flag = false;
            string str = " select distinct(convert(char,slot_date_time,103))dates ";
            str = str + "  from slot_info_garden where convert(char,slot_date_time,103) = @slot_date_time ";
            SqlCommand cmd = new SqlCommand(str);
            cmd.Parameters.AddWithValue("@slot_date_time", txt_visit_date_garden.Text.Trim());
            SqlDataReader dr = Ou1.GetReaderP(cmd);
            if (dr.Read())
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Validators must pass, and at least one date box must be filled.
        /// </summary>
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                lbl_msg.Text = "Invalid Input";
                return;
            }
            // Only the first filled date box is processed, in the order LANSAVIA, museum, garden;
            // the others are ignored on that submit.
            if ((txt_visit_date.Text.Trim() == "") && (txt_visit_date_museum.Text.Trim() == "") && (txt_visit_date_garden.Text.Trim() == ""))
            {
                lbl_msg.Text = "Please select date";
                return;
            }
            #region
            if (txt_visit_date.Text.Trim() != "")
            {
                if (verify_date() == true)
                {
                    lbl_msg.Text = "LANSAVIA Date already added";
                    return;
                }
                DateTime dt;
                // Convert.ToDateTime throws on text it can't parse, and nothing here catches it.
                // The half hour is added before each insert, so the fifteen slots run from 09:00
                // to 16:00 (08:30 + 15 × 0.5 h).
                dt = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date.Text) + " 08:30");
                for (int ctr = 0; ctr < 15; ctr++)
                {
                    dt = dt.AddHours(.5);
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@date", dt);
                    // CloseCon runs before every ExecuteSP, including the first, which follows the
                    // reader opened by verify_date.
                    Ou1.CloseCon();
                    bool st = Ou1.ExecuteSP("SP_date_insert", cmd);
                    // The message is overwritten on each pass, so it reports only the fifteenth
                    // insert's outcome.
                    if (st == true)
                    { lbl_msg.Text = "LANSAVIA Visiting Date added sucessfully"; }
                    else
                    {
                        lbl_msg.Text = "error occured while submitting data";
                    }
                }
            }
            #endregion
            else
            {
                // Reached only when the LANSAVIA box is empty; uses the same fifteen-slot pattern
                // with the museum procedure.
                if (txt_visit_date_museum.Text.Trim() != "")
                {
                    if (verify_date_museum() == true)
                    {
                        lbl_msg.Text = "Museum Date already added";
                        return;
                    }
                    DateTime dt;
                    dt = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date_museum.Text) + " 08:30");
                    for (int ctr = 0; ctr < 15; ctr++)
                    {
                        dt = dt.AddHours(.5);
                        SqlCommand cmd = new SqlCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@date", dt);
                        Ou1.CloseCon();
                        bool st = Ou1.ExecuteSP("SP_date_insert_museum", cmd);
                        if (st == true)
                        { lbl_msg.Text = "Museum Visiting Date added sucessfully"; }
                        else
                        {
                            lbl_msg.Text = "error occured while submitting data";
                        }
                    }
                }
                else
                {
                    // Garden branch, reached only when both other boxes are empty.
                    if (txt_visit_date_garden.Text.Trim() != "")
                    {
                        if (verify_date_garden() == true)
                        {
                            lbl_msg.Text = "Garden Date already added";
                            return;
                        }
                        DateTime dt;
                        dt = Convert.ToDateTime(Ot1.getddmmyy(txt_visit_date_garden.Text) + " 08:30");
                        for (int ctr = 0; ctr < 15; ctr++)
                        {
                            dt = dt.AddHours(.5);
                            SqlCommand cmd = new SqlCommand();
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddWithValue("@date", dt);
                            Ou1.CloseCon();
                            bool st = Ou1.ExecuteSP("SP_date_insert_garden", cmd);
                            if (st == true)
                            { lbl_msg.Text = "Garden Visiting Date added sucessfully"; }
                            else
                            {
                                lbl_msg.Text = "error occured while submitting data";
                            }
                        }
                    }
                }
            }
        }
    }
}
