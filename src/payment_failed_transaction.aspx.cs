/*
 * Admin-only page for completing card payments by hand on the non-museum tables. The search looks
 * for an approved request (approval <> 0) whose payment row has mode 'M' and status 'P' or 'F'.
 * When one is found, the search panel hides and the submit panel shows. Submit builds an approved
 * response string from the entered RRN and runs proc_offline_payment with visit_type 1, action
 * "00", mode "C" and the typed amount.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Security;

using code_src;

namespace visitor_emanegment
{
    public partial class payment_failed_transaction : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, including postbacks. Redirect without false ends the response
            // at once, so the handlers never run for other roles.
            String[] assignedrole = Roles.GetRolesForUser();
            if (Ou1.allow_roles(new String[] { "admin" }, assignedrole))
            { }
            else
            {
                Response.Redirect("Error.aspx");
            }
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the row count of this result is used, as a yes/no check on whether the
                // registration qualifies.
                String qry = " select row_number() over(order by registration_no)srno,pay_status, ";
                qry += " pay_mode,registration_no,name,convert(char,slot_date_time,103)visit_date ";
                qry += " from visitor_request vr join slot_info si on vr.slot_id=si.slot_id ";
                qry += " join payment_details pd on vr.registration_no=pd.regno ";
                qry += " where approval <> 0 and pay_status in ('P','F') and pay_mode='M' ";

                SqlCommand cmd = new SqlCommand();
                if (txt_reg_no.Text.Trim() != "")
                {
                    // No wildcards are added, so LIKE acts as an exact match unless the typed text
                    // contains % or _.
                    qry += " and registration_no like @registration_no ";
                    cmd.Parameters.AddWithValue("@registration_no", txt_reg_no.Text.Trim());
                }
                cmd.CommandText = qry;

                Int32 total = Ou1.fillGridP(cmd).Tables[0].Rows.Count;
                if (total == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_search.Visible = true;
                    div_submit.Visible = false;
                    lbl_reg_no.Text = "";
                    return;
                }
                div_search.Visible = false;
                div_submit.Visible = true;
                // lbl_reg_no carries the registration to btn_submit_Click. An empty search box
                // that finds any qualifying row still shows the submit panel, with an empty label.
                lbl_reg_no.Text = txt_reg_no.Text.Trim();
            }
            catch (Exception)
            {
                lbl_msg.Text = "error";
            }
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "proc_offline_payment";

                // For RRN 4711 this gives "RC=00&RRN=4711&MSG=APPROVED", the same keys the receipt
                // page's payment method checks for.
                String res = "RC=00&RRN=" + txt_rrn.Text.Trim() + "&MSG=APPROVED";
                cmd.Parameters.AddWithValue("@responseCode", res);
                cmd.Parameters.AddWithValue("@payment_action", "00");
                cmd.Parameters.AddWithValue("@visit_type", 1);
                cmd.Parameters.AddWithValue("@p_RegNo", lbl_reg_no.Text.Trim());
                // The amount is passed as the typed text, so turning it into a number is left to
                // the procedure.
                cmd.Parameters.AddWithValue("@p_amount_received", txt_amount.Text.Trim());
                cmd.Parameters.AddWithValue("@p_pay_mode", "C");
                Boolean resu = Ou1.ExecuteSP("proc_offline_payment", cmd);
                if (resu)
                {
                    div_search.Visible = true;
                    div_submit.Visible = true;
                    lbl_msg.Text = "Payment Success.";
                }
                else
                {
                    lbl_msg.Text = "Error Occured while payment";
                }

            }
            catch (Exception)
            {
                lbl_msg.Text = "error";
            }

        }
    }
}
