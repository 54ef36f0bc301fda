/*
 * Lists museum requests awaiting offline payment for staff in the admin, user or deo roles, and
 * hands a chosen registration number on through session. A search runs a parameterised query over
 * approved requests with pay_status P or F and pay_mode M, optionally narrowed by registration
 * number and name. The grid's PAY command stores the row's registration number under "sn_reg_no"
 * and redirects.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public partial class offline_payment_museum : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            string[] ar_roles;
            ar_roles = Roles.GetRolesForUser();
            if (Request.IsAuthenticated)
            {
                // A user who is not signed in, or who holds none of these three roles, falls
                // through to the redirect.
                if (Ou1.allow_roles(new string[] { "admin", "user", "deo" }, ar_roles))
                {
                    return;
                }
            }
            Response.Redirect("Error.aspx");
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            try
            {
                string str;
                str = " select row_number() over(order by registration_no)srno,pay_status, pay_mode,";
                str = str + "        registration_no,name,convert(char,slot_date_time,103)visit_date ";
                str = str + " from visitor_request_museum vr";
                str = str + " 	join slot_info_museum si on vr.slot_id=si.slot_id";
                str = str + " 	join payment_details_museum pd on vr.registration_no=pd.regno";
                // The filters below are optional. With both boxes blank, every request meeting
                // these conditions is listed, numbered in registration number order.
                str = str + " where approval <> 0 and pay_status in ('P','F') and pay_mode='M' ";
                

                SqlCommand sq1;
                sq1 = new SqlCommand();

                if (txt_reg_no.Text.Trim() != "")
                {
                    str = str + " and registration_no like @registration_no ";
                    sq1.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }
              
                if ((txt_name.Text.Trim() != ""))
                {
                    str = str + " and name like @name";
                    sq1.Parameters.AddWithValue("@name", "%" + txt_name.Text.Trim() + "%");
                }

                str = str + " order by registration_no ";

                sq1.CommandText = str;
                // The query runs once here for the count and again below to bind the grid.
                int cnt = Ou1.fillGridP(sq1).Tables[0].Rows.Count;
                if (cnt == 0)
                {
                    // The grid and info sections keep their visibility, so results from an earlier
                    // search stay on screen under this message.
                    lbl_msg.Text = "Record not found";                   
                    return;
                }

                grd_visitor_list.DataSource = Ou1.fillGridP(sq1);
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
                GridViewRow row = (GridViewRow)((LinkButton)e.CommandSource).NamingContainer;
                // Cells[1] must hold the registration number, so the grid's column order matters.
                // offline_payment_receipt_museum reads this same session key.
                Session["sn_reg_no"] = row.Cells[1].Text.Trim();

                DropDownList ddl_pay_mode = (DropDownList)row.FindControl("ddl_paymode");

                // Passing false lets the request finish normally instead of ending it at once.
                Response.Redirect("payment_receipt_museum.aspx", false);
            }
        }

    }
}
