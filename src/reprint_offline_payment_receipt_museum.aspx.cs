/*
 * Lets an authenticated admin, user or deo search museum visit requests whose offline payment
 * succeeded and reopen their receipt. A search builds a parameterised query from the optional
 * registration-number and name boxes, fills the grid, and swaps the info panel for the grid. A
 * grid link then stores the chosen registration number in session and opens the receipt page in a
 * new window.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using code_src;

using System.Security.Cryptography;
using System.Web.Configuration;
using System.Net.NetworkInformation;

namespace visitor_emanegment
{
    public partial class reprint_offline_payment_receipt_museum : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new utility();
        public code_src.tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // The role check runs only on the first request; postbacks to this page are not
            // checked again here.
            if (!(IsPostBack))
            {                
                String[] rolename = Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    if (!Ou1.allow_roles(new String[] { "admin", "user", "deo" }, rolename))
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
        protected void btn_search_Click(object sender, EventArgs e)
        {

            try
            {
                // srno numbers the result rows 1, 2, 3 in registration-number order, matching the
                // final ORDER BY.
                String str_select = " select row_number() over(order by registration_no)srno,pay_status, ";
                str_select += " pay_mode,registration_no,name,convert(char,slot_date_time,103)visit_date ";
                str_select += " from visitor_request_museum vr join slot_info_museum si on vr.slot_id=si.slot_id ";
                str_select += " join payment_details_museum pd on vr.registration_no=pd.regno ";
                // Only approved requests with pay_status 'S' and pay_mode 'M' are listed, whatever
                // the search boxes hold.
                str_select += " where approval <> 0 and pay_status = 'S' and pay_mode='M' ";
                
                SqlCommand cmd_parameter = new SqlCommand();
                // Each box adds its filter only when non-blank, so with both blank every matching
                // row comes back; the text is wrapped in % so "12" matches any registration number
                // containing 12.
                if (txt_reg_no.Text.Trim() != "")
                {
                    str_select += " and registration_no like @registration_no ";
                    cmd_parameter.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");

                }

                if (txt_name.Text.Trim() != "")
                {
                    str_select = str_select + " and name like @name";
                    cmd_parameter.Parameters.AddWithValue("@name", "%" + txt_name.Text.Trim() + "%");
                }
                

                str_select = str_select + " order by registration_no ";

                cmd_parameter.CommandText = str_select;

                Int32 int_no_of_rec = Ou1.fillGridP(cmd_parameter).Tables[0].Rows.Count;
                // With zero rows only the message changes; the grid and the panels stay as they
                // were.
                if (int_no_of_rec == 0)
                {

                    lbl_msg.Text = "Record not found";

                }
                else
                {

                    grd_visitor_list.DataSource = Ou1.fillGridP(cmd_parameter);
                    grd_visitor_list.DataBind();
                    lbl_msg.Text = "";
                    div_info.Visible = false;
                    div_grid.Visible = true;

                }


            }
            catch (Exception Ex)
            {

                lbl_msg.Text = "error";

            }

        }

        protected void lnk_RePrint_Click(object sender, EventArgs e)
        {
            var lnkRePrint = ((LinkButton)sender);            
            // The session entry is written even for a blank argument, but the window opens only
            // for a non-blank one, and its URL carries no query string.
            Session["sn_reg_no"] = lnkRePrint.CommandArgument.ToString().Trim();
            if (lnkRePrint.CommandArgument.ToString().Trim() != "")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "OfflineReceipt", "window.open('offline_payment_receipt_museum.aspx','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50');", true);
            }            
        }

    }
}
