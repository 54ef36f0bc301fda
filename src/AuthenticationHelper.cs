/*
 * Checks a user name and password pair for a service login. Validate rejects a null or empty value
 * in either field, then passes the pair to AuthenticateUser, which compares them with two
 * application settings. A rejected pair always surfaces as a thrown exception, and returning
 * normally is the only signal that the pair was accepted.
 */
using System;
using System.IdentityModel.Selectors;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;

namespace visitor_emanegment
{
    public class AuthenticationHelper : UserNamePasswordValidator
    {
        SqlConnection Conn;
        SqlCommand Cmd;
        SqlDataReader Reader;
        public override void Validate(string userName, string password)
        {
            // The empty check comes first, so AuthenticateUser never calls Trim on a null value.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                throw new Exception("User Name or Password cannot be null");
            }
            else
            {
                if (!AuthenticateUser(userName, password))
                {
                    throw new Exception("Invalid User Name or Password");
                }
            }
        
        }
        private bool AuthenticateUser(string userName, string password)
        {
        
            // Both values are trimmed first, so leading or trailing spaces in either credential
            // still match. The accepted pair is the service_user_name / service_password settings.
            if (userName.Trim() == ConfigurationManager.AppSettings["service_user_name"] && password.Trim() == ConfigurationManager.AppSettings["service_password"])
            {
                return true;
            }
            else
            {
                return false;
            }
 
        }
    }
}
