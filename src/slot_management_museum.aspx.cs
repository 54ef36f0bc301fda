/*
 * Role-restricted page, identical in flow to the slot page, that works on slot_info_museum and the
 * proc_slot_info_SlotMgmt_museum procedure instead. It sets the ActiveIdle and AdminActiveIdle
 * flags of that table's slots for one date. BindData bounds the calendar on first load, OK or
 * Reset runs BindGrid to fill the repeater, header binding derives the all-rows checkboxes, and
 * Submit sends every row's id and flags to the procedure in one call. Database access goes through
 * Ou1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace visitor_emanegment
{
    public partial class slot_management_museum : System.Web.UI.Page
    {
        code_src.tools Ot1 = new code_src.tools();
        code_src.utility Ou1 = new code_src.utility();

        #region page
        protected void Page_Load(object sender, EventArgs e)
        {
            string[] Ls_rolenames = Roles.GetRolesForUser();

            // Anonymous users and users without the user or admin role are sent to Error.aspx.
            // Response.Redirect(url) ends the response there, so the lines after this block run
            // only for allowed users.
            if (Request.IsAuthenticated)
            {
                if (Ou1.allow_roles(new string[] { "user", "admin" }, Ls_rolenames))
                {
                    // The calendar range is set once, on the first request only.
                    if (IsPostBack == false)
                        BindData();
                }
                else
                    Response.Redirect("Error.aspx");
            }
            else
                Response.Redirect("Error.aspx");

            // A past expiry together with no-cache and no-store prevents a cached copy of this
            // restricted page from being shown again.
            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1));
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
        }
        #endregion

        #region Methods
        void BindData()
        {
            // Style 111 (yyyy/mm/dd) sorts as text in date order, so row 0 is the earliest future
            // date and the last row is the latest. DISTINCT keeps one row per day.
            string Ls_sql = @"select distinct(convert(char(10),slot_date_time,111)) as 'slotdates'
                                    from slot_info_museum  
                                    where slot_date_time > getdate()  
                                    order by slotdates";
            DataTable Lo_dt = Ou1.fillGrid(Ls_sql).Tables[0];
            Int32 Ll_cnt = Lo_dt.Rows.Count;
            if (Ll_cnt > 0)
            {
                // Count is at least 1 inside this block, so this always gives the last row index;
                // for example, 4 dates give index 3 for the maximum date.
                Ll_cnt = Ll_cnt - 1 >= 0 ? Ll_cnt - 1 : 0;
                ajaxCalPlus.MinimumDate = Convert.ToDateTime(Lo_dt.Rows[0]["slotdates"]);
                ajaxCalPlus.MaximumDate = Convert.ToDateTime(Lo_dt.Rows[Ll_cnt]["slotdates"]);
            }
        }

        void BindGrid(string slotdt)
        {
            try
            {
                if (slotdt != "")
                {
                    // Emptying the repeater first keeps an earlier date's slots from remaining
                    // after an empty or failed load.
                    clearGrid();

                    SqlCommand cmd = new SqlCommand();

                    // Matching on style 103 text means the text box must hold dd/mm/yyyy with
                    // leading zeros. The slot time is style 108 truncated to hh:mm, and srno
                    // counts 1..n by slot_id.
                    cmd.CommandText = @"select ROW_NUMBER() over(order by slot_id) srno,
	                                   convert(char(10),slot_date_time,103) slot_date,
	                                   slot_id,convert(char(5),slot_date_time,108) slots,
	                                   ActiveIdle,AdminActiveIdle
                                from slot_info_museum
                                where convert(char(10),slot_date_time,103)=@p_slot_date";
                    cmd.Parameters.AddWithValue("@p_slot_date", slotdt.Trim());

                    DataTable dt_data = Ou1.fillGridP(cmd).Tables[0];
                    if (dt_data.Rows.Count > 0)
                    {
                        melleliaData.DataSource = dt_data;
                        melleliaData.DataBind();
                        trGrid.Visible = true;
                    }
                    else
                    {
                        trGrid.Visible = false;
                        // With no rows the grid row is hidden and an alert is registered. The
                        // shared key "key" lets only one such script register per response.
                        ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('No Data Found.');", true);
                    }
                }
            }
            catch
            {
                // Failures are reduced to a generic alert and are not logged here.
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Some technical problem occured.');", true);
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Handles only the header item. It reads the DataTable that BindGrid assigned, which is
        /// still the DataSource while that DataBind is running.
        /// </summary>
        protected void melleliaData_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                DataTable dt = (DataTable)melleliaData.DataSource;

                Label lblSlotDate = (Label)e.Item.FindControl("lblSlotDate");
                lblSlotDate.Text = txtCalender.Text.Trim();

                CheckBox chkHeaderPublic = (CheckBox)e.Item.FindControl("chkHeaderPublic");
                CheckBox chkHeaderAdmin = (CheckBox)e.Item.FindControl("chkHeaderAdmin");

                if (dt.Rows.Count > 0)
                {
                    bool chkPblValue = false, chkAdminValue = false;

                    // Each header checkbox is true only if every row's flag is true; the first
                    // false row sets it false and exits the loop. For example, true, false, true
                    // gives false. A DBNull flag makes Convert.ToBoolean throw.
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (Convert.ToBoolean(dr["ActiveIdle"]) == false)
                        {
                            chkPblValue = false;
                            break;
                        }
                        chkPblValue = true;
                    }

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (Convert.ToBoolean(dr["AdminActiveIdle"]) == false)
                        {
                            chkAdminValue = false;
                            break;
                        }
                        chkAdminValue = true;
                    }
                    chkHeaderPublic.Checked = chkPblValue;
                    chkHeaderAdmin.Checked = chkAdminValue;
                }
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("slot_id", typeof(Int32));
            dt.Columns.Add("ActiveIdle", typeof(bool));
            dt.Columns.Add("AdminActiveIdle", typeof(bool));

            // Items are rebuilt from view state on postback, so they reflect the slots last bound,
            // with the user's current checkbox states.
            foreach (RepeaterItem item in melleliaData.Items)
            {
                HiddenField hdnSlotId = (HiddenField)item.FindControl("hdnSlotId");
                CheckBox chkActiveIdle = (CheckBox)item.FindControl("chkActiveIdle");
                CheckBox chkAdminActiveIdle = (CheckBox)item.FindControl("chkAdminActiveIdle");

                // The hidden id is converted to Int32 by the column type; a non-numeric value
                // throws uncaught from this handler.
                dt.Rows.Add(hdnSlotId.Value.Trim(), chkActiveIdle.Checked, chkAdminActiveIdle.Checked);
            }

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "proc_slot_info_SlotMgmt_museum";
            // One table-valued parameter carries all rows, with columns slot_id, ActiveIdle,
            // AdminActiveIdle in the order the procedure reads them.
            cmd.Parameters.AddWithValue("@typ_slotinfo", dt);
            cmd.CommandType = CommandType.StoredProcedure;

            bool Lb_out = Ou1.ExecuteSP("proc_slot_info_SlotMgmt_museum", cmd);
            if (Lb_out)
            {
                // After a successful save the view is reset, so the saved state shows only when
                // the date is chosen again.
                clearGrid();
                trGrid.Visible = false;
                txtCalender.Text = "";
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Successfully Modified.');", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "key", "alert('Not successful, Please Try Again.');", true);
            }
        }

        /// <summary>
        /// Reset re-reads the date from the database and drops unsaved edits, the same as OK.
        /// </summary>
        protected void btnReset_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                BindGrid(txtCalender.Text.Trim());
            }
        }

        protected void btnOK_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                BindGrid(txtCalender.Text.Trim());
            }
        }
        #endregion

        #region other methods
        /// <summary>
        /// A null data source clears all items from the repeater.
        /// </summary>
        protected void clearGrid()
        {
            melleliaData.DataSource = null;
            melleliaData.DataBind();
        }
        #endregion
    }
}
