/*
 * Writes, as XML, the approved visitor_request rows for the registration_no request value whose
 * slot is on today's date; unlike the other two lookups, this query has no payment condition.
 */
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;

namespace visitor_emanegment
{
    public class visitor_info1 : IHttpHandler
    {
        public code_src.utility Ou1 = new code_src.utility();

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/xml";
            // Request[...] checks the query string, form, cookies and server variables in turn;
            // GetXml serializes the whole DataSet, so a registration with no match yields XML
            // without rows.
            context.Response.Write(GetData(context.Request["registration_no"]).GetXml());
        }

        public DataSet GetData(string registration_no)
        {
            System.Data.SqlClient.SqlCommand objCommand = new System.Data.SqlClient.SqlCommand();
            objCommand.Parameters.AddWithValue("@registration_no", registration_no);
            string strQuery = "select * from visitor_request where approval='true' and registration_no = @registration_no";
            strQuery += " and slot_id in (select slot_id from slot_info ";
            strQuery += " where convert(char,slot_date_time,103) = convert(char,getdate(),103)) ";
            objCommand.CommandText = strQuery;
            DataSet da = new DataSet();
            da = Ou1.fillGridP(objCommand);
            Ou1.CloseCon();
            return da;
        }

        /// <summary>
        /// Returning true lets ASP.NET reuse one instance, including its Ou1 field, for later
        /// requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

    }
}
