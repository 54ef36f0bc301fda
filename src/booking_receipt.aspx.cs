/*
 * Shows a receipt for the booking whose registration number is held in Session sn_reg_no.
 * Page_Load sends unauthenticated requests to an error page and otherwise calls bind_data.
 * bind_data picks one of three table sets from the number's length and content, fills the name,
 * slot date, payment mode and head-count labels from the first matching row, then asks the
 * matching cost method for the amount. Any exception inside bind_data ends in one error message on
 * lbl_msg.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using code_src;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public class booking_receipt : System.Web.UI.Page
    {
        protected Label lbl_reg_no;
        protected Label lbl_visitor_name;
        protected Label lbl_visit_date;
        protected Label lbl_pay_mode;
        protected Label lbl_visitor_no;
        protected Image Image1;
        protected Label lbl_amount;
        protected Label lbl_msg;

        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request.IsAuthenticated)
                {
                    if (Session["sn_reg_no"] == null)
                    {
                        // Redirect with false does not end the request, so bind_data still runs;
                        // with the session value null its first ToString throws and the catch
                        // shows the error text.
                        Response.Redirect("RB-Error.aspx", false);
                    }
                    bind_data();
                }
                else
                {
                    Response.Redirect("RB-Error.aspx", false);
                }
            }
        }
        public void bind_data()
        {
            try
            {
                String sql = string.Empty;
                // The same length and GRD test is repeated before the cost call, so the query and
                // the cost method always come from the same group: 17 characters containing GRD
                // use the garden tables, 17 without GRD the museum tables, and any other length
                // the base tables.
                if(Session["sn_reg_no"].ToString().Trim().Length==17)
                {
                    if (Session["sn_reg_no"].ToString().Trim().Contains("GRD"))
                    {
                       // All three queries return the same columns; date joins the slot date in
                       // style 103 (dd/mm/yyyy) with the last seven characters of style 100, such
                       // as 10:30AM or a space-led 9:30AM.
                       sql = "select pmi.pay_mode_name,vr.name,\r\n\t\t                                    CONVERT(VARCHAR(10), si.slot_date_time, 103) + ' ' + RIGHT(CONVERT(VARCHAR, si.slot_date_time, 100), 7) date,\r\n\t\t                                    pd.adult,pd.children,\r\n\t\t                                    (pd.adult+pd.children)total \r\n                                    from payment_details_garden pd\r\n\t                                     inner join visitor_request_garden vr on pd.RegNo=vr.registration_no \r\n\t                                     inner join slot_info_garden si on vr.slot_id=si.slot_id\r\n\t                                     inner join pay_mode_info pmi on pd.pay_mode=pmi.pay_mode_code \r\n                                    where regno = @regno";
                    }
                    else
                    {
                        sql = "select pmi.pay_mode_name,vr.name,\r\n\t\t                                    CONVERT(VARCHAR(10), si.slot_date_time, 103) + ' ' + RIGHT(CONVERT(VARCHAR, si.slot_date_time, 100), 7) date,\r\n\t\t                                    pd.adult,pd.children,\r\n\t\t                                    (pd.adult+pd.children)total \r\n                                    from payment_details_museum pd\r\n\t                                     inner join visitor_request_museum vr on pd.RegNo=vr.registration_no \r\n\t                                     inner join slot_info_museum si on vr.slot_id=si.slot_id\r\n\t                                     inner join pay_mode_info pmi on pd.pay_mode=pmi.pay_mode_code \r\n                                    where regno = @regno";
                    }
                }
                else
                {
                     sql = "select pmi.pay_mode_name,vr.name,\r\n\t\t                                    CONVERT(VARCHAR(10), si.slot_date_time, 103) + ' ' + RIGHT(CONVERT(VARCHAR, si.slot_date_time, 100), 7) date,\r\n\t\t                                    pd.adult,pd.children,\r\n\t\t                                    (pd.adult+pd.children)total \r\n                                    from payment_details pd\r\n\t                                     inner join visitor_request vr on pd.RegNo=vr.registration_no \r\n\t                                     inner join slot_info si on vr.slot_id=si.slot_id\r\n\t                                     inner join pay_mode_info pmi on pd.pay_mode=pmi.pay_mode_code \r\n                                    where regno = @regno";
                }
                SqlCommand Cmd1 = new SqlCommand(sql);
                // The trimmed registration number is bound as a parameter in every branch, so no
                // query text is built from session data.
                Cmd1.Parameters.AddWithValue("@regno", Session["sn_reg_no"].ToString().Trim());
                SqlDataReader Reader1 = Ou1.GetReaderP(Cmd1);
                // Only the first row is read; with no row the labels stay empty, but the amount
                // below is still computed.
                if (Reader1.Read())
                {
                    lbl_reg_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode(Session["sn_reg_no"].ToString());
                    // The casts expect name, date and pay_mode_name to be non-null strings and
                    // adult and children to be ints; a NULL or another type throws and lands in
                    // the catch.
                    lbl_visitor_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)Reader1["name"]);
                    lbl_visit_date.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)Reader1["date"]);
                    int adult=(int)Reader1["adult"];
                    int children = (int)Reader1["children"];
                    string adultname = string.Empty;
                    string childrenname = string.Empty;
                    // Worked example: adult 2 and children 1 give "2Adults 1child"; adult 1 and
                    // children 0 give "1Adult " with a trailing space, since childrenname stays
                    // empty when there are no children.
                    if(adult>1)
                    {
                        adultname = adult.ToString() + "Adults";
                    }
                    else
                    {
                        adultname = adult.ToString() + "Adult";
                    }
                    if (children > 1)
                    {
                        childrenname = children.ToString() + "children";
                    }
                    else
                        if (children  == 1)
                    {
                        childrenname = children.ToString() + "child";
                    }
                    lbl_pay_mode.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)Reader1["pay_mode_name"]);
                    lbl_visitor_no.Text = adultname + " " + childrenname;
                   
                }
                Ou1.CloseCon();
                if (Session["sn_reg_no"].ToString().Trim().Length == 17)
                {
                    if (Session["sn_reg_no"].ToString().Trim().Contains("GRD"))
                    {
                        // The cost methods take only the trimmed registration number, and the
                        // result is shown through ToString with no formatting.
                        lbl_amount.Text = Ot1.cal_cost_garden(Session["sn_reg_no"].ToString().Trim()).ToString();
                    }
                    else
                    {
                        lbl_amount.Text = Ot1.cal_cost_museum(Session["sn_reg_no"].ToString().Trim()).ToString();
                    }
                }
                else
                {
                    lbl_amount.Text = Ot1.cal_cost(Session["sn_reg_no"].ToString().Trim()).ToString();
                }
               
            }
            catch(Exception)
            {
                // One message covers a missing session value, a failed query and a failed cast
                // alike.
                lbl_msg.Text ="Error Occured while Binding Data";
            }
        }
    }
}
