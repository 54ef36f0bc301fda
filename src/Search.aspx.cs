/*
 * Lets signed-in staff look up visitor requests by registration number or name and open one
 * request's full details in a modal popup. A search click checks the validators and the input,
 * then bindgridview builds a parameterised query against either the museum tables or the general
 * tables, chosen by ddl_visit_type, and binds the grid. Paging reruns that same query.
 * lnk_name_Click uses the clicked LinkButton's CommandName as a registration number, fills the
 * popup labels from that request's row, and picks photo, document and permission-letter links from
 * its status codes.
 */
namespace visitor_emanegment
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.SqlClient;
    using Microsoft.Security.Application;
    using code_src;

    public partial class Search : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();

        /// <summary>
        /// Runs on every request, postbacks included. An anonymous user, or one holding none of the
        /// five listed roles, is redirected to Error.aspx, which ends the response before any click
        /// handler runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string[] roleNames = System.Web.Security.Roles.GetRolesForUser();
            if (Request.IsAuthenticated == true)
            {
                if (Ou1.allow_roles(new string[] { "admin", "user", "jtcp", "deo", "pao" }, roleNames) == true)
                { }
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

        /// <summary>
        /// Runs the query once to count rows and again as the grid's data source. With zero rows it
        /// shows 'Record not found' and hides div_grid. Both query variants return the same
        /// columns, so the grid binds either way.
        /// </summary>
        public void bindgridview()
        {
            try
            {
                string str = string.Empty;
                // 'M' selects the museum tables and any other value selects the general ones.
                // Paystatus maps S to PAID, T or D to P.G., and anything else to UNPAID. status is
                // Approved or Rejected(reason) when approval is set. When approval is null, status
                // is Pending for pay_mode D/T or pay_status S, Waiting(n) when iswaiting is true,
                // and otherwise Rejected(Payment Failure). Style 109 plus stuff turns a slot time
                // into text such as '9:00 AM'.
                if (ddl_visit_type.SelectedValue == "M")
                { str = @" select ROW_NUMBER()over(order by si.slot_date_time ,entry_date asc)as srno, 
                    (case when pd.pay_status='S' then 'PAID' else  case when pd.pay_status in ('T','D') then 'P.G.' 
                    else 'UNPAID' end end)Paystatus,
                    registration_no,name,rtrim(convert(char,slot_date_time,103))visit_date, 
                    (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ),
                    7, 7, ' ' )))from slot_info_museum where slot_id = vr.slot_id)slot_info,
                    convert(char,visitor_no)Noofvisitor,replace(replace(email,'@','[at]'),'.','[dot]')email,isnull(case when approval='True'
                    then 'Approved' else (case when approval='False' then 'Rejected'+ 
                    isnull((select '('+reject_name+')' from reject_info where reject_code=vr.reject_code),'')end)end,
                    case when pd.pay_mode in ('D','T') then 'Pending' 
                    else case when pd.pay_status='S' then 'Pending' else
                    case when iswaiting = 'true' then 'Waiting('+convert(varchar,waiting_no)+')' else
                     'Rejected(Payment Failure)' end end end)status 
                    from visitor_request_museum vr
                    join slot_info_museum si on si.slot_id = vr.slot_id 
                    join payment_details_museum pd on pd.RegNo=vr.registration_no   "; }
                else
                { str = @"select ROW_NUMBER()over(order by si.slot_date_time ,entry_date asc)as srno, 
                    (case when pd.pay_status='S' then 'PAID' else  case when pd.pay_status in ('T','D') then 'P.G.' 
                    else 'UNPAID' end end)Paystatus,
                    registration_no,name,rtrim(convert(char,slot_date_time,103))visit_date, 
                    (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ),
                    7, 7, ' ' )))from slot_info where slot_id = vr.slot_id)slot_info,
                    convert(char,visitor_no)Noofvisitor,replace(replace(email,'@','[at]'),'.','[dot]')email,isnull(case when approval='True'
                    then 'Approved' else (case when approval='False' then 'Rejected'+ 
                    isnull((select '('+reject_name+')' from reject_info where reject_code=vr.reject_code),'')end)end,
                    case when pd.pay_mode in ('D','T') then 'Pending' 
                    else case when pd.pay_status='S' then 'Pending' else 
                    case when iswaiting = 'true' then 'Waiting('+convert(varchar,waiting_no)+')' else
                    'Rejected(Payment Failure)' end end end)status 
                    from visitor_request vr
                    join slot_info si on si.slot_id = vr.slot_id 
                    join payment_details pd on pd.RegNo=vr.registration_no  "; }
                // The filters are appended after the last join's ON condition, so they become
                // extra conditions of that inner join and limit rows as a WHERE would. Each LIKE
                // value is wrapped in %, so '123' matches any registration number containing 123.
                SqlCommand cmd = new SqlCommand();
                if (txt_reg_no.Text.Trim() != "")
                {
                    str = str + " and registration_no like @registration_no ";
                    cmd.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }

                if (txt_name.Text.Trim() != "")
                {
                    str = str + " and name like @name";
                    cmd.Parameters.AddWithValue("@name", "%" + txt_name.Text.Trim() + "%");
                }
                // jtcp users only see requests whose approval is true.
                if (User.IsInRole("jtcp"))
                { str = str + " and approval='true'"; }

                // Matches the ROW_NUMBER ordering, so srno counts up in display order.
                str = str + " order by si.slot_date_time , entry_date asc ";

                cmd.CommandText = str;
                // k counts the rows of the first table only.
                int k = Ou1.fillGridP(cmd).Tables[0].Rows.Count;
                if (k == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                }
                else
                {
                    GridView1.DataSource = Ou1.fillGridP(cmd);
                    GridView1.DataBind();
                    div_grid.Visible = true;
                }
            }
            catch (Exception)
            {
                // Any exception shows only 'error' and leaves the grid's visibility as it was.
                lbl_msg.Text = "error";
            }
        }

        /// <summary>
        /// Fills the details popup for one registration number and then shows mdl_info. The query
        /// resolves state and district names, joins up to ten companion names, and defaults
        /// status_code to 'N' when no identity row exists.
        /// </summary>
        protected void lnk_name_Click(object sender, EventArgs e)
        {
            LinkButton btn = (LinkButton)sender;
            string str = " select name,address1,address2,replace(replace(email,'@','[at]'),'.','[dot]')email, passport_no,isnull(convert(char,dob,103),'')dob, ";
            str = str + " (select state_name from state_info where state_code=state)state, ";
            str = str + " pay_status,(case when pay_status in ('S','D','T')  then 'Paid' else 'Unpaid'end) paystatus, ";
            // Each non-empty name2 to name10 is added with a leading comma, so 'A', 'B', '' gives
            // 'A,B'. A null name1 makes the whole value null, and the companion row is then
            // hidden.
            str = str + " name1 + (case when name2 <> '' then ','+name2 else '' end) ";
            str = str + " +(case when name3 <> '' then ','+name3 else '' end) ";
            str = str + " +(case when name4 <> '' then ','+name4 else '' end) ";
            str = str + " +(case when name5 <> '' then ','+name5 else '' end) ";
            str = str + " +(case when name6 <> '' then ','+name6 else '' end) ";
            str = str + " +(case when name7 <> '' then ','+name7 else '' end) ";
            str = str + " +(case when name8 <> '' then ','+name8 else '' end) ";
            str = str + " +(case when name9 <> '' then ','+name9 else '' end) ";
            str = str + " +(case when name10 <> '' then ','+name10 else '' end) accompanied_person, ";
            str = str + " (select district_name from district_info where district_code=district)district, ";
            str = str + " (case when tel_no='' then mob_no else (mob_no  + ',' + tel_no) end)contact, ";
            str = str + " (case when nationality = 'I' then 'Indian' else 'Foreigner' end)nation,veh_no, ";

            // A trimmed CommandName of exactly 17 characters is looked up in the museum tables;
            // any other length uses the general tables.
            if (btn.CommandName.Trim().Length == 17)
            {
                str = str + " isnull((select status_code from visitor_identity_museum where reg_no=registration_no),'N')status_code, ";
                str = str + " (case when visting_option='B' then 'Both' else ";
                str = str + " (case when visting_option='G' then 'Garden' else 'museum' end)end)options,adult,children,amount_received ";
                str = str + " from visitor_request_museum left join payment_details_museum on registration_no = RegNo where registration_no = @registration_no ";
            }
            else
            {
                str = str + " isnull((select status_code from visitor_identity where reg_no=registration_no),'N')status_code, ";
                str = str + " (case when visting_option='B' then 'Both' else ";
                str = str + " (case when visting_option='G' then 'Garden' else 'museum' end)end)options,adult,children,amount_received ";
                str = str + " from visitor_request left join payment_details on registration_no = RegNo where registration_no = @registration_no ";
            }
            // The left joins keep the request row when no payment row exists; the payment columns
            // are then null.
            SqlCommand cmd = new SqlCommand(str);
            cmd.Parameters.AddWithValue("@registration_no", btn.CommandName.Trim());

            SqlDataReader dr = Ou1.GetReaderP(cmd);
            string call_type = string.Empty;
            string perm = "";
            // If several rows match, the last row's values stay. If none match, the labels keep
            // their earlier values and call_type stays empty.
            while (dr.Read())
            {
                lbl_reg_no.Text = Encoder.HtmlEncode(btn.CommandName.Trim());
                // The direct string casts need non-null values. adult, children and
                // amount_received use ToString, so a null there shows as empty text.
                lbl_name.Text = Encoder.HtmlEncode((string)dr["name"]);
                lbl_address1.Text = Encoder.HtmlEncode((string)dr["address1"]);
                lbl_address2.Text = Encoder.HtmlEncode((string)dr["address2"]);
                lbl_address3.Text = Encoder.HtmlEncode((string)dr["district"] + " " + (string)dr["state"]);
                lbl_mob_nos.Text = Encoder.HtmlEncode((string)dr["contact"]);
                lbl_email.Text = Encoder.HtmlEncode((string)dr["email"]);
                lbl_vehicle_no.Text = Encoder.HtmlEncode((string)dr["veh_no"]);
                lbl_visiting_area.Text = Encoder.HtmlEncode((string)dr["options"]);
                lbl_nation.Text = Encoder.HtmlEncode((string)dr["nation"]);
                lbl_dob.Text = Encoder.HtmlEncode((string)dr["dob"]);
                call_type = Encoder.HtmlEncode((string)dr["status_code"]);
                lblAdults.Text = Encoder.HtmlEncode(dr["adult"].ToString());
                lblChildren.Text = Encoder.HtmlEncode(dr["children"].ToString());
                lblAmount.Text = Encoder.HtmlEncode(dr["amount_received"].ToString());

                lbl_pay_status.Text = Encoder.HtmlEncode(dr["paystatus"].ToString());

                // The raw pay_status, not the mapped text, decides the permission letter below.
                perm = dr["pay_status"].ToString().Trim();

                if (dr["accompanied_person"].ToString().Trim() != "")
                {
                    lbl_acc.Text = Encoder.HtmlEncode((string)dr["accompanied_person"]);
                    tr_acc.Visible = true;
                }
                else
                {
                    lbl_acc.Text = "";
                    tr_acc.Visible = false;
                }

                if ((string)dr["nation"] != "Indian")
                {
                    tr_passport.Visible = true;
                    lbl_passport.Text = Encoder.HtmlEncode((string)dr["passport_no"]);
                }
                else
                {
                    tr_passport.Visible = false;
                }
            }
            Ou1.CloseCon();
            //---VISITOR PHOTO-------

            if (call_type.Trim() == "N")
            {
                // For code 'N', files are looked up directly in ~/writereaddata by registration
                // number, and the photo falls back to the blank image. The document link replaces
                // '/' with '_'.
                string file_name = Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg");
                string file_name_ver = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg";
                string blank_photo = "~/images/blank_photo.jpg";
                if (System.IO.File.Exists(file_name) == true)
                {
                    img_photo.ImageUrl = file_name_ver;
                }
                else
                {
                    img_photo.ImageUrl = blank_photo;
                }

                if (System.IO.File.Exists(Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".pdf")) == true)
                {
                    lnk_doc.NavigateUrl = "~/writereaddata/" + lbl_reg_no.Text.Trim().Replace('/', '_') + ".pdf";
                    lnk_doc.Visible = true;
                }
                else
                {
                    lnk_doc.Visible = false;
                }
            }
            else
            {
                string blank_photo = "~/images/blank_photo.jpg";

                // Otherwise handlers are used: 2 or 3 gives a photo, 1 or 3 gives a document, so 3
                // gives both and an empty code gives neither. Sn_RegNo is stored in session before
                // each handler URL is set, and the ticks value makes each URL distinct.
                if (call_type.Trim() == "2" || call_type.Trim() == "3")
                {
                    Session["Sn_RegNo"] = btn.CommandName.Trim();
                    img_photo.ImageUrl = "Get_Photo.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                }
                else
                {
                    img_photo.ImageUrl = blank_photo;
                }

                if (call_type.Trim() == "1" || call_type.Trim() == "3")
                {
                    Session["Sn_RegNo"] = btn.CommandName.Trim();
                    img_tmp.ImageUrl = "Get_pdf.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                    lnk_doc.NavigateUrl = "~/writereaddata/" + lbl_reg_no.Text.Trim().Replace('/', '_') + ".pdf";
                    lnk_doc.Visible = true;
                }
                else
                {
                    lnk_doc.Visible = false;
                }
            }
            // pay_status T adds the permission-letter image and link, whatever the status_code is.
            if (perm == "T")
            {
                Session["Sn_RegNo"] = btn.CommandName.Trim();
                imp_temp_perm_ltr.ImageUrl = "get_pdf_perm_ltr.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                lnk_perm_ltr.NavigateUrl = "~/writereaddata/perm_ltr_" + lbl_reg_no.Text.Trim() + ".pdf";
                lnk_perm_ltr.Visible = true;
            }
            else
            {
                lnk_perm_ltr.Visible = false;
            }
            mdl_info.Show();
        }

        /// <summary>
        /// Nothing is cached, so a page change reruns the whole query with the current filters and
        /// visit type.
        /// </summary>
        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            this.bindgridview();
        }

        /// <summary>
        /// Needs the validators to pass and at least one of name or registration number. With both
        /// empty it shows a browser alert instead of searching. After a search the list area shows
        /// and the details area is hidden.
        /// </summary>
        protected void btn_search_Click(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                lbl_msg.Text = "Invalid Input";
                return;
            }

            if ((txt_name.Text.Trim() == "") && (txt_reg_no.Text.Trim() == ""))
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Please Enter Name or Registration No');", true);
                return;
            }
            this.bindgridview();
            div_data.Visible = true;
            div_info.Visible = false;
        }
    }
}
