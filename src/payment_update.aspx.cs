/*
 * Lets an admin upload one XML file and passes its whole text to proc_payment_details_update_xml,
 * listing the rows the procedure returns in a grid. btnSubmit_Click checks the extension and
 * content type, then saves the file to a single fixed path under writereaddata, replacing any
 * earlier one. The file is kept only if check_xml can read it to the end, and the saved copy is
 * then read back as the procedure's parameter.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using code_src;

namespace visitor_emanegment
{
    public partial class payment_update : System.Web.UI.Page
    {
        utility Ou1 = new utility();
        tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {

            string[] UserRoles = System.Web.Security.Roles.GetRolesForUser();
            // Only admins may import the bank file here, checked on every request; the redirect
            // ends the response, so nothing else runs.
            if (!Ou1.allow_roles(new string[] { "admin" }, UserRoles))
            {
                Response.Redirect("Error.aspx");
                return;
            }
            else if (!IsPostBack)
            {
                // The grid area stays hidden until an import returns rows.
                div_grid.Visible = false;
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing first means a failed or empty import never leaves the previous rows on
                // screen.
                gv1.DataSource = null;
                gv1.DataBind();
                lblMsg.Text = "";
                if (upXML.HasFile)
                {
                    string filetyp = upXML.FileName.ToString();
                    // The extension is the text after the last '.', lower-cased: 'pay.XML' gives
                    // 'xml' and passes, while a name with no dot yields the whole name and fails.
                    filetyp = filetyp.Substring(filetyp.LastIndexOf(".") + 1).ToLower();
                    if (filetyp != "xml")
                    {
                        lblMsg.Visible = true;
                        lblMsg.Text = "Invalid File";
                        return;
                    }

                    string content_type = upXML.PostedFile.ContentType;

                    // The browser-reported type must be exactly text/xml, so application/xml is
                    // also refused.
                    if (content_type != "text/xml")
                    {
                        lblMsg.Visible = true;
                        lblMsg.Text = "Invalid File";
                        return;
                    }

                    string save_path_xml = Server.MapPath("~/writereaddata/LANSAVIA.XML");

                    if (File.Exists(save_path_xml))
                    {
                        File.Delete(save_path_xml);
                    }
                    upXML.PostedFile.SaveAs(save_path_xml);

                    //code to check for well- formed xml file
                    if (!check_xml(save_path_xml))
                    {
                        lblMsg.Visible = true;
                        lblMsg.Text = "Invalid File";
                        // A file that fails the check is deleted, so no bad file remains at the
                        // fixed path.
                        if (File.Exists(save_path_xml))
                        {
                            File.Delete(save_path_xml);
                        }
                        return;
                    }
                }

                // Only a file uploaded with this submit is imported, never the one left from the
                // last upload.
                string save_path_xml_read = Server.MapPath("~/writereaddata/LANSAVIA.XML");
                string all_str_xml = string.Empty;

                if (upXML.HasFile && File.Exists(save_path_xml_read))
                {
                    all_str_xml = File.ReadAllText(save_path_xml_read);
                }

                // With no file chosen the text stays empty, and the submit does nothing but clear
                // the grid.
                if (all_str_xml != string.Empty)
                {

                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandText = @"proc_payment_details_update_xml";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@pXMLString", all_str_xml);
                    DataSet ds = Ou1.fillGridP(cmd);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        gv1.DataSource = ds.Tables[0];
                        gv1.DataBind();
                        div_grid.Visible = true;
                    }
                    else
                    {
                        lblMsg.Text = "Data not found";
                    }
                }

            }

            catch (Exception ex)
            {
                lblMsg.Text = "Error with Data";
            }
        }

        /// <summary>
        /// Reports whether the file is well-formed XML by reading every node, returning false on
        /// the first exception; an empty file also fails because it has no root element. With
        /// XmlResolver null, external DTDs and entities are not fetched while reading.
        /// </summary>
        protected bool check_xml(string xmlFile)
        {
            //Creating XmlTextReader object
            using (System.Xml.XmlTextReader objXmlTextReader = new System.Xml.XmlTextReader(xmlFile))
            {
                objXmlTextReader.XmlResolver = null;
                try
                {
                    //Calling Read method for reading the xml
                    while (objXmlTextReader.Read())
                    {
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
