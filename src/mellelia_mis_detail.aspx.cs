/*
 * Lists the visitors booked into one slot and, on demand, shows one visitor's full record in a
 * modal popup. Page_Load reads the slot from the query string and calls bindgridview. bindgridview
 * lists approved requests that have a payment row for that slot, then sets the report header from
 * the slot's date and time. lnk_name_Click is raised by a LinkButton whose CommandName holds a
 * registration number. It loads that record, fills the popup labels, picks the photo and document
 * sources, and shows the popup. A type of "M", or a 17-character registration number, switches the
 * queries to the _museum tables; anything else uses the plain ones.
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
    public class mellelia_mis_detail : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected ScriptManager SM1;
        protected AjaxControlToolkit.ModalPopupExtender mdl_info;
        protected Panel pnl_info;
        protected HtmlTable Table1;
        protected Label lbl_reg_no;
        protected System.Web.UI.WebControls.Image img_photo;
        protected Label lbl_name;
        protected Label lbl_dob;
        protected Label lbl_address1;
        protected Label lbl_address2;
        protected Label lbl_address3;
        protected Label lbl_nation;
        protected HtmlTableRow tr_passport;
        protected Label lbl_passport;
        protected Label lbl_mob_nos;
        protected Label lbl_email;
        protected Label lbl_vehicle_no;
        protected Label lbl_visiting_area;
        protected HtmlTableRow tr_acc;
        protected Label lbl_acc;
        protected System.Web.UI.WebControls.Image img_tmp;
        protected HyperLink lnk_doc;
        protected Button btnShowPopup;
        protected Button btn_cancel1;
        protected Button btn_ok;
        protected HtmlGenericControl div_acc;
        protected Label lbl_msg;
        protected Label lbl_header;
        protected GridView grd_mellelia;

        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            string[] Roles = System.Web.Security.Roles.GetRolesForUser();

            if (Request.IsAuthenticated)
            {
                // Only the admin, user and jtcp roles get the report. Any other signed-in user
                // goes to Error.aspx, as does an unauthenticated request.
                if (Ou1.allow_roles(new string[] { "admin", "user", "jtcp" }, Roles))
                {
                    // This runs on every request, postbacks included, so the grid is bound again
                    // before a link's click handler fires.
                    try
                    {
                        // slot_id joins the slot number and the list type with an underscore:
                        // "42_M" gives slot 42 and type "M". A missing value, no underscore or a
                        // non-numeric first part throws, and the catch below shows "error with
                        // data".
                        string[] sl_data = Request.QueryString["slot_id"].Split('_');
                        bindgridview(Convert.ToInt32(sl_data[0]), sl_data[1]);
                    }
                    catch (Exception)
                    {
                        lbl_msg.Text = "error with data";
                    }            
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
        protected void lnk_name_Click(object sender, EventArgs e)
        {
            LinkButton lnk_btn = (LinkButton)sender;
            string strsql = string.Empty;
            strsql = " select name,address1,address2,replace(replace(email,'@','[at]'),'.','[dot]')email, passport_no,isnull(convert(char,dob,103),'')dob, ";
            strsql += " (select state_name from state_info where state_code=state)state, ";
            // Appends each non-empty name2 to name10 to name1 with commas. For example, name1 "A",
            // name2 "B" and the rest empty give "A,B". The result decides whether the
            // accompanying-persons row is shown.
            strsql += " name1 + (case when name2 <> '' then ','+name2 else '' end) ";
            strsql += " +(case when name3 <> '' then ','+name3 else '' end) ";
            strsql += " +(case when name4 <> '' then ','+name4 else '' end) ";
            strsql += " +(case when name5 <> '' then ','+name5 else '' end) ";
            strsql += " +(case when name6 <> '' then ','+name6 else '' end) ";
            strsql += " +(case when name7 <> '' then ','+name7 else '' end) ";
            strsql += " +(case when name8 <> '' then ','+name8 else '' end) ";
            strsql += " +(case when name9 <> '' then ','+name9 else '' end) ";
            strsql += " +(case when name10 <> '' then ','+name10 else '' end) accompanied_person, ";
            strsql += " (select district_name from district_info where district_code=district)district, ";
            // Contact is the mobile number alone, or "mobile,telephone" when a telephone number is
            // stored.
            strsql += " (case when tel_no='' then mob_no else (mob_no  + ',' + tel_no) end)contact, ";
            // status_code falls back to 'N' when the identity table has no row for this
            // registration. 'N' later selects file lookups on disk instead of the handler URLs.
            strsql += " isnull((select status_code from visitor_identity" + (lnk_btn.CommandName.Trim().Length == 17 ? "_museum" : "") + " where reg_no=registration_no),'N')status_code, ";
            strsql += " (case when nationality = 'I' then 'Indian' else 'Foreigner' end)nation,veh_no, ";
            strsql += " (case when visting_option='B' then 'Both' else ";
            strsql += " (case when visting_option='G' then 'Garden' else 'museum' end)end)options ";
            
            // A registration number exactly 17 characters long after trimming is read from
            // visitor_request_museum. The same length test picks the identity table above, so the
            // two tests must stay in step.
            if (lnk_btn.CommandName.Trim().Length == 17)
            {
                strsql += " from visitor_request_museum where registration_no = @registration_no ";
            }
            else
            {
                strsql += " from visitor_request where registration_no = @registration_no ";
            }
            

            SqlCommand cmd1 = new SqlCommand(strsql);
            cmd1.Parameters.AddWithValue("@registration_no", lnk_btn.CommandName.Trim());
            Ou1.CloseCon();
            SqlDataReader MyReader = Ou1.GetReaderP(cmd1);
            string status = string.Empty;

            // At most one row is expected. If none comes back, status stays empty, so the branch
            // below shows the blank photo and hides the document link, while the labels keep
            // whatever they held before.
            while (MyReader.Read())
            {
                lbl_reg_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode(lnk_btn.CommandName.Trim());
                lbl_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["name"]);
                lbl_address1.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["address1"]);
                lbl_address2.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["address2"]);
                lbl_address3.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["district"] + " " + (string)MyReader["state"]);
                lbl_mob_nos.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["contact"]);
                lbl_email.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["email"]);
                lbl_vehicle_no.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["veh_no"]);
                lbl_visiting_area.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["options"]);
                lbl_nation.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["nation"]);
                lbl_dob.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["dob"]);
                status = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["status_code"]);

                // Clearing lbl_acc when no names were joined stops text from an earlier record
                // carrying over into this popup.
                if (MyReader["accompanied_person"].ToString().Trim() != "")
                {
                    lbl_acc.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["accompanied_person"]);
                    tr_acc.Visible = true;
                }
                else
                {
                    lbl_acc.Text = "";
                    tr_acc.Visible = false;
                }

                // nation is already "Indian" or "Foreigner" from the query, so the passport row
                // appears only for foreigners.
                if (((string)MyReader["nation"]) != "Indian")
                {
                    tr_passport.Visible = true;
                    lbl_passport.Text = Microsoft.Security.Application.Encoder.HtmlEncode((string)MyReader["passport_no"]);
                }
                else
                {
                    tr_passport.Visible = false;
                }
            }
            Ou1.CloseCon();

            // With status 'N', the photo and PDF are looked up as <reg_no>.jpg and <reg_no>.pdf
            // under ~/writereaddata. A missing photo falls back to the blank image, and a missing
            // PDF hides the link.
            if (status.Trim() == "N")
            {
                string filePath = Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg");
                string tmpPath = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg";
                string errorImgPath = "~/images/blank_photo.jpg";
                if (System.IO.File.Exists(filePath))
                {
                    
                    img_photo.ImageUrl = tmpPath;
                }
                else
                {
                    img_photo.ImageUrl = errorImgPath;
                }

                if (System.IO.File.Exists(Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".pdf")))
                {
                    lnk_doc.NavigateUrl = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".pdf";
                    lnk_doc.Visible = true;
                }
                else
                {
                    lnk_doc.Visible = false;
                }
            }
            else
            {
                // Otherwise status 2 or 3 means a photo and 1 or 3 means a document, so 3 gives
                // both. The registration number goes through Session["Sn_RegNo"] rather than the
                // URL.
                string strerrimgpath = "~/images/blank_photo.jpg";
                if (status.Trim() == "2" || status.Trim() == "3")
                {
                    Session["Sn_RegNo"] = lnk_btn.CommandName.Trim();
                    // Appending the current tick count makes each image URL distinct, so the
                    // browser can't reuse a cached image from an earlier popup.
                    img_photo.ImageUrl = "Get_Photo.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                }
                else
                {
                    img_photo.ImageUrl = strerrimgpath;
                }

                if (status.Trim() == "1" || status.Trim() == "3")
                {
                    Session["Sn_RegNo"] = lnk_btn.CommandName.Trim();
                    // img_tmp gets the PDF handler URL, while lnk_doc points at the file path
                    // under ~/writereaddata.
                    img_tmp.ImageUrl = "Get_pdf.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                    lnk_doc.NavigateUrl = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".pdf";
                    lnk_doc.Visible = true;
                }
                else
                {
                    lnk_doc.Visible = false;
                }
            }

            // The popup is shown whether or not a row was found.
            mdl_info.Show();
        }

        /// <summary>
        /// Type "M" reads the museum tables and any other value reads the plain ones. The inner
        /// join means only requests that are approved and have a payment row appear.
        /// </summary>
        public void bindgridview(int slot_id, string type)
        {
            string strsql = string.Empty;

            if (type == "M")
            {
                // The address and id columns contain <br/> tags. paystatus is "Paid" for
                // pay_status S, D or T and "Due" for anything else. id_type 'XX' gives "N.A".
                // Otherwise id is the id name, a break and the number, and isnull turns a null
                // result, such as no id_info match under default null concatenation, into "N.A".
                strsql = @" select name,(address1 +'<br/>' + (case when address2 <> '' then (address2 + ' <br/> ')else ' ' end)+ 
                (select district_name from district_info where district_code=district) + ' ' + 
                (select state_name from state_info where state_code=state))address, 
                (case when pd.pay_status in ('S','D','T')  then 'Paid' else 'Due'end)paystatus ,
                ROW_NUMBER()over(order by slot_id)as srno,registration_no,convert(char,dob,103)dob, 
                visitor_no,(case when nationality='I' then 'Indian' else 'Foreigner' end)nationality, 
                replace(replace(email,'@','[at]'),'.','[dot]')email,(mob_no+' '+tel_no)contact_no,veh_no, 
                isnull((case when id_type='XX' then 'N.A' else (select id_name from id_info where id_code = id_type) 
                +'<br/>'+id_no end),'N.A')id 
                from visitor_request_museum vr
                join payment_details_museum pd on vr.registration_no=pd.RegNo
                where approval='True' 
                and slot_id = @slot_id order by slot_id ";
            }
            else
            {
                strsql = @" select name,(address1 +'<br/>' + (case when address2 <> '' then (address2 + ' <br/> ')else ' ' end)+ 
                (select district_name from district_info where district_code=district) + ' ' + 
                (select state_name from state_info where state_code=state))address, 
                (case when pd.pay_status in ('S','D','T')  then 'Paid' else 'Due'end)paystatus ,
                ROW_NUMBER()over(order by slot_id)as srno,registration_no,convert(char,dob,103)dob, 
                visitor_no,(case when nationality='I' then 'Indian' else 'Foreigner' end)nationality, 
                replace(replace(email,'@','[at]'),'.','[dot]')email,(mob_no+' '+tel_no)contact_no,veh_no, 
                isnull((case when id_type='XX' then 'N.A' else (select id_name from id_info where id_code = id_type) 
                +'<br/>'+id_no end),'N.A')id 
                from visitor_request vr
                join payment_details pd on vr.registration_no=pd.RegNo
                where approval='True' 
                and slot_id = @slot_id order by slot_id ";
            }
            

            SqlCommand cmd1 = new SqlCommand(strsql);
            cmd1.Parameters.AddWithValue("@slot_id", slot_id);
            // The query runs once to count rows and again to supply the grid. With no rows the
            // grid is not bound and the header is not set.
            int recCount = Ou1.fillGridP(cmd1).Tables[0].Rows.Count;

            if (recCount == 0)
            {
                lbl_msg.Text = "Record not found";
            }
            else
            {
                grd_mellelia.DataSource = Ou1.fillGridP(cmd1);
                grd_mellelia.DataBind();

                string strslot = string.Empty;

                if (type == "M")
                {
                    // The time is cut from style 109. "Jan 5 2024 10:30:00:000AM" keeps its last
                    // 15 characters, " 10:30:00:000AM". stuff then replaces ":00:000" at position
                    // 7 with a space, and ltrim gives "10:30 AM". date_visit is dd/mm/yyyy.
                    strslot = @" select (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                    strslot += " from slot_info_museum where slot_id = @slot_id)time , ";
                    strslot += " (select convert(varchar,slot_date_time,103) from slot_info_museum where slot_id = @slot_id)date_visit ";
                }
                else
                {
                    strslot = @" select (select+ ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ), 7, 7, ' ' ))) ";
                    strslot += " from slot_info where slot_id = @slot_id)time , ";
                    strslot += " (select convert(varchar,slot_date_time,103) from slot_info where slot_id = @slot_id)date_visit ";
                }
                


                SqlCommand cmd2 = new SqlCommand(strslot);
                cmd2.Parameters.AddWithValue("@slot_id", slot_id);
                SqlDataReader MyReader = Ou1.GetReaderP(cmd2);

                while (MyReader.Read())
                {
                    // The whole header sentence is HTML-encoded. With one slot row the loop sets
                    // it once.
                    lbl_header.Text = Microsoft.Security.Application.Encoder.HtmlEncode("Slot Wise Detail Report for " + (string)MyReader["date_visit"] + " (" + (string)MyReader["time"] + ")");
                }
                Ou1.CloseCon();
            }
        }
    }
}
