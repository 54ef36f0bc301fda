/*
 * Lets users with the admin or user role re-check electronic payments with a payment gateway's
 * double-verification service and record the outcome. It covers museum bookings, which have
 * seventeen-character registration numbers, and other bookings alike. A search-grid link builds an
 * encrypted, checksummed request and posts it to the gateway, and the answer comes back as a
 * posted encdata field that Page_Load hands to getdata to parse, verify and store through
 * payement_update. Update-all mode keeps a registration-number-to-done dictionary in
 * Session["UpdateAll"]: updateAll fills it, DoubleVerificationGateway sends the next unfinished
 * entry, and getdata marks each reply done and calls it again until nothing is left.
 */
#region HOF

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Data.SqlClient;
using code_src;
using System.Data;
using System.Security.Cryptography;
#endregion

namespace visitor_emanegment
{
public class payment_re_verification_museum1 : System.Web.UI.Page
{
    #region declaration
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.TextBox txtRegNo;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.TextBox txtDOB;
    protected System.Web.UI.WebControls.Image imgCal;
    protected AjaxControlToolkit.CalendarExtender calExtender;
    protected System.Web.UI.WebControls.RegularExpressionValidator reg_txt_visit_date;
    protected System.Web.UI.WebControls.DropDownList ddl_visit_type;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnUpdateAllPending;
    protected System.Web.UI.UpdateProgress UpdateProgress1;
    protected System.Web.UI.WebControls.Label lbl_msg;
    protected System.Web.UI.HtmlControls.HtmlGenericControl div_status;
    protected System.Web.UI.WebControls.GridView gv1;
    public utility Ou1 = new utility();
    public tools Ot1 = new tools();
    #endregion
    #region Page Load
    /// <summary>
    /// Every request, postback or not, passes the role check first, and only a post carrying
    /// encdata triggers processing. Button clicks are handled by their own events after this
    /// method. The one-argument Redirect ends the response, so no click handler runs for a rejected
    /// user.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        {
            string[] r;
            r = System.Web.Security.Roles.GetRolesForUser();
            if (Request.IsAuthenticated)
            {
                if (Ou1.allow_roles(new string[] { "admin", "user" }, r))
                {


                    if (System.Web.HttpContext.Current.Request.Form["encdata"] != null)
                    {
                        getdata();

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
    }
    #endregion
    #region vist data
    /// <summary>
    /// Handles a gateway reply. It decrypts encdata with the key file, pulls out the bank
    /// reference, registration number, amount and status, and stores them only when the
    /// registration number is non-blank and checksum_matches accepts the whole decrypted text. In
    /// normal mode it then reports the outcome to the user; in update-all mode it marks the entry
    /// done and moves on.
    /// </summary>
    protected void getdata()
    {
        try
        {
            #region decrypting & getting data
            string enkey = System.Web.HttpContext.Current.Request.Form["encdata"];
            string decrypted = Ot1.Decrypt(enkey, Server.MapPath("key//RB-VISIT.key"));
            string[] responsedata = decrypted.Split('|');
            string sbino = string.Empty;
            string regno = string.Empty;
            string tot = string.Empty;
            string stat = string.Empty;
            foreach (string datum in responsedata)
            {
                if (datum.Contains("sbi_ref_no"))
                {
                    sbino = datum.Split('=')[1];
                }
                if (datum.Contains("rb_ref_no"))
                {
                    regno = datum.Split('=')[1];
                }
                if (datum.Contains("amount"))
                {
                    tot = datum.Split('=')[1];
                }
                // 'Status_desc' also contains 'Status', so it is excluded and stat comes only from
                // the plain status field.
                if (!datum.Contains("Status_desc") && datum.Contains("Status"))
                {
                    stat = datum.Split('=')[1];
                }
            }
            #endregion
            #region vaidate key and update visit db
            if (regno.Trim() != "" && Ou1.checksum_matches(decrypted))
            {
                // The update runs before the mode is checked, so single and update-all replies are
                // both written. Its bool decides only which message is shown.
                bool updated = payement_update(sbino, Convert.ToDouble(tot), regno, stat);
                    #region further process
                    if (Session["UpdateAll"] == null)
                    {
                        // 'S' counts as paid, an empty status (none parsed) as still pending, and
                        // any other value as failed.
                        if (stat == "S")
                        {
                            string res = string.Empty;
                            if (updated)
                            {
                                res = " Booking is Registered Successfully ";
                                res = res + " with Registration No:- " + regno;

                                #region sms

                                SqlCommand cmdsms = new SqlCommand();
                                // Takes the last ten characters of mob_no by reversing, cutting
                                // ten and reversing back. A thirteen-character value yields its
                                // final ten, while one shorter than ten yields '0', which skips
                                // the SMS below.
                                cmdsms.CommandText = @"select case when len(reverse(substring(REVERSE(mob_no),1,10)))=10 
				then reverse(substring(REVERSE(mob_no),1,10)) 
				else '0' end 'mobile'
			from visitor_request_museum 
			where registration_no=@reg_no";
                                cmdsms.Parameters.AddWithValue("@reg_no", regno);
                                DataSet ds = Ou1.fillGridP(cmdsms);
                                string mobileno = "0";
                                // With no matching request row, mobileno stays "0" and no SMS is
                                // sent.
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    mobileno = ds.Tables[0].Rows[0][0].ToString().Trim();
                                }
                                if (mobileno != "0")
                                {
                                     Ot1.sendsms(mobileno, "Your Request to visit Quatalor Bhavan is Registered with Registration No:" + regno);
                                }
                                #endregion
                            }
                            else
                            {
                                res = "Payment received but some error occurred while updating data";
                            }
                              
                            div_status.InnerHtml = res;
                        }
                        else if (stat == "")
                        {
                            div_status.InnerHtml = "Your Booking status is still pending";
                        }
                        else
                        {
                            div_status.InnerHtml = " Request to visit Quatalor Bhavan is not registred, due to Payment Failure";
                        }
                    }
                    else
                    {
                        Dictionary<string, bool> dd;
                        dd = (Dictionary<string, bool>)Session["UpdateAll"];
                        // Assigning through the indexer sets the entry to true, adding it if the
                        // returned number was not in the list, so the next
                        // DoubleVerificationGateway call picks a different entry.
                        dd[regno.Trim()] = true;
                        Session["UpdateAll"] = dd;
                        DoubleVerificationGateway();
                    }
                    #endregion
            }
            else
            {
                div_status.InnerHtml = " Sorry, Your Request to visit Quatalor Bhavan is not registred. Please try again.";
            }
            #endregion
        }
        catch (Exception err)
        {

            div_status.InnerText=err.Message;
                 div_status.InnerText = "Some Technical Error Occured While Transcation";
        }
    }
    #endregion
    #region DoubleVerificationGateway
    /// <summary>
    /// Picks the first entry still false while enumerating the update-all dictionary, prices it
    /// with the museum or general cost function, and posts it to the gateway; the session state
    /// lets the loop resume when the reply returns. With no false entry left, it clears the state
    /// and reports completion. If the cost query returns no row, nothing is sent and the state is
    /// left as it is.
    /// </summary>
    private void DoubleVerificationGateway()
    {
        if (Session["UpdateAll"] != null)
        {
            Dictionary<string, bool> dd = (Dictionary<string, bool>)Session["UpdateAll"];
            if (dd.Count > 0)
            {
                string nextRegNo = "";
                foreach (string s in dd.Keys)
                {
                    if (!dd[s])
                    {
                        nextRegNo = s;
                        break;
                    }
                }

                if (nextRegNo != "")
                {
                    SqlCommand cmd = new SqlCommand();
                    // Same length rule as payement_update: a seventeen-character number is priced
                    // as a museum booking.
                    if (nextRegNo.Length == 17)
                    {
                        cmd.CommandText = "select dbo.CalCost_museum(@p_reg_no) amount";
                    }
                    else
                    {
                        cmd.CommandText = "select dbo.CalCost(@p_reg_no) amount";
                    }
                    cmd.Parameters.AddWithValue("@p_reg_no", nextRegNo);

                    DataSet ds = Ou1.fillGridP(cmd);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        SendToDoubleVerification(nextRegNo, ds.Tables[0].Rows[0]["amount"].ToString());
                        return;
                    }
                }
                else
                {
                    Session["UpdateAll"] = null;
                    lbl_msg.Text = "All pending request have been updated.";
                }
            }
        }
    } 
    #endregion
    #region update payment
    /// <summary>
    /// Writes the gateway result through a stored procedure and returns whatever ExecuteSP reports.
    /// A 17-character RB_REF_NO goes to SP_payement_update_museum and any other length goes to
    /// SP_payement_update.
    /// </summary>
    protected bool payement_update(string BankRefNo, double amount, string RB_REF_NO, string Status)
    {
        SqlCommand cmd = new SqlCommand();
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@BankRefNo", BankRefNo);
        cmd.Parameters.AddWithValue("@amount", amount);
        cmd.Parameters.AddWithValue("@RB_REF_NO", RB_REF_NO);
        cmd.Parameters.AddWithValue("@Status", Status);
        bool output = false;
        if (RB_REF_NO.Length == 17)
        {
            output = Ou1.ExecuteSP("SP_payement_update_museum", cmd);
        }
        else
        {
            output = Ou1.ExecuteSP("SP_payement_update", cmd);
        }
        return output;
    } 
    #endregion
    #region Search_data for reverification
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        lbl_msg.Text = "";
        div_status.InnerHtml = "";
        try
        {
            string strQry = string.Empty;

            // Selection 'M' queries the museum tables and cost function, and any other value
            // queries the general ones. Only rows with pay_mode 'E' are listed.
            if (ddl_visit_type.SelectedValue == "M")
            {
                // The where clause compares slot_date_time with itself, which holds for every row
                // with a non-null slot time, so each filter appended below can begin with 'and'.
                strQry = @" select ROW_NUMBER() over(order by si.slot_date_time)as srno,
                                                pd.RegNo,vr.name,Convert(char(10),vr.dob,103) dob,
                                                CONVERT(char(10),si.slot_date_time,103) visit_date,
                                                pd.adult,pd.children,dbo.CalCost_museum(pd.RegNo) as amount,
                                                ps.payment_status_name 'payment_status'
                                     from payment_details_museum pd inner join visitor_request_museum vr
                                       on pd.RegNo = vr.registration_no and pd.pay_mode='E'
                                     inner join slot_info_museum si
                                       on vr.slot_id = si.slot_id
                                      left join payment_status ps
                                       on pd.pay_status = ps.payment_status_code
                                  where si.slot_date_time = si.slot_date_time   ";
            }
            else
            {
                strQry = @" select ROW_NUMBER() over(order by si.slot_date_time)as srno,
                                                pd.RegNo,vr.name,Convert(char(10),vr.dob,103) dob,
                                                CONVERT(char(10),si.slot_date_time,103) visit_date,
                                                pd.adult,pd.children,dbo.CalCost(pd.RegNo) as amount,
                                                ps.payment_status_name 'payment_status'
                                     from payment_details pd inner join visitor_request vr
                                       on pd.RegNo = vr.registration_no and pd.pay_mode='E'
                                     inner join slot_info si
                                       on vr.slot_id = si.slot_id
                                      left join payment_status ps
                                       on pd.pay_status = ps.payment_status_code
                                  where si.slot_date_time = si.slot_date_time   ";

            }


            SqlCommand cmd = new SqlCommand();


            // Name without registration number gives a partial name match, narrowed by date of
            // birth when one is given. Registration number alone gives a partial match, and both
            // give an exact number plus a partial name. Neither applies no filter, so every
            // electronic payment row is returned.
            if (txtRegNo.Text.Trim() == "" && txtName.Text.Trim() != "")
            {
                if (txtDOB.Text.Trim() != "")
                {
                    string ddmm;
                    DateTime date1;
                    ddmm = Ot1.getddmmyy(txtDOB.Text.Trim());
                    // The entered date is normalised by getddmmyy, parsed, and reformatted as
                    // dd/MM/yyyy so it equals the style-103 text the query makes from vr.dob.
                    date1 = Convert.ToDateTime(ddmm);
                    strQry += " and vr.name like @p_name and Convert(char(10),vr.dob,103) = @p_dob ";
                    cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                    cmd.Parameters.AddWithValue("@p_dob", date1.ToString("dd/MM/yyyy"));
                }
                else
                {
                    strQry += " and vr.name like @p_name";
                    cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
                }

            }
            else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() == "")
            {
                strQry += " and pd.RegNo like @p_RegNo";
                cmd.Parameters.AddWithValue("@p_RegNo", "%" + txtRegNo.Text.Trim() + "%");
            }
            else if (txtRegNo.Text.Trim() != "" && txtName.Text.Trim() != "")
            {
                strQry += " and pd.RegNo= @p_RegNo and vr.name like @p_name";
                cmd.Parameters.AddWithValue("@p_RegNo", txtRegNo.Text.Trim());
                cmd.Parameters.AddWithValue("@p_name", "%" + txtName.Text.Trim() + "%");
            }
            strQry += " order by si.slot_date_time";
            cmd.CommandText = strQry;

