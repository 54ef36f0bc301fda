/*
 * WCF service, run with ASP.NET compatibility required, that returns stored SMS records with an id
 * greater than the caller's value. broadcast_sms takes the DataSet from GetDataDS and flattens the
 * rows of every table in it into sms_content objects.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ServiceModel.Activation;

namespace visitor_emanegment
{
    /// <summary>
    /// Required mode means the service starts only when the host enables ASP.NET compatibility.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class sms_pull : Isms_pull
    {
        public code_src.utility Ou1 = new code_src.utility();

        public List<sms_content> broadcast_sms(int ID)
        {
            DataSet ds = GetDataDS(ID);

            List<sms_content> lis = new List<sms_content>();
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    lis.Add(new sms_content()
                    {
                        Id = dr["id"].ToString().Trim(),
                        sms_date = (DateTime)dr["Time"],
                        mob_no = dr["mobno"].ToString().Trim(),
                        sms = dr["message"].ToString().Trim()
                    });
                }
            }
            return lis;
        }

        public DataSet GetDataDS(int ID)
        {
            SqlCommand cmd = new SqlCommand();

            cmd.Parameters.AddWithValue("@id", ID);

            // The comparison is strictly greater: a caller passing the highest id it already holds
            // gets only newer rows. For example, ids 5, 6 and 7 with ID 5 return 6 and 7.
            string cmdText = @" select * from sms_info where id > @id";

            cmd.CommandText = cmdText;
            DataSet ds = Ou1.fillGridP(cmd);
            Ou1.CloseCon();

            return ds;
        }
    }
}
