/*
 * Exposes a WCF operation that returns today's approved, paid bookings for a registration number
 * as visitor_info_member objects. GetDataDS searches the regular visitor tables first and turns to
 * the museum tables only when that search finds no rows, tagging results with a visit_type column
 * of R or M. GetDataLST then flattens every row of every returned table into one member each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Data.SqlClient;
using System.Data;


namespace visitor_emanegment
{
    /// <summary>
    /// Required means the service activates only when hosted with ASP.NET compatibility mode
    /// enabled.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class visitor_info : Ivisitor_info
    {
        public code_src.utility Ou1 = new code_src.utility();

        public List<visitor_info_member> GetDataLST(string registration_no)
        {
            DataSet objDataSet = GetDataDS(registration_no);
            List<visitor_info_member> employees = new List<visitor_info_member>();
            // Every column goes through ToString and Trim, so database nulls become empty strings;
            // each listed column, including district and name1 to name10, must exist in the result
            // or the row indexer throws.
            foreach (DataTable dtData in objDataSet.Tables)
            {
                foreach (DataRow dr in dtData.Rows)
                {
                    employees.Add(new visitor_info_member
                    {
                        name = dr["name"].ToString().Trim(),
                        nationality = dr["nationality"].ToString().Trim(),
                        address1 = dr["address1"].ToString().Trim(),
                        address2 = dr["address2"].ToString().Trim(),
                        state= dr["state"].ToString().Trim(),
                        passport_no = dr["passport_no"].ToString().Trim(),
                        tel_no= dr["tel_no"].ToString().Trim(),
                        mob_no= dr["mob_no"].ToString().Trim(),
                        email= dr["email"].ToString().Trim(),
                        visitor_no = dr["visitor_no"].ToString().Trim(),
                        district = dr["district"].ToString().Trim(),
                        visit_type = dr["visit_type"].ToString().Trim(),
                        name1 = dr["name1"].ToString().Trim(), 
                        name2 = dr["name2"].ToString().Trim(), 
                        name3 = dr["name3"].ToString().Trim(), 
                        name4 = dr["name4"].ToString().Trim(), 
                        name5 = dr["name5"].ToString().Trim(), 
                        name6 = dr["name6"].ToString().Trim(), 
                        name7 = dr["name7"].ToString().Trim(), 
                        name8 = dr["name8"].ToString().Trim(), 
                        name9 = dr["name9"].ToString().Trim(), 
                        name10 = dr["name10"].ToString().Trim()
                    });
                }
            }
            return employees;
        }

        public DataSet GetDataDS(string registration_no)
        {
            SqlCommand objCommand = new SqlCommand();
            objCommand.Parameters.AddWithValue("@registration_no", registration_no);

            // Applies the same filter as the page lookup, adding a constant visit_type column set
            // to R.
            string strQuery = @" select *,'R' visit_type from visitor_request vr join payment_details pd
            on vr.registration_no=pd.RegNo
            where approval='true' and pd.pay_status in('S','D','T') and registration_no = @registration_no
            and slot_id in (select slot_id from slot_info 
            where convert(char,slot_date_time,103) = convert(char,getdate(),103)) ";
            objCommand.CommandText = strQuery;
            DataSet objDataSet = Ou1.fillGridP(objCommand);
            Ou1.CloseCon();

            // The fallback reuses objCommand, so the @registration_no parameter carries over and
            // only the query text changes.
            if (objDataSet.Tables[0].Rows.Count==0)
            {
                // The literal is 'M ' with a trailing space, which GetDataLST's Trim reduces to
                // "M".
                strQuery = @" select *,'M 'visit_type from visitor_request_museum vr join payment_details_museum pd
                on vr.registration_no=pd.RegNo
                where approval='true' and pd.pay_status in('S','D','T') and registration_no = @registration_no 
                and slot_id in (select slot_id from slot_info_museum 
                where convert(char,slot_date_time,103) = convert(char,getdate(),103)) ";
                objCommand.CommandText = strQuery;
                objDataSet = Ou1.fillGridP(objCommand);
            }
            // Reached on both paths, so the connection is closed after whichever query ran last.
            Ou1.CloseCon();
            return objDataSet;
        }

    }
}
