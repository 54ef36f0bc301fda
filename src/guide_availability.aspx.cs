/*
 * Lets a signed-in guide mark the upcoming slot dates on which they are available. The page finds
 * the guide's registration number from the member's provider key, then lists the distinct future
 * active slot dates not yet saved for that guide. The update button sends each ticked date to a
 * stored procedure and rebinds the grid, so saved dates drop out of the list. Paging also rebinds
 * from the database.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.SqlClient;
using code_src;
using System.Data;
using Microsoft.Security.Application;

namespace visitor_emanegment
{
    public class guide_availability : System.Web.UI.Page
    {
        protected Label lbl_msg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_data;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spn_reg_no;
        protected Label lbl_reg_no;
        protected Button btn_update;
        protected GridView grd_available_dates;

        #region Declarations
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string[] role = Roles.GetRolesForUser();

                if (Request.IsAuthenticated)
                {
                    // Only the guide role is accepted; any other signed-in user, like an anonymous
                    // one, is sent to Error.aspx.
                    if (Ou1.allow_roles(new string[] { "guide" }, role))
                    {
                        bind_grid();
                        return;
                    }
                    else
                    {
                        Response.Redirect("Error.aspx");
                    }
                }
                else
                {
                    Response.Redirect("Error.aspx");
                }
            }
        }

        /// <summary>
        /// Runs on first load, after an update and on paging, so the grid is rebuilt from the
        /// database each time.
        /// </summary>
        private void bind_grid()
        {
            string reg_no = "";
            // The member's provider key is what links the signed-in user to their guide_info row.
            string user_id = Membership.GetUser().ProviderUserKey.ToString();

            string strsql = " select reg_no from guide_info where userid = @user_id ";
            SqlCommand cmd = new SqlCommand(strsql);
            cmd.Parameters.AddWithValue("@user_id", user_id);
            SqlDataReader dr = Ou1.GetReaderP(cmd);

            if (dr.Read())
            {
                reg_no = (string)dr["reg_no"];

                lbl_reg_no.Text = Encoder.HtmlEncode(reg_no);
                spn_reg_no.Visible = true;
            }
            else
            {
                // With no guide_info row, the page shows the message, hides the data panel and
                // stops before the date query runs.
                lbl_msg.Text = "No Dates available";
                div_data.Visible = false;
                return;
            }

            Ou1.CloseCon();

            // Style 103 turns each slot time into dd/mm/yyyy text, EXCEPT removes the dates
            // already saved in guide_availablity for this guide, and ROW_NUMBER numbers what
            // remains. For example, two future slot days A and B with A already saved leave one
            // row: srno 1, date B.
            string strsql1 = " select ROW_NUMBER()over(order by date)as srno, * from ";
            strsql1 += " ((select distinct convert(char,slot_date_time,103)date from slot_info ";
            strsql1 += " where slot_date_time > GETDATE() and ActiveIdle='True') ";
            strsql1 += " except(select convert(char,visit_date,103) from guide_availablity where guide_reg_no = @reg_no))tbl order by date ";

            SqlCommand cmd1 = new SqlCommand();
            cmd1.CommandText = strsql1;
            cmd1.Parameters.AddWithValue("@reg_no", reg_no);

            // The query runs once here to count rows and again below to fill the grid.
            int cnt = Ou1.fillGridP(cmd1).Tables[0].Rows.Count;

            if (cnt == 0)
            {
                lbl_msg.Text = "No Dates available";
                grd_available_dates.DataSource = null;
                grd_available_dates.DataBind();
                div_data.Visible = false;
                return;
            }

            grd_available_dates.DataSource = Ou1.fillGridP(cmd1);
            grd_available_dates.DataBind();
        }

        protected void btn_update_Click(object sender, EventArgs e)
        {
            bool flg = false;

            // GridView.Rows holds only the rows of the page being shown, so ticks on other grid
            // pages are not seen.
            for (int i = 0; i < grd_available_dates.Rows.Count; i++)
            {
                CheckBox ChkBoxVerified = (CheckBox)grd_available_dates.Rows[i].Cells[0].FindControl("chkVerified");
                Label lbl = (Label)grd_available_dates.Rows[i].Cells[0].FindControl("lbl_dt");

                if (ChkBoxVerified != null && ChkBoxVerified.Checked)
                {
                    SqlCommand cmd = new SqlCommand();
                    // The label holds the dd/mm/yyyy text from the query, which is converted by
                    // Ot1.getddmmyy before being sent as @date.
                    string date = Ot1.getddmmyy(lbl.Text.Trim());

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@registration_no", lbl_reg_no.Text);
                    cmd.Parameters.AddWithValue("@date", date);

                    // flg is overwritten for each ticked row, so the message reflects the last
                    // call. With no ticked rows, it stays false and the select-rows prompt is
                    // shown.
                    flg = Ou1.ExecuteSP("SP_available_update", cmd);
                }
            }

            if (flg != false)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Updated successfully !!!');", true);
                bind_grid();
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Please select some rows some to update');", true);
            }
        }

        /// <summary>
        /// Rebinding queries the database again for the new page index.
        /// </summary>
        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            grd_available_dates.PageIndex = e.NewPageIndex;
            bind_grid();
        }
    }
}