            DataSet ds = Ou1.fillGridP(cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                gv1.DataSource = ds.Tables[0];
                gv1.DataBind();
            }
            else
            {
                lbl_msg.Text = "Data not found.";
            }
        }
        catch (Exception err)
        {
            div_status.InnerText = err.Message;
            div_status.InnerText = "Some Technical Error Occured While Transcation";
        }
    } 
    #endregion
    #region SendToDoubleVerification
    /// <summary>
    /// Builds 'rb_ref_no=&lt;reg&gt;|amount=&lt;amount&gt;|returnurl=&lt;configured url&gt;' and
    /// appends '|checkSum=' with the MD5CalcString of everything before it. It encrypts the whole
    /// with the same key file getdata decrypts with, then posts it as encdata to the configured
    /// gateway URL. For reg_no R1 and amount 200, the plain text starts
    /// 'rb_ref_no=R1|amount=200|returnurl='.
    /// </summary>
    protected void SendToDoubleVerification(string reg_no, string amount)
    {
        try
        {
            NameValueCollection nvc = new NameValueCollection();
            string data = "rb_ref_no=" + reg_no + "|";
            data = data + "amount=" + amount;
            data += "|returnurl=" + System.Configuration.ConfigurationManager.AppSettings["dv_return_url_museum2"];
            data = data + "|checkSum=" + Ou1.MD5CalcString(data);
            data = Ot1.Encrypt(data, Server.MapPath("key//RB-VISIT.key"));
            nvc.Add("encdata", data);
            nvc.Add("merchant_code", "MERCHANT_CODE");
            HttpHelper.RedirectAndPOST(this.Page, System.Configuration.ConfigurationManager.AppSettings["sbi_double_verification_url"], nvc);
        }
        catch (Exception)
        {
            lbl_msg.Text = "Unknown error occured while connecting to payment gateway";
        }
    } 
    #endregion
    #region GridView

    /// <summary>
    /// Each grid link carries the registration number in CommandName and the amount in
    /// CommandArgument, and both are trimmed before the request is sent.
    /// </summary>
    protected void lnkGvVerify_Click(object sender, EventArgs e)
    {
      LinkButton  lnk =(LinkButton)sender;
        SendToDoubleVerification(lnk.CommandName.Trim(), lnk.CommandArgument.Trim());
    }
    #endregion
    #region update all
    /// <summary>
    /// Collects every pending ('P') electronic payment from both payment tables, starts each as not
    /// yet verified in Session["UpdateAll"], and sends the first one. UNION returns distinct
    /// values, so Add does not meet the same number twice from the query. On any error the state is
    /// cleared, so a later click starts afresh.
    /// </summary>
    protected void updateAll()
    {
       
        try
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @" select pd.RegNo
                              from payment_details pd 
                              where pd.pay_status='P' and pay_mode='E'
                              union select RegNo from payment_details_museum
                              where pay_status='P' and pay_mode='E'";
                              
            DataSet ds = Ou1.fillGridP(cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                Dictionary<string,bool> dd = new Dictionary<string, bool>();
                
                dd = new Dictionary<string,bool>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dd.Add(dr[0].ToString(), false);
                }
                Session["UpdateAll"] = dd;
                DoubleVerificationGateway();
                
            }
            else
            {
                lbl_msg.Text = "Data not found.";
            }
        }
        catch (Exception err)
        {
            Session["UpdateAll"] = null;
            div_status.InnerText = err.Message;
            div_status.InnerText = "Some Technical Error Occured While Transcation";
        }
    }

    protected void btnUpdateAllPending_Click(object sender, EventArgs e)
    {
        updateAll();
    }
    #endregion
    }
}
