/*
 * Shows a slot-wise report for one chosen day. The submit button runs bindgridview, which uses the
 * visit-type list to pick the museum or the other slot tables, queries every slot in that day with
 * its approved request and visitor counts, and binds the rows to grd_mellelia. As each row is
 * bound, div_grid_RowDataBound adds its two counts to running totals held in ViewState and writes
 * them into the footer labels, so bindgridview must clear those totals before each binding.
 * Page_Load sends anyone who is not authenticated or not in an allowed role to Error.aspx and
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
    public partial class mellelia_MIS : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {

            String[] roles = System.Web.Security.Roles.GetRolesForUser();
            if (Request.IsAuthenticated == false || Ou1.allow_roles(new String[] {"admin", "user", "jtcp"}, roles) == false)
            {
                // Redirect without a second argument ends the response, so a refused request never
                // reaches the cache headers below.
                Response.Redirect("Error.aspx");
            }

            // An expiry in the past plus no-cache and no-store keeps browsers and proxies from
            // reusing a stored copy of the report.
            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
        }
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            bindgridview();
        }
        protected void lnk_vst_req_Click(object sender, EventArgs e)
        {
        }

        public void bindgridview()
        {
            try
            {
                string strslotdatefrm = Ot1.getddmmyy(txt_visit_date.Text.Trim());
                // One day is added to get an exclusive upper bound: the query keeps slots from the
                // start value up to, but not including, the same time next day, so a midnight
                // start covers exactly that calendar day.
                DateTime dt_date_frm = (Convert.ToDateTime(strslotdatefrm)).AddDays(1);
                SqlCommand cmd = new SqlCommand();

                string str = string.Empty;
                if (ddl_visit_type.SelectedValue == "M")
                {
                    // Style 109 ends in hh:mi:ss:mmmAM. The right 15 characters keep that tail
                    // plus the space before it, and stuff swaps the 7 characters :ss:mmm for a
                    // space, so 10:30:00:000AM becomes 10:30 AM. cnt_total_requested sums
                    // visitor_no and cnt_requested counts rows, both over approved requests only.
                    str = " select ROW_NUMBER()over(order by si.slot_date_time)as srno, (stuff( right( convert( varchar(26),  ";
                    str += " slot_date_time, 109 ),15 ), 7, 7, ' ' ))slot_nm,isnull((select sum(visitor_no) from visitor_request_museum ";
                    // slot_id_type tags each slot id with _M or _R to show which slot table it
                    // came from.
                    str += " where approval='True' and slot_id = si.slot_id),0)cnt_total_requested,slot_id,(convert(varchar,slot_id)+'_M')slot_id_type,";
                    str += " isnull((select count(visitor_no) from visitor_request_museum where approval='True' and slot_id = si.slot_id ),0)cnt_requested ";
                    str += " from slot_info_museum si where slot_date_time >= @slot_date_timefrm and slot_date_time < @slot_date_time_upto ";
                    str += " order by si.slot_date_time ";
                }
                else
                {
                    str = " select ROW_NUMBER()over(order by si.slot_date_time)as srno, (stuff( right( convert( varchar(26), ";
                    str += " slot_date_time, 109 ),15 ), 7, 7, ' ' ))slot_nm,isnull((select sum(visitor_no) from visitor_request ";
                    str += " where approval='True' and slot_id = si.slot_id),0)cnt_total_requested,slot_id,(convert(varchar,slot_id)+'_R')slot_id_type, ";
                    str += " isnull((select count(visitor_no) from visitor_request where approval='True' and slot_id = si.slot_id ),0)cnt_requested ";
                    str += " from slot_info si where slot_date_time >= @slot_date_timefrm and slot_date_time < @slot_date_time_upto ";
                    str += " order by si.slot_date_time ";
                }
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
                    // The footer totals are rebuilt from zero during DataBind, and leftover values
                    // from an earlier search would otherwise be added to them.
                    ViewState.Remove("vw_cnt"); ViewState.Remove("vw_cnt_acc");
                    grd_mellelia.DataSource = Ou1.fillGridP(cmd);
                    grd_mellelia.DataBind();
                    div_grid.Visible = true;
                    div_info.Visible = false;
                    lbl_msg.Text = "";
                    spn_lbl.InnerText = "Slot Wise Report for " + txt_visit_date.Text;
                }

            }
            catch (Exception on)
            {
                // Any failure, such as a date the conversion cannot read, only sets this message;
                // the grid and panels keep their earlier visibility.
                lbl_msg.Text = "error with data";
            }

        }

        protected void div_grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            try
            {
                int cnnt = 0;
                int cntacc = 0;
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    // The totals are kept in ViewState between rows; bindgridview clears them
                    // before each binding.
                    if (ViewState["vw_cnt"] != null)
                    {
                        cnnt = Convert.ToInt32(ViewState["vw_cnt"].ToString());
                    }
                    if (ViewState["vw_cnt_acc"] != null)
                    {
                        cntacc = Convert.ToInt32(ViewState["vw_cnt_acc"].ToString());
                    }
                    // Example: rows with 2 and then 3 approved requests leave vw_cnt at 2 and then
                    // 5; cnt_total_requested is summed the same way into vw_cnt_acc.
                    cnnt += Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "cnt_requested"));
                    cntacc += Convert.ToInt32(DataBinder.Eval(e.Row.DataItem, "cnt_total_requested"));
                    ViewState["vw_cnt"] = cnnt.ToString();
                    ViewState["vw_cnt_acc"] = cntacc.ToString();

                }
                // GridView binds the footer after every data row, so the totals here are complete;
                // they are HTML-encoded before they go into the labels.
                if (e.Row.RowType == DataControlRowType.Footer)
                {
                    Label lblcnt = (Label)e.Row.FindControl("lbl_cnt_requested");
                    Label lblcntacc = (Label)e.Row.FindControl("lbl_cnt_requested_total");
                    lblcnt.Text = Encoder.HtmlEncode(ViewState["vw_cnt"].ToString());
                    lblcntacc.Text = Encoder.HtmlEncode(ViewState["vw_cnt_acc"].ToString());

                }

            }
            catch (Exception on)
            {
                lbl_msg.Text = "error with data";
            }
        }

      
    }
}
