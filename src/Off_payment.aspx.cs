/*
 * Restricts the page to signed-in users in the admin, user or deo roles and lets them search
 * visitor requests that are approved, have pay_status P or F and pay_mode M. Optional
 * registration-number and name filters are added as LIKE parameters, and the matches are bound to
 * grd_visitor_list. A PAY command on a grid row stores that row's registration number in
 * Session["sn_reg_no"] and redirects to the receipt or admin payment page, depending on the
 * payment mode picked in the row.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class offline_payment : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
       
        /// <summary>
        /// Runs on every request, postbacks included, so each search or grid command is checked
        /// again; any request that fails falls through to the redirect.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            {
                // Role names the call returns are passed to Ou1.allow_roles with the permitted
                // list.
                string[] s = Roles.GetRolesForUser();
                if (Request.IsAuthenticated == true)
                {
                    if (Ou1.allow_roles(new string[] { "admin","user","deo" }, s))
                    {

                        return;
                    }


                }
                Response.Redirect("Error.aspx");
            }

         }
        
       
        protected void btn_search_Click(object sender, EventArgs e)
        {
            try
            {
                string sSQL = @" select row_number() over(order by registration_no)srno,pay_status, ";
                sSQL = sSQL + " pay_mode,registration_no,name,convert(char,slot_date_time,103)visit_date ";
                sSQL = sSQL + " from visitor_request vr join slot_info si on vr.slot_id=si.slot_id ";
                sSQL = sSQL + " join payment_details pd on vr.registration_no=pd.regno ";
                sSQL = sSQL + " where approval <> 0 and pay_status in ('P','F') and pay_mode='M' ";
                SqlCommand cmd = new SqlCommand();
                // Each filter is wrapped in % wildcards, so entering 12 for the registration
                // number matches any number containing 12.
                if (txt_reg_no.Text.Trim() != "")
                {
                    sSQL = sSQL + " and registration_no like @registration_no ";
                    cmd.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }
                if (txt_name.Text.Trim() != "")
                {
                    sSQL = sSQL + " and name like @name";
                    cmd.Parameters.AddWithValue("@name", "%" + txt_name.Text.Trim() + "%");
                }
                sSQL = sSQL + " order by registration_no ";
                cmd.CommandText = sSQL;
                // An empty result shows the message and returns early, leaving the grid and panels
                // as they were.
                int i = Ou1.fillGridP(cmd).Tables[0].Rows.Count;
                if (i == 0)
                {
                    lbl_msg.Text = "Record not found";
                    return;

                }
                grd_visitor_list.DataSource = Ou1.fillGridP(cmd);
                grd_visitor_list.DataBind();
                lbl_msg.Text = "";
                div_info.Visible = false;
                div_grid.Visible = true;
            }
            catch (Exception)
            {
                lbl_msg.Text = "error";
            }
        }
        protected void grd_visitor_list_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName.Trim() == "PAY")
            {
                // The clicked LinkButton's NamingContainer is the GridViewRow, which gives access
                // to the row's cells and its ddl_paymode dropdown.
                GridViewRow gr = (GridViewRow)((LinkButton)e.CommandSource).NamingContainer;
                Session["sn_reg_no"] = gr.Cells[1].Text.Trim();
                DropDownList ddl_paymode = (DropDownList)gr.FindControl("ddl_paymode");
                if (ddl_paymode.SelectedValue.Trim() == "M")
                {
                    // Passing false keeps the current response from being ended immediately, so
                    // the event handler finishes normally before the redirect is sent.
                    Response.Redirect("payment_receipt.aspx", false);
                }
                else
                    Response.Redirect("payment_admin.aspx", false);
            }
        }
    }
}
