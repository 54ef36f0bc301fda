using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.WebControls;

namespace code_src
{
    /// <summary>
    /// Data access for the pages over the "visitor" connection string, role checks and the
    /// staff password checks.
    /// Passwords: aspnet_Membership.Password holds the uppercase hex SHA-256 of the UTF-8 typed
    /// password (PasswordFormat 0); the browser sends that hash, or for a sign-in the uppercase
    /// hex SHA-256 of (stored hash + the session random value).
    /// </summary>
    public class utility
    {
        private string constr = ConfigurationManager.ConnectionStrings["visitor"].ConnectionString;
        /// <summary>Connections of the readers handed out, open until CloseCon.</summary>
        private List<SqlConnection> open_cons = new List<SqlConnection>();

        /// <summary>Runs a query text and returns its result sets.</summary>
        public DataSet fillGrid(string sql)
        {
            return fillGridP(new SqlCommand(sql));
        }

        /// <summary>Runs the command (text or the procedure type the caller set) and returns its result sets.</summary>
        public DataSet fillGridP(SqlCommand cmd)
        {
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(constr))
            {
                cmd.Connection = con;
                new SqlDataAdapter(cmd).Fill(ds);
            }
            return ds;
        }

        /// <summary>Opens a reader on a connection of its own that stays open until CloseCon.</summary>
        public SqlDataReader GetReaderP(SqlCommand cmd)
        {
            SqlConnection con = new SqlConnection(constr);
            con.Open();
            open_cons.Add(con);
            cmd.Connection = con;
            return cmd.ExecuteReader();
        }

        /// <summary>Closes the connections of the readers handed out so far.</summary>
        public void CloseCon()
        {
            foreach (SqlConnection con in open_cons)
            {
                con.Close();
            }
            open_cons.Clear();
        }

        /// <summary>Runs the stored procedure name with the command's parameters; true when no error was raised.</summary>
        public bool ExecuteSP(string name, SqlCommand cmd)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(constr))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = name;
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                new tools().Log(name + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>Runs the stored procedure name with the command's parameters and returns its result sets.</summary>
        public DataSet ExeDataSetSP(string name, SqlCommand cmd)
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = name;
            return fillGridP(cmd);
        }

        /// <summary>Fills the dropdown from a query text.</summary>
        public void bindddl(string sql, DropDownList ddl, string value, string text)
        {
            bindddlP(new SqlCommand(sql), ddl, value, text);
        }

        /// <summary>Fills the dropdown from the command's first result set.</summary>
        public void bindddlP(SqlCommand cmd, DropDownList ddl, string value, string text)
        {
            ddl.DataSource = fillGridP(cmd).Tables[0];
            ddl.DataValueField = value;
            ddl.DataTextField = text;
            ddl.DataBind();
        }

        /// <summary>True when the user has any of the allowed roles.</summary>
        public bool allow_roles(string[] allowed, string[] userRoles)
        {
            return userRoles != null && allowed.Intersect(userRoles).Any();
        }

        /// <summary>True when hash is SHA-256 of the stored password hash followed by rnd.</summary>
        public bool verify_user(Guid userId, string hash, string rnd)
        {
            string stored = stored_pwd(userId);
            return stored != null && string.Equals(sha256(stored + rnd), hash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when hash is the stored password hash.</summary>
        public bool verify_old_pwd(Guid userId, string hash)
        {
            return string.Equals(stored_pwd(userId), hash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Stores hash as the user's password and returns the message to show.</summary>
        public string chgpwd(string userId, string hash)
        {
            SqlCommand cmd = new SqlCommand("update aspnet_Membership set Password = @pwd, PasswordFormat = 0, LastPasswordChangedDate = @now where UserId = @userid");
            cmd.Parameters.AddWithValue("@pwd", hash.ToUpperInvariant());
            cmd.Parameters.AddWithValue("@now", DateTime.UtcNow);
            cmd.Parameters.AddWithValue("@userid", new Guid(userId));
            using (SqlConnection con = new SqlConnection(constr))
            {
                cmd.Connection = con;
                con.Open();
                return cmd.ExecuteNonQuery() > 0 ? "Password changed successfully" : "Password could not be changed";
            }
        }

        /// <summary>MD5 of the UTF-8 bytes as 32 lowercase hex characters.</summary>
        public string MD5CalcString(string text)
        {
            using (MD5 md5 = MD5.Create())
                return hex(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>True when a bank reply ends in "|checkSum=" and the MD5CalcString of the text before it.</summary>
        public bool checksum_matches(string reply)
        {
            int at = reply.LastIndexOf("|checkSum=");
            return at > 0 && string.Equals(reply.Substring(at + 10).Trim(), MD5CalcString(reply.Substring(0, at)), StringComparison.OrdinalIgnoreCase);
        }

        private string stored_pwd(Guid userId)
        {
            SqlCommand cmd = new SqlCommand("select Password from aspnet_Membership where UserId = @userid");
            cmd.Parameters.AddWithValue("@userid", userId);
            using (SqlConnection con = new SqlConnection(constr))
            {
                cmd.Connection = con;
                con.Open();
                return cmd.ExecuteScalar() as string;
            }
        }

        private static string sha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return hex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
