/*
 * Lists visit requests whose slot falls within a date range, for the admin and user roles.
 * btn_Submit_Click checks page validation and calls bind_grid. bind_grid picks one of two queries
 * by visit type, adds the date bounds and an optional payment-mode filter, and binds the rows to
 * GridView1. Only requests with pay_status S, D or T, or with pay_mode 'M', are included. Each
 * response is marked as not cacheable.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public class mellelia_status : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected ScriptManager SM1;
        protected HtmlGenericControl div_info;
        protected HtmlTable tbl_search;
        protected TextBox txt_doa_frm;
        protected System.Web.UI.WebControls.Image cal_Image1;
        protected AjaxControlToolkit.CalendarExtender calendarButtonExtender;
        protected RequiredFieldValidator Req_txt_doa_frm;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected RegularExpressionValidator REV_txt_doa_frm;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender3;
        protected TextBox txt_doa_to;
        protected System.Web.UI.WebControls.Image cal_Image4;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender3;
        protected RequiredFieldValidator Req_txt_doa_to;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
        protected RegularExpressionValidator Reg_txt_doa_to;
        protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender4;
        protected DropDownList ddlPayMode;
        protected DropDownList ddl_visit_type;
        protected Button btn_Submit;
        protected HtmlGenericControl div_grid;
        protected GridView GridView1;
        protected Label lbl_msg;

        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            string[] Roles = System.Web.Security.Roles.GetRolesForUser();

            if (Request.IsAuthenticated)
            {
                // The allowed branch does nothing. Signed-in users outside admin and user, and
                // unauthenticated requests, are redirected to Error.aspx.
                if (Ou1.allow_roles(new string[] { "admin", "user" }, Roles))
                {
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

            // A past expiry, no-cache and no-store together make the browser fetch the page again
            // instead of showing a stored copy.
            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
        }

        private void bind_grid()
        {
            try
            {
                string strsql = string.Empty;

                // "M" selects the museum tables and any other value the plain ones. Both queries
                // return the same columns.
                if (ddl_visit_type.SelectedValue =="M")
                {
                    // srno numbers the rows by slot_date_time, the same order the final ORDER BY
                    // applies. approval_status holds HTML: 'True' gives green Approved, 'False'
                    // red Regretted, and any other value, NULL included, blue Under Process.
                    strsql = @"
                    select ROW_NUMBER()over(order by si.slot_date_time)as srno, registration_no,name,
                    (isnull(address1,'')+ ' ' +isnull(address2,''))address,
                    isnull((select UserName from aspnet_Users where USERID = pd.registered_by),'')registered_by,
                    (case when pd.pay_mode = 'E' then 'Electronic' else 'Manual' end)pay_mode ,
                    convert(char,visitor_no)Noofvisitor, (select rtrim(convert(char,slot_date_time,103))+ 
                    ' ('+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))+')' 
                    from slot_info_museum where slot_id = vr.slot_id)slot_info, 
                    (case when pd.pay_status in ('S','D','T')  then 'Paid' else 'Due'end) paystatus,
                    (case when approval='True' then '<span style=''color:green''>Approved</span>' 
                    else (case when approval='False' then '<span style=''color:red''>Regretted</span>' 
                    else '<span style=''color:blue''>Under Process</span>' end) end) 
                    approval_status from visitor_request_museum vr join slot_info_museum si
                    on si.slot_id = vr.slot_id 
                    join payment_details_museum pd on pd.RegNo=vr.registration_no
                    where 
                    slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to and 
                    (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M'))
                     ";
                }
                else
                {
                    strsql = @"  select ROW_NUMBER()over(order by si.slot_date_time)as srno, registration_no,name,
                    (isnull(address1,'')+ ' ' +isnull(address2,''))address,
                    isnull((select UserName from aspnet_Users where USERID = pd.registered_by),'')registered_by,
                    (case when pd.pay_mode = 'E' then 'Electronic' else 'Manual' end)pay_mode ,
                    convert(char,visitor_no)Noofvisitor, (select rtrim(convert(char,slot_date_time,103))+ 
                    ' ('+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))+')' 
                    from slot_info where slot_id = vr.slot_id)slot_info, 
                    (case when pd.pay_status in ('S','D','T')  then 'Paid' else 'Due'end) paystatus,
                    (case when approval='True' then '<span style=''color:green''>Approved</span>' 
                    else (case when approval='False' then '<span style=''color:red''>Regretted</span>' 
                    else '<span style=''color:blue''>Under Process</span>' end) end) 
                    approval_status from visitor_request vr join slot_info si
                    on si.slot_id = vr.slot_id 
                    join payment_details pd on pd.RegNo=vr.registration_no
                    where 
                    slot_date_time >= @slot_date_time_frm and slot_date_time < @slot_date_time_to and 
                    (pd.pay_status in ('S','D','T') or pd.pay_mode in ('M'))
                     ";
                }

                       


                SqlCommand cmd1 = new SqlCommand();
                // The range is half-open. The to-date goes through Convert.ToDateTime and gets one
                // day added as an exclusive bound. So "from day D to day E" takes slots from D
                // 00:00 up to, but not including, (E+1) 00:00, which covers all of day E.
                cmd1.Parameters.AddWithValue("@slot_date_time_frm", Ot1.getddmmyy(txt_doa_frm.Text.Trim()));
                cmd1.Parameters.AddWithValue("@slot_date_time_to", Convert.ToDateTime(Ot1.getddmmyy(txt_doa_to.Text.Trim())).AddDays(1));
                // "0" means all payment modes. Any other value adds a pay_mode condition, which
                // must be appended before the ORDER BY that follows.
                if (ddlPayMode.SelectedValue.Trim() != "0")
                {
                    strsql += " and pay_mode = @pay_mode ";
                    cmd1.Parameters.AddWithValue("@pay_mode", ddlPayMode.SelectedValue.Trim());
                }
                strsql += " order by si.slot_date_time";
                cmd1.CommandText = strsql;

                // The query runs once for the count and again as the grid source. With no rows,
                // the grid container is hidden.
                int recCount = Ou1.fillGridP(cmd1).Tables[0].Rows.Count;

                if (recCount == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                }
                else
                {
                    GridView1.DataSource = Ou1.fillGridP(cmd1);
                    GridView1.DataBind();

                    div_grid.Visible = true;
                }
            }
            catch (Exception)
            {            
                // Any exception, including a to-date that Convert.ToDateTime can't parse, shows a
                // generic message and leaves div_grid as it was.
                lbl_msg.Text = "error";
            }
        }
        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // The required and format validators on both date boxes must pass before any query
            // runs.
            if (Page.IsValid)
            {
                bind_grid();
            }
            else
            {
                lbl_msg.Text = "Invalid Input";
            }
        }
    }
}
