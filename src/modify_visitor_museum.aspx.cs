/*
 * Lets an admin find museum visit requests by registration number or name, open one in a modal
 * popup, and save corrected personal details through a stored procedure. Page_Load sends anyone
 * who is not an authenticated admin to Error.aspx. A search click builds a parameterised query and
 * fills the grid. A name link in the grid loads that request into the popup controls, reloads the
 * district list for the loaded state and picks the photo source from the identity status. The
 * update click checks the optional birth date and passes the popup fields to the stored procedure.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using code_src;


namespace visitor_emanegment
{
    public partial class modify_visitor_museum : System.Web.UI.Page
    {
        /// <summary>
        /// Helper used for the database calls on this page: grid and reader queries, drop-down
        /// binding, stored procedure execution and closing the connection after a reader. A new
        /// instance is created with each page object.
        /// </summary>
        public code_src.utility Ou1 = new code_src.utility();
        /// <summary>
        /// On this page it is used only through getddmmyy, to turn the typed birth date into text
        /// that Convert.ToDateTime can parse.
        /// </summary>
        public code_src.tools Ot1 = new code_src.tools();

        protected void Page_Load(object sender, EventArgs e)
        {
            {
                string[] ar_roles;
                // Roles are read before the authentication check. Any request that does not return
                // early reaches the redirect, so a signed-in user without the admin role is
                // treated the same as an anonymous one.
                ar_roles = Roles.GetRolesForUser();
                if (Request.IsAuthenticated)
                {
                    if (Ou1.allow_roles(new string[] { "admin" }, ar_roles))
                    {
                        return;
                    }
                   
                }
                // Response.Redirect with one argument ends the current response, so no handler on
                // this page runs for a rejected user.
                Response.Redirect("Error.aspx");
            }
        }

        public void bindgridview()
        {
            try
            {
                string str;
                // ROW_NUMBER uses the same order as the final ORDER BY, so srno runs 1, 2, 3 down
                // the grid.
                str = " select ROW_NUMBER()over(order by si.slot_date_time ,entry_date asc)as srno, ";
                str = str + " registration_no,name,rtrim(convert(char,slot_date_time,103))visit_date, ";
                // Turns the slot time into a short clock string. Style 109 gives text ending in,
                // for example, "10:30:00:000AM". RIGHT(...,15) keeps " 10:30:00:000AM", STUFF
                // replaces the seven characters ":00:000" at position 7 with a space, and LTRIM
                // leaves "10:30 AM".
                str = str + " (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ),7, 7, ' ' )))";
                str = str + "		from slot_info_museum ";
                str = str + "		where slot_id = vr.slot_id)slot_info,";
                str = str + " convert(char,visitor_no)Noofvisitor,";
                // E-mail addresses are displayed with @ and dots spelled out as [at] and [dot].
                str = str + " replace(replace(email,'@','[at]'),'.','[dot]')email";
                str = str + " from visitor_request_museum vr";
                str = str + "		join slot_info_museum si on si.slot_id = vr.slot_id ";

                SqlCommand sql1;
                sql1 = new SqlCommand();

                if (txt_reg_no.Text.Trim() != "")
                {
                    // The filter is appended straight after the JOIN's ON clause, so it becomes
                    // part of the join condition. For this inner join it drops non-matching rows
                    // just as a WHERE clause would. The % on each side means "12" matches any
                    // registration number containing 12.
                    str = str + " and registration_no like @registration_no ";
                    sql1.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }
                // If both boxes are blank, no filter is added and every request is listed.
                // btn_search_Click blocks that case, but paging reruns this query with whatever
                // the boxes hold.
                if ((txt_name_search.Text.Trim() != ""))
                {
                    str = str + " and name like @name";
                    sql1.Parameters.AddWithValue("@name", "%" + txt_name_search.Text.Trim() + "%");
                }
                str = str + " order by si.slot_date_time , entry_date asc ";
                sql1.CommandText = str;
                int i;
                // The query runs once here for the count and again below for binding, so the grid
                // shows the result of the second run.
                i = Ou1.fillGridP(sql1).Tables[0].Rows.Count;
                // With no rows, the grid section is hidden and the popup drop-downs are not
                // rebound.
                if (i == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                    return;
                }
                this.GridView1.DataSource = Ou1.fillGridP(sql1);
                this.GridView1.DataBind();
                div_grid.Visible = true;
                // After each successful search, bind_data resets the state and district lists to
                // their defaults.
                bind_data();
            }
            catch (Exception)
            {
                // Any failure, including a database error, only shows this short text and leaves
                // the grid as it was.
                lbl_msg.Text = "error";
            }
        }

        public void bind_data()
        {
            try
            {
                // State "01" is preselected and its districts are loaded. The UNION adds a
                // "--Select--" row valued XXX, and district "001" is then selected.
                Ou1.bindddl("SELECT state_code, state_name FROM state_info ", this.ddl_state, "state_code", "state_name");
                ddl_state.SelectedValue = "01";
                Ou1.bindddl("SELECT district_code,district_name FROM district_info where state_code='01' union select 'XXX','--Select--'", this.ddl_district, "district_code", "district_name");
                ddl_district.SelectedValue = "001";
            }
            catch (Exception)
            {
                lbl_msg.Text = "error occured while binding data";
            }
        }

        protected void lnk_name_Click(object sender, EventArgs e)
        {
            LinkButton lnk;
            // The link's CommandName carries the registration number of the clicked grid row.
            lnk = ((LinkButton)sender);

            string str;
            str = " select name,address1,address2,";
            str = str + "		email, ";
            str = str + "		passport_no,isnull(convert(char,dob,103),'')dob,  ";
            str = str + "		state, ";
            str = str + "		pay_status,(case when pay_status in ('S','D','T')  ";
            str = str + "				then 'Paid' else 'Unpaid'end) paystatus,  ";
            str = str + "		district,  ";
            str = str + "		mob_no,tel_no,  ";
            str = str + "		(case when nationality = 'I' then 'Indian' else 'Foreigner' end)nation,veh_no,  ";
            // status_code falls back to 'N' when the request has no row in
            // visitor_identity_museum. It decides the photo source below.
            str = str + "		isnull((select status_code from visitor_identity_museum where reg_no=registration_no),'N')status_code,  ";
            str = str + "		(case when visting_option='B' then 'Both' ";
            str = str + "			else  (case when visting_option='G' then 'Garden' else 'museum' end)end)options,";
            str = str + "	adult,children,amount_received  ";
            str = str + " from visitor_request_museum ";
            // The left join keeps the request even when it has no payment row.
            str = str + "		left join payment_details_museum on registration_no = RegNo ";
            str = str + " where registration_no = @registration_no";
            
            SqlCommand sql1 = new SqlCommand(str);
            sql1.Parameters.AddWithValue("@registration_no", lnk.CommandName.Trim());

            SqlDataReader dr;
            string status_code = string.Empty, dis_code="";

            using (dr = Ou1.GetReaderP(sql1))
            {
                // Each row read overwrites the controls, so if the join returns several rows the
                // last one wins. With no row, the controls keep their earlier values and dis_code
                // stays empty.
                while (dr.Read() == true)
                {
                    lbl_reg_no.Text = lnk.CommandName.Trim();
                    txt_name.Text = dr["name"].ToString().Trim();
                    txt_dob.Text = dr["dob"].ToString().Trim();
                    txt_address1.Text = dr["address1"].ToString().Trim();
                    txt_address2.Text = dr["address2"].ToString().Trim();
                    // The state must be selected first, because bind_district below loads the
                    // districts of the selected state. Only after that can the saved district be
                    // selected.
                    ddl_state.SelectedValue = dr["state"].ToString().Trim();
                    dis_code = dr["district"].ToString().Trim();
                    txt_mob_nos.Text = dr["mob_no"].ToString().Trim();
                    txt_phone_nos.Text = dr["tel_no"].ToString().Trim();
                    txt_email.Text = dr["email"].ToString().Trim();
                    txt_vehicle_no.Text = dr["veh_no"].ToString().Trim();

                    status_code = dr["status_code"].ToString().Trim();
                }
            }
            // The reader's connection is closed through the helper once reading ends.
            Ou1.CloseCon();
           bind_district();
           ddl_district.SelectedValue = dis_code;
            // For 'N', the photo is a file named after the registration number under
            // writereaddata. If that file is absent, the blank photo is used instead.
            if (status_code.Trim() == "N")
            {
                string path; // physical path
                string path1;  // virtual path

                path = Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg");
                path1 = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg";
                string path2 = "~/images/blank_photo.jpg";

                if (File.Exists(path))
                {
                    img_photo.ImageUrl = path1;
                }
                else
                {
                    img_photo.ImageUrl = path2;

                }
            }
            else
            {
                string path2 = "~/images/blank_photo.jpg";
                if (status_code.Trim() == "2" || status_code.Trim() == "3")
                {
                    // Statuses 2 and 3 serve the photo through Get_Photo.ashx, with the
                    // registration number passed in session. The tick count makes each URL
                    // different, so the browser fetches a fresh image instead of reusing a cached
                    // one.
                    Session["Sn_RegNo"] = lnk.CommandName.Trim();
                    img_photo.ImageUrl = "Get_Photo.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                }
                else
                {
                    img_photo.ImageUrl = path2;
                }

            }

            // The popup is opened from the server only after all its fields are filled.
            mdl_info.Show();

        }

        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid's data is not kept across postbacks, so after the page index changes the
            // search is rerun using the current contents of the search boxes.
            GridView1.PageIndex = e.NewPageIndex;
            this.bindgridview();
        }

        protected void ddl_state_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the state reloads its districts. Show is called again so the popup stays
            // open after this postback.
            bind_district();
            mdl_info.Show();

        }

        protected void bind_district()
        {
            SqlCommand sql1;
            sql1 = new SqlCommand();
            sql1.CommandText = "SELECT district_code,district_name FROM district_info where state_code=@p_state_code";
            sql1.Parameters.AddWithValue("@p_state_code", ddl_state.SelectedValue.Trim());
            DataSet ds;
            ds = Ou1.fillGridP(sql1);
            // When the state has no districts, the list keeps its previous items.
            if (ds.Tables[0].Rows.Count > 0)
            {
                ddl_district.DataSource = ds.Tables[0];
                ddl_district.DataTextField = "district_name";
                ddl_district.DataValueField = "district_code";
                ddl_district.DataBind();
                // The placeholder gets value XXX, the same value bind_data gives its placeholder.
                ddl_district.Items.Insert(0, new ListItem("--Select--", "XXX"));
            }
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            // Page.IsValid reflects the page's validators and is checked before any query is
            // built.
            if (!Page.IsValid)
            {
                lbl_msg.Text = "Invalid Input";
                return;
            }
            // At least one criterion is required, so a search never starts with both boxes empty.
            if (txt_name_search.Text.Trim() == "" && txt_reg_no.Text.Trim()=="")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Please Enter Name or Registration No');", true);
                return;
            }
            bindgridview();
            // The results area is shown and div_info is hidden.
            div_data.Visible = true;
            div_info.Visible = false;
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            // Nothing is saved unless every validator passed.
            if (Page.IsValid)
            {
                SqlDateTime dob;
                dob = new SqlDateTime();
                // A blank birth date is sent to the procedure as SQL NULL.
                dob = SqlDateTime.Null;
                
                if (txt_dob.Text.Trim() != "")
                {
                    DateTime dob_dt, today_date;
                    // Adding 15 years to the birth date and comparing with today rejects anyone
                    // under 15. For example, a birth date 14 years ago gives a date one year
                    // ahead, so the save stops with the message below.
                    dob_dt = Convert.ToDateTime(Ot1.getddmmyy(txt_dob.Text.Trim()));
                    dob_dt = dob_dt.AddYears(15);
                    today_date = DateTime.Today;
                    if (dob_dt > today_date)
                    {
                        lbl_msg.Text = "Age Limit of Leader is older than 15 years";
                        return;
                    }
                    dob = Convert.ToDateTime(Ot1.getddmmyy(txt_dob.Text.Trim()));                       
                }

                SqlCommand sql1;
                sql1 = new SqlCommand();
                // Parameter names must match proc_visitor_request_update_museum. The registration
                // number comes from the label filled when the popup was opened.
                sql1.CommandText = "proc_visitor_request_update_museum";
                sql1.Parameters.AddWithValue("@p_registration_no", lbl_reg_no.Text.Trim());
                sql1.Parameters.AddWithValue("@p_name", txt_name.Text.Trim());
                sql1.Parameters.AddWithValue("@p_dob", dob);
                sql1.Parameters.AddWithValue("@p_address1", txt_address1.Text.Trim());
                sql1.Parameters.AddWithValue("@p_address2", txt_address2.Text.Trim());
                sql1.Parameters.AddWithValue("@p_state", ddl_state.SelectedValue.ToString().Trim());
                sql1.Parameters.AddWithValue("@p_district", ddl_district.SelectedValue.ToString().Trim());
                sql1.Parameters.AddWithValue("@p_email", txt_email.Text.Trim());
                sql1.Parameters.AddWithValue("@p_mob_no", txt_mob_nos.Text.Trim());
                sql1.Parameters.AddWithValue("@p_tel_no", txt_phone_nos.Text.Trim());
                sql1.Parameters.AddWithValue("@p_veh_no", txt_vehicle_no.Text.Trim());
               
                Boolean res;
                // ExecuteSP receives the procedure name and the prepared parameters and returns a
                // Boolean, which picks the alert text.
                res = Ou1.ExecuteSP("proc_visitor_request_update_museum", sql1);
                if (res == true)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Updated Successfully!!!');", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Problem in Updating!!!');", true);
                }

            }

        }


    }
}
