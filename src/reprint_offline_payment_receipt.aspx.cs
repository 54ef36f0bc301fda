/*
 * Lets the admin, user or deo roles find general visit requests that were paid offline and reopen
 * their receipt. The search lists approved requests with pay_status S and pay_mode M, joined to
 * their slot and payment rows. It filters by substrings of the registration number and name when
 * those are entered. The reprint link puts its command argument in session sn_reg_no and opens
 * offline_payment_receipt.aspx in a popup window.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using code_src;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public class reprint_offline_payment_receipt : System.Web.UI.Page
    {
        protected ScriptManager SM1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_info;
        protected TextBox txt_reg_no;
        protected RegularExpressionValidator Reg_txt_reg_no;
        protected AjaxControlToolkit.ValidatorCalloutExtender Val_txt_Paddress1;
        protected TextBox txt_name;
        protected RegularExpressionValidator Req_txt_name;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected Button btn_search;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_grid;
        protected GridView grd_visitor_list;
        protected Label lbl_msg;

        #region Declaration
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
                    // Any of the three roles may use the page; other signed-in users, like
                    // anonymous ones, go to Error.aspx.
                    if (Ou1.allow_roles(new string[] { "admin", "user", "deo" }, role))
                    {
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

        protected void btn_search_Click(object sender, EventArgs e)
        {
            try
            {
                // Style 103 gives visit_date as dd/mm/yyyy text, and srno numbers the rows in
                // registration-number order. Filters are appended after the base WHERE clause.
                string strsql = " select row_number() over(order by registration_no)srno,pay_status, " +
                                " pay_mode,registration_no,name,convert(char,slot_date_time,103)visit_date " +
                                " from visitor_request vr join slot_info si on vr.slot_id=si.slot_id " +
                                " join payment_details pd on vr.registration_no=pd.regno " +
                                " where approval <> 0 and pay_status = 'S' and pay_mode='M' ";

                SqlCommand cmd = new SqlCommand();

                // Both filters are optional; with both boxes blank, every matching offline payment
                // is listed.
                if (txt_reg_no.Text.Trim() != "")
                {
                    strsql += " and registration_no like @registration_no ";
                    // The value is wrapped in % for a contains match, so a % or _ typed by the
                    // user also acts as a wildcard.
                    cmd.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }

                if (txt_name.Text.Trim() != "")
                {
                    strsql += " and name like @name";
                    cmd.Parameters.AddWithValue("@name", "%" + txt_name.Text.Trim() + "%");
                }

                strsql += " order by registration_no ";

                cmd.CommandText = strsql;
                // The query runs once to count rows and again to fill the grid.
                int cnt = Ou1.fillGridP(cmd).Tables[0].Rows.Count;

                if (cnt == 0)
                {
                    // Only the message changes here; the grid and panels keep whatever the
                    // previous search showed.
                    lbl_msg.Text = "Record not found";
                }
                else
                {
                    grd_visitor_list.DataSource = Ou1.fillGridP(cmd);
                    grd_visitor_list.DataBind();

                    lbl_msg.Text = "";
                    div_info.Visible = false;
                    div_grid.Visible = true;
                }

            }
            catch (Exception ex)
            {
                // Any failure in building or running the search leaves only this message.
                lbl_msg.Text = "error";
            }
        }

        protected void lnk_RePrint_Click(object sender, EventArgs e)
        {
            LinkButton lnkbtn = (LinkButton)sender;

            // The session value is set before the empty check, so even an empty argument
            // overwrites it.
            Session["sn_reg_no"] = lnkbtn.CommandArgument.ToString().Trim();

            if (lnkbtn.CommandArgument.ToString().Trim() != "")
            {
                // The popup opens only for a non-empty registration number.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "OfflineReceipt", "window.open('offline_payment_receipt.aspx','new','width=700,height=600,location=no,menubar=no,status=no,toolbar=yes,scrollbars=yes,resizable=yes,left=600,top=50');", true);
            }
            
        }

    }
}
