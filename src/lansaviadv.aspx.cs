/*
 * On first load, reads the posted encdata field and decrypts it with the key file under the key
 * folder. The plaintext is split on '|' into name=value pairs, from which the bank reference,
 * registration number, amount and status are taken. A missing field or malformed pair throws and
 * is swallowed by the empty catch.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlClient;

namespace visitor_emanegment
{
    public partial class lansaviadv : System.Web.UI.Page
    {
        public code_src.utility Ou1 = new code_src.utility();
        public code_src.tools Ot1 = new code_src.tools();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                getdata();
            }
        }

        private void getdata()
        {
            try
            {
                var data = HttpContext.Current.Request.Form["encdata"]; 
                string resbank = data.ToString();

                string merchant_data = Ot1.Decrypt(resbank, Server.MapPath("key//RB-VISIT.key"));
                string[] val = merchant_data.Split('|');
                string BankRefNo = string.Empty, RB_REF_NO = string.Empty, Amount = string.Empty, Status = string.Empty;
                // Matching is by substring, so a later matching pair overwrites an earlier one. A
                // pair containing 'Status_desc' is kept out of Status, and a matched pair without
                // '=' throws.
                for (int a = 0; a < val.Length; a++)
                {
                    if (val[a].Contains(@"BankRefNo"))
                    {
                        BankRefNo = val[a].Split('=')[1];
                    }
                    if (val[a].Contains(@"RB_REF_NO"))
                    {
                        RB_REF_NO = val[a].Split('=')[1];
                    }
                    if (val[a].Contains(@"Amount"))
                    {
                        Amount = val[a].Split('=')[1];
                    }
                    if (!val[a].Contains(@"Status_desc"))
                    {
                        if (val[a].Contains(@"Status"))
                        {
                            Status = val[a].Split('=')[1];
                        }
                    }
                }

                // A literal "null" bank reference is replaced with "N.A".
                if (BankRefNo.Trim() == "null")
                {
                    BankRefNo = "N.A";
                }


            }
            catch (Exception)
            {

            }
        }
    }
}
