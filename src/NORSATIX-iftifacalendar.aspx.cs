/*
 * Looks up a visitor by the reg_no query string and forwards the result to the visitor portal as a
 * form POST. Page_Load calls GetData, which returns rows only for an approved registration whose
 * payment status is S, D or T and whose slot falls on today's date. No rows posts the marker
 * Invalid_reg_no; otherwise the first row's details are posted as one delimited string. Both
 * outcomes go to the URL held in the visitor_portal_url app setting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Web;
using AjaxControlToolkit;

namespace visitor_emanegment
{
    public partial class visitor_info2 : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();

        protected void Page_Load(object sender, EventArgs e)
        {


            // When reg_no is absent, no lookup or redirect happens and the page renders as usual.
            if (HttpContext.Current.Request.QueryString["reg_no"] != null)
            {

                string PostData = HttpContext.Current.Request.QueryString["reg_no"]; ;
                DataSet dataSet = GetData(PostData);

                DataTable dataTable1 = dataSet.Tables[0];
                int VisitorCount = dataSet.Tables[0].Rows.Count;

                NameValueCollection param = new NameValueCollection();
                // An empty first table means the number is unknown, unapproved, unpaid or booked
                // for another day, and every one of these cases posts the same marker.
                if (VisitorCount == 0)
                {
                    param.Add("data", "Invalid_reg_no");
                    HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["visitor_portal_url"], param);
                }
                else
                {
                    // Each field comes from the first row only; this branch runs only when at
                    // least one row exists, so FirstOrDefault does not fall back to its default
                    // here.
                    var v_name = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["name"])
                        .FirstOrDefault();
                    var v_nationality = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["nationality"])
                        .FirstOrDefault();
                    var v_add1 = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["address1"])
                        .FirstOrDefault();
                    var v_add2 = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["address2"])
                        .FirstOrDefault();
                    var v_state = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["state"])
                        .FirstOrDefault();
                    var v_passport_no = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["passport_no"])
                        .FirstOrDefault();
                    var v_tel_no = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (string)dr["tel_no"])
                        .FirstOrDefault();
                    var v_mob_no = dataTable1.Rows
                         .Cast<DataRow>()
                         .Select(dr => (string)dr["mob_no"])
                         .FirstOrDefault();
                    var v_email = dataTable1.Rows
                         .Cast<DataRow>()
                         .Select(dr => (string)dr["email"])
                         .FirstOrDefault();
                    // The posted number is one less than the stored visitor_no, so a stored 5 is
                    // sent as "4".
                    var v_visitor_no = dataTable1.Rows
                        .Cast<DataRow>()
                        .Select(dr => (int)dr["visitor_no"] - 1)
                        .FirstOrDefault();

                    String data_v_no = v_visitor_no.ToString();
                    // Each value is HTML-encoded on its own and joined with ",~" in a fixed order:
                    // name, nationality, address1, address2, state, passport_no, tel_no, mob_no,
                    // email, then the visitor number. A value's position in the string is what
                    // identifies it.
                    param.Add("data", WebUtility.HtmlEncode(v_name) + ",~" + WebUtility.HtmlEncode(v_nationality) + ",~" + WebUtility.HtmlEncode(v_add1) + ",~"  + WebUtility.HtmlEncode(v_add2) + ",~" + WebUtility.HtmlEncode(v_state) + ",~" + WebUtility.HtmlEncode(v_passport_no) + ",~" + WebUtility.HtmlEncode(v_tel_no) + ",~" + WebUtility.HtmlEncode(v_mob_no) + ",~" + WebUtility.HtmlEncode(v_email) + ",~"  + WebUtility.HtmlEncode(data_v_no));
                    HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["visitor_portal_url"], param);
                }
            }
        }

        public DataSet GetData(string registration_no)
        {
            System.Data.SqlClient.SqlCommand objCommand = new System.Data.SqlClient.SqlCommand();
            objCommand.Parameters.AddWithValue("@registration_no", registration_no);

            // The join matches visitor_request.registration_no to payment_details.RegNo. Style 103
            // renders dates as dd/mm/yyyy, so comparing the char forms matches any slot on the
            // server's current date, whatever its time of day.
            string strQuery = @" select * from visitor_request vr join payment_details pd
            on vr.registration_no=pd.RegNo
            where approval='true' and pd.pay_status in('S','D','T') and registration_no = @registration_no
            and slot_id in (select slot_id from slot_info 
            where convert(char,slot_date_time,103) = convert(char,getdate(),103)) ";


            objCommand.CommandText = strQuery;
            DataSet da = new DataSet();
            // Page_Load reads only Tables[0] of this set, and CloseCon is called straight after
            // the fill.
            da = Ou1.fillGridP(objCommand);
            Ou1.CloseCon();
            return da;
        }

    }
}
