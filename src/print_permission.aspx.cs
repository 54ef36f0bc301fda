/*
 * Renders the visit permission for the registration number in session key sn_reg_no, then drops
 * the session keys so the permission shows only once. print_page picks a table set from the
 * number's form and reads the booking's status. It writes a refusal note for a rejected booking
 * or, for an approved one, reads its payment status and builds the letter with the matching
 * approve_letter method and cost. A booking still under process gets no letter, and one not found
 * gets an error message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using code_src;

namespace visitor_emanegment
{
    public partial class print_permission : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public utility Ou2 = new utility();
        public tools Ot1 = new tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback or a missing number redirects. With endResponse false, the rest of
            // Page_Load is skipped only because everything else sits inside this if.
            if (!IsPostBack && Session["sn_reg_no"] !=null)
            {
                string[] UserRoles = System.Web.Security.Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    print_page();
                }
                else
                {
                    // print_page does not run here, so the session keys are kept.
                    div_msg.InnerText = "Error with Data";
                }

            }
            else 
            {
                Response.Redirect("RB-Error.aspx", false);
            }
        }

        private void print_page()
        {
            // ** get  details from session

            string registration_number = Session["sn_reg_no"].ToString().Trim();

            string cmdTxt=string.Empty;
            // A 17-character registration number is read from the garden tables when it holds GRD,
            // else from the museum tables; any other length uses the visitor tables.
            string site = registration_number.Length != 17 ? "" : registration_number.Contains("GRD") ? "_garden" : "_museum";
            // For example, a 17-character number without GRD reads slot_info_museum and
            // visitor_request_museum.
            if (registration_number.Length == 17)
            {
              // The time column trims the style-109 time text: the right 15 characters, such as '
              // 9:05:07:123AM', lose ':07:123' to a space, and the ltrim gives '9:05 AM'.
              cmdTxt = " select (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                cmdTxt += " from slot_info" + site + " where slot_id = vr.slot_id)time , ";
                cmdTxt += " (select convert(varchar,slot_date_time,103) from slot_info" + site + " where slot_id = vr.slot_id)date_visit , ";
               
                // approval 'True' maps to Approved, 'False' to Rejected, and anything else, NULL
                // included, to Under process.
                cmdTxt += " name,convert(char,entry_date,106)date,(case when approval='True' then ";
                cmdTxt += " 'Approved' else  (case when approval='False' then 'Rejected' else 'Under process' ";
                cmdTxt += " end)end)status,visitor_no  from visitor_request" + site + " vr  where registration_no = @registration_no ";
            }
            else {
				 cmdTxt = " select (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                cmdTxt += " from slot_info where slot_id = vr.slot_id)time , ";
                cmdTxt += " (select convert(varchar,slot_date_time,103) from slot_info where slot_id = vr.slot_id)date_visit , ";
               
                cmdTxt += " name,convert(char,entry_date,106)date,(case when approval='True' then ";
                cmdTxt += " 'Approved' else  (case when approval='False' then 'Rejected' else 'Under process' ";
                cmdTxt += " end)end)status,visitor_no  from visitor_request vr  where registration_no = @registration_no ";

            }

            SqlCommand cmd = new SqlCommand(cmdTxt);
            cmd.Parameters.AddWithValue("@registration_no", registration_number);
            SqlDataReader dr = Ou1.GetReaderP(cmd);
            string today_status = "";
            string visitor_name = "";
            string visit_date = "";
            string visitor_no = "";
            string date_visit = "";

            if (dr.Read())
            {
                // Encoding leaves 'Approved' and 'Rejected' unchanged, so the comparisons below
                // still match.
                today_status = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["status"]);
                visitor_name = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["name"]);
                visit_date = Microsoft.Security.Application.Encoder.HtmlEncode(((string)dr["date_visit"]));
                // The letter shows one less than the stored visitor_no, so a stored 5 prints as 4.
                visitor_no = Microsoft.Security.Application.Encoder.HtmlEncode(Convert.ToString((int)dr["visitor_no"] - 1));
                date_visit = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["date_visit"]);

                string time1 = Microsoft.Security.Application.Encoder.HtmlEncode((string)dr["time"]);
                string reg_no = Microsoft.Security.Application.Encoder.HtmlEncode(registration_number);
                if (today_status == "Rejected")
                {
                    string result_str = "<span style='color:red'>Regretted</span>";
                    div_permission.InnerHtml = result_str;
                }
                if (today_status == "Approved")
                {
                    // This second query reads the tables of the number's site.
                    string cmdTxt2 = @" select visitor_no,name,email,
	                                     (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' )))
		                                 from slot_info" + site + @" where slot_id = vr.slot_id)time , 
	                                     mob_no,tel_no, 
                                         (select rtrim(convert(char,slot_date_time,103)))date,
                                         isnull(pd.pay_status,'P') pay_status,
                                         isnull(pd.adult,0) adult_person
                                         from visitor_request" + site + @" vr inner join slot_info" + site + @" si 
		                                 on si.slot_id = vr.slot_id 
	                                     left join payment_details" + site + @" pd
	                                     on vr.registration_no=pd.RegNo
                                         where registration_no = @registration_no";

                    SqlCommand cmd2 = new SqlCommand(cmdTxt2);
                    cmd2.Parameters.AddWithValue("@registration_no", registration_number);
                    // This query runs through Ou2 while dr from Ou1 is still being read. Ou2 is
                    // closed right after its one row, and Ou1 at the end.
                    SqlDataReader dr1 = Ou2.GetReaderP(cmd2);
                    string pay_status = "";

                    if (dr1.Read())
                    {
                        // pay_status falls back to 'P' in SQL when no payment row joins, and stays
                        // empty here only if the query finds no row.
                        pay_status = (string)dr1["pay_status"];
                    }

                    Ou2.CloseCon();
                    // Garden numbers get the garden letter and cost, other 17-character numbers
                    // the museum ones, and all remaining lengths the plain approve_letter with
                    // cal_cost.
                    if (site == "_garden")
                    {
                        div_permission.InnerHtml = Ot1.approve_letter_garden(reg_no, visit_date, time1, visitor_name, visitor_no, false, pay_status, Ot1.cal_cost_garden(registration_number));
                    }
                    else if (registration_number.Length == 17)
                    {
                        div_permission.InnerHtml = Ot1.approve_letter_museum(reg_no, visit_date, time1, visitor_name, visitor_no, false, pay_status, Ot1.cal_cost_museum(registration_number));
                    }
                    else
                    {
                        div_permission.InnerHtml = Ot1.approve_letter(reg_no, visit_date, time1, visitor_name, visitor_no, false, pay_status, Ot1.cal_cost(registration_number));
                    }
                }
            }
            else 
            {
                // A number with no visitor row gets only this message, and the letter area stays
                // empty.
                div_msg.InnerText = "Error with Data";
            }

            Ou1.CloseCon();

            // These keys are cleared on every run of print_page, whether or not a row was found,
            // so a reload goes to RB-Error.aspx.
            Session["sn_rnd_permission"] = null;
            Session["sn_reg_no"] = null;
            Session["sn_dob"] = null;

        }
    }
}
