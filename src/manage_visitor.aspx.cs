/*
 * Gives administrators a search over visitor requests by registration number or name, with the
 * results shown in a paged grid. Clicking a name loads that request into a modal popup form, fills
 * the state and district lists and picks a photo source from the identity status. The state
 * dropdown reloads the district list while the popup stays open. Saving sends the edited fields to
 * proc_visitor_request_update, after checking that a date of birth, if one is given, is at least
 * 15 years before today.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using code_src;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Data;

namespace visitor_emanegment
{
    public partial class modify_visitor : System.Web.UI.Page
    {
        public utility Ou1 = new utility();
        public tools Ot1 = new tools();
     
        /// <summary>
        /// The role check runs only on the first GET; postbacks from the page are not checked again
        /// here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string[] s = Roles.GetRolesForUser();
                if (Request.IsAuthenticated == true)
                {
                    if (Ou1.allow_roles(new string[] { "admin" }, s))
                    {
                    }
                    else
                        Response.Redirect("Error.aspx");
                }
                else
                    Response.Redirect("Error.aspx");
            }
        }
        /// <summary>
        /// The optional filters are appended after the join with no WHERE clause, so they become
        /// extra conditions of the join's ON clause and still limit the rows. The subquery builds
        /// slot_info from style 109 text: for a 10:30 morning slot the right 15 characters are "
        /// 10:30:00:000AM", and stuffing a space over the 7 characters from position 7 leaves
        /// "10:30 AM" after ltrim. Email addresses are shown with @ and . replaced by [at] and
        /// [dot].
        /// </summary>
        public void bindgridview()
        {
            try
            {
                string sSQL = @" select ROW_NUMBER()over(order by si.slot_date_time ,entry_date asc)as srno, 
                                            registration_no,name,rtrim(convert(char,slot_date_time,103))visit_date, 
                                            (select ltrim((stuff(right( convert( varchar(26), slot_date_time, 109 ),15 ),7, 7, ' ' )))
		                                     from slot_info 
		                                     where slot_id = vr.slot_id)slot_info,
                                            convert(char,visitor_no)Noofvisitor,
                                            replace(replace(email,'@','[at]'),'.','[dot]')email
                                    from visitor_request vr
		                                    join slot_info si on si.slot_id = vr.slot_id ";
                SqlCommand cmd = new SqlCommand();
                if (txt_reg_no.Text.Trim() != "")
                {
                    sSQL = sSQL + " and registration_no like @registration_no ";
                    cmd.Parameters.AddWithValue("@registration_no", "%" + txt_reg_no.Text.Trim() + "%");
                }
                if (txt_name_search.Text.Trim() != "")
                {
                    sSQL = sSQL + " and name like @name";
                    cmd.Parameters.AddWithValue("@name", "%" + txt_name_search.Text.Trim() + "%");
                }
                sSQL = sSQL + " order by si.slot_date_time , entry_date asc ";
                cmd.CommandText = sSQL;
                // With no rows the grid panel is hidden and the lists are not bound.
                int i = Ou1.fillGridP(cmd).Tables[0].Rows.Count;
                if (i == 0)
                {
                    lbl_msg.Text = "Record not found";
                    div_grid.Visible = false;
                    return;
                }
                GridView1.DataSource = Ou1.fillGridP(cmd);
                GridView1.DataBind();
                div_grid.Visible = true;
                // The state and district lists are filled only after a successful search, ready
                // for the popup.
                bind_data();
            }
            catch (Exception)
            {
                lbl_msg.Text = "error";
            }
        }
        public void bind_data()
        {
            try
            {
                Ou1.bindddl("SELECT state_code, state_name FROM state_info ", ddl_state, "state_code", "state_name");
                ddl_state.SelectedValue = "01";
                // The district list for state 01 gets an extra XXX / --Select-- entry through the
                // UNION, and the list then starts on district 001.
                Ou1.bindddl("SELECT district_code,district_name FROM district_info where state_code='" + "01" + "' union select 'XXX','--Select--'", ddl_district, "district_code", "district_name");
                ddl_district.SelectedValue = "001";
            }
            catch (Exception)
            {
                lbl_msg.Text = "error occured while binding data";
            }
        }
        /// <summary>
        /// The registration number comes from the LinkButton's CommandName, not from its text. If
        /// several rows come back, the last one wins. If none come back, the form keeps its earlier
        /// values and sStatus_code stays empty, which leads to the blank photo.
        /// </summary>
        protected void lnk_name_Click(object sender, EventArgs e)
        {
            LinkButton lnk = (LinkButton)sender;
            string sselect = @" select name,address1,address2,
		                                email, 
		                                passport_no,isnull(convert(char,dob,103),'')dob,  
		                                state, 
		                                pay_status,(case when pay_status in ('S','D','T')  
						                                then 'Paid' else 'Unpaid'end) paystatus,  
		                                district,  
		                                mob_no,tel_no,  
		                                (case when nationality = 'I' then 'Indian' else 'Foreigner' end)nation,veh_no,  
		                                isnull((select status_code from visitor_identity where reg_no=registration_no),'N')status_code,  
		                                (case when visting_option='B' then 'Both' 
			                                else  (case when visting_option='G' then 'Garden' else 'museum' end)end)options,
	                                adult,children,amount_received  
                                from visitor_request 
		                                left join payment_details on registration_no = RegNo 
                                where registration_no = @registration_no";
            SqlCommand cmd = new SqlCommand(sselect);
            cmd.Parameters.AddWithValue("@registration_no", lnk.CommandName.Trim());
            string sStatus_code=string.Empty;
            string sDistrict= "";
            using (SqlDataReader Dr = Ou1.GetReaderP(cmd))
            {
                while (Dr.Read())
                {
                    lbl_reg_no.Text = lnk.CommandName.Trim();
                    txt_name.Text = Dr["name"].ToString().Trim();
                    txt_dob.Text = Dr["dob"].ToString().Trim();
                    txt_address1.Text = Dr["address1"].ToString().Trim();
                    txt_address2.Text = Dr["address2"].ToString().Trim();
                    ddl_state.SelectedValue = Dr["state"].ToString().Trim();
                    sDistrict = Dr["district"].ToString().Trim();
                    txt_mob_nos.Text = Dr["mob_no"].ToString().Trim();
                    txt_phone_nos.Text = Dr["tel_no"].ToString().Trim();
                    txt_email.Text = Dr["email"].ToString().Trim();
                    txt_vehicle_no.Text = Dr["veh_no"].ToString().Trim();
                    sStatus_code = Dr["status_code"].ToString().Trim();
                }
            }
            // The district list must be rebuilt for the state just read before the saved district
            // can be selected in it.
            bind_district();
            ddl_district.SelectedValue = sDistrict;

            // For status N the photo is an uploaded file named after the registration number, used
            // only if it exists on disk.
            if (sStatus_code.Trim() == "N")
            {
                String sKioskPath = Server.MapPath("~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg");
                String sKioskImage = "~/writereaddata/" + lbl_reg_no.Text.Trim() + ".jpg";
                String sDefault = "~/images/blank_photo.jpg";
                if (File.Exists(sKioskPath))
                {
                    img_photo.ImageUrl = sKioskImage;
                }
                else
                {
                    img_photo.ImageUrl = sDefault;
                }
            }
            else
            {
                String sDefault = "~/images/blank_photo.jpg";
                if (sStatus_code.Trim() == "2" || sStatus_code.Trim() == "3")
                {
                    // Status 2 or 3 serves the photo through Get_Photo.ashx, which is given the
                    // registration number through the session. The ticks value makes each URL
                    // unique, so the browser does not reuse a cached image.
                    Session["Sn_RegNo"] = lnk.CommandName.Trim();
                    img_photo.ImageUrl = "Get_Photo.ashx?param=" + System.DateTime.Now.Ticks.ToString();
                }
                else
                {
                    img_photo.ImageUrl = sDefault;
                }
            }
            // The popup is shown from the server after its fields are filled.
            mdl_info.Show();
        }
        protected void GridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridView1.PageIndex = e.NewPageIndex;
            // The grid is rebuilt from the search boxes on each page change because its data
            // source is not kept between requests.
            bindgridview();
        }
        protected void ddl_state_SelectedIndexChanged(object sender, EventArgs e)
        {
            bind_district();
            // Showing the popup again keeps it open after the state change postback.
            mdl_info.Show();
        }
        /// <summary>
        /// The district list is rebound only when the chosen state has districts, so a state with
        /// none leaves the previous list in place. The --Select-- entry with value XXX is inserted
        /// after DataBind so it stays at the top.
        /// </summary>
        protected void bind_district()
        {
            SqlCommand cmd1 = new SqlCommand();
            cmd1.CommandText = "SELECT district_code,district_name FROM district_info where state_code=@p_state_code";
            cmd1.Parameters.AddWithValue("@p_state_code", ddl_state.SelectedValue.Trim());
            DataSet ds = Ou1.fillGridP(cmd1);
            if (ds.Tables[0].Rows.Count > 0)
            {
                ddl_district.DataSource = ds.Tables[0];
                ddl_district.DataTextField = "district_name";
                ddl_district.DataValueField = "district_code";
                ddl_district.DataBind();
                ddl_district.Items.Insert(0, new ListItem("--Select--", "XXX"));
            }
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            if (Page.IsValid==false)
            {
                lbl_msg.Text = "Invalid Input";
                return;
            }
            // At least one search box must be filled, so the whole table is never listed without a
            // filter.
            if (txt_name_search.Text.Trim() == "" && txt_reg_no.Text.Trim() == "")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Please Enter Name or Registration No');", true);
                return;
            }
            bindgridview();
            div_data.Visible = true;
            div_info.Visible = false;
        }
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (Page.IsValid == false)
                return;
            // An empty date of birth is sent as SqlDateTime.Null, which gives a database null.
            SqlDateTime pdob;
            pdob = new SqlDateTime();
            pdob = SqlDateTime.Null;
            if (txt_dob.Text.Trim() != "")
            {
                DateTime d = Convert.ToDateTime(Ot1.getddmmyy(txt_dob.Text.Trim()));
                // The age check adds 15 years to the birth date and rejects the value if that is
                // after today. A visitor who turns 15 today passes, and one who turns 15 tomorrow
                // is refused.
                d = d.AddYears(15);
                DateTime t = DateTime.Today;
                if (d > t)
                {
                    lbl_msg.Text = "Age Limit of Leader is older than 15 years";
                    return;
                }
                pdob = Convert.ToDateTime(Ot1.getddmmyy(txt_dob.Text.Trim()));
            }
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "proc_visitor_request_update";
            // The registration number comes from the label filled when the popup was opened.
            cmd.Parameters.AddWithValue("@p_registration_no", lbl_reg_no.Text.Trim());
            cmd.Parameters.AddWithValue("@p_name", txt_name.Text.Trim());
            cmd.Parameters.AddWithValue("@p_dob", pdob);
            cmd.Parameters.AddWithValue("@p_address1", txt_address1.Text.Trim());
            cmd.Parameters.AddWithValue("@p_address2", txt_address2.Text.Trim());
            cmd.Parameters.AddWithValue("@p_state", ddl_state.SelectedValue.ToString().Trim());
            cmd.Parameters.AddWithValue("@p_district", ddl_district.SelectedValue.ToString().Trim());
            cmd.Parameters.AddWithValue("@p_email", txt_email.Text.Trim());
            cmd.Parameters.AddWithValue("@p_mob_no", txt_mob_nos.Text.Trim());
            cmd.Parameters.AddWithValue("@p_tel_no", txt_phone_nos.Text.Trim());
            cmd.Parameters.AddWithValue("@p_veh_no", txt_vehicle_no.Text.Trim());
            
            // Success or failure is reported only through the bool result, shown as a browser
            // alert.
            bool bupdate = Ou1.ExecuteSP("proc_visitor_request_update", cmd);
            if (bupdate==true)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Updated Successfully!!!');", true);
                return;
            }
            ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Problem in Updating!!!');", true);

        }
    }
}
