/*
 * Imports a payment XML file in two steps for admins and users. The popup's btn_Attach_Click
 * checks the upload, saves it under a name built from the client address and the file name, and
 * records the file name in lbl_xml_file_name. btnSubmit_Click later rebuilds that saved name from
 * the label and the client address, reads the file and passes its text to
 * proc_payment_details_update_xml, listing the rows returned. The label and the saved file are the
 * only state the two steps share.
 */
using System;
using System.Linq;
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
    public partial class payment_verification_xml : System.Web.UI.Page
    {
        utility Ou1 = new utility();
        tools Ot1 = new tools();

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {

                string[] UserRoles = System.Web.Security.Roles.GetRolesForUser();
                if (Ou1.allow_roles(new string[] { "admin","user" }, UserRoles))
                {
                    div_grid.Visible = false;
                }
                else
                {
                    // Redirect with false does not end the response, so the return is what stops
                    // Page_Load here.
                    Response.Redirect("Error.aspx", false);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the attach popup with its messages cleared.
        /// </summary>
        protected void lnk_fileAtt_Click(object sender, EventArgs e)
        {
            mdl_xml.Show();
            lbl_panelMsg.Text = "";
            lbl_size.Text = "";
            btn_Attach.Visible = true;
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                gv1.DataSource = null;
                gv1.DataBind();
                lblMsg.Text = "";
                string XML_path = "";
                // An empty label means nothing was attached, or the last attach failed the XML
                // check and cleared it.
                if (lbl_xml_file_name.Text.Trim() != "")
                {
                    string client_id = Request.ServerVariables["REMOTE_ADDR"];
                    string f_name = lbl_xml_file_name.Text.Trim();
                    // This must produce the name btn_Attach_Click saved under, or File.Exists
                    // fails and the submit shows nothing.
                    f_name = Ot1.filter_alfa_numeric(client_id + f_name);
                    XML_path = Server.MapPath("~/writereaddata/" + f_name);

                    //// get data from xml file
                    string all_str_xml = string.Empty;
                    if (File.Exists(XML_path))
                    {
                        all_str_xml = File.ReadAllText(XML_path);
                    }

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
                else
                {
                    lblMsg.Text = "Upload File Please";
                }

            }

            catch (Exception ex)
            {
                lblMsg.Text = "Error with Data";
            }
        }

        /// <summary>
        /// Performs the same check as on payment_update: it returns true only when every node reads
        /// without an exception, and external resources stay unresolved because XmlResolver is
        /// null.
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

        /// <summary>
        /// Validates and stores the upload from the popup. Each rejection writes its message to
        /// lbl_panelMsg and calls mdl_xml.Show() again, so the message is seen inside the reopened
        /// popup.
        /// </summary>
        protected void btn_Attach_Click(object sender, EventArgs e)
        {
            try
            {
                lbl_panelMsg.Visible = false;
                if (upXML.HasFile)
                {
                    string filetyp = upXML.FileName.ToString();
                    // Lower-casing makes 'a.XML' give 'xml'; the extension must be xml and the
                    // reported type text/xml.
                    filetyp = filetyp.Substring(filetyp.LastIndexOf(".") + 1).ToLower();
                    if (filetyp != "xml" && filetyp != "XML")
                    {
                        lbl_panelMsg.Visible = true;
                        lbl_panelMsg.Text = "Invalid File";
                        mdl_xml.Show();
                        return;
                    }

                    string content_type = upXML.PostedFile.ContentType;

                    if (content_type != "text/xml")
                    {
                        lbl_panelMsg.Visible = true;
                        lbl_panelMsg.Text = "Invalid File";
                        mdl_xml.Show();
                        return;
                    }

                    string client_id = Request.ServerVariables["REMOTE_ADDR"];
                    string f_name = upXML.FileName.ToString();
                    // The label shows the HTML-encoded file name, and btnSubmit_Click builds its
                    // path from this label text.
                    lbl_xml_file_name.Text = Microsoft.Security.Application.Encoder.HtmlEncode(f_name);
                    // The client address is put in front of the file name before filtering, so the
                    // saved name depends on both.
                    f_name = Ot1.filter_alfa_numeric(client_id + f_name);

                    string save_path_xml = Server.MapPath("~/writereaddata/" + f_name);

                    upXML.PostedFile.SaveAs(save_path_xml);
                    long bytes_len = Convert.ToInt32(upXML.FileBytes.Length.ToString());

                    //code to check for well- formed xml file
                    if (!check_xml(save_path_xml))
                    {
                        lbl_panelMsg.Visible = true;
                        lbl_panelMsg.Text = "Invalid File";
                        mdl_xml.Show();
                        // A file that is not well-formed is deleted and the label cleared, so a
                        // later submit asks for an upload instead of importing it.
                        if (File.Exists(save_path_xml))
                        {
                            File.Delete(save_path_xml);
                        }
                        lbl_xml_file_name.Text = "";
                        return;
                    }
                }
                else
                {
                    // With no file chosen, the popup stays open with a prompt and the label keeps
                    // any earlier name.
                    lbl_panelMsg.Visible = true;
                    mdl_xml.Show();
                    lbl_panelMsg.Text = "Upload File Please";
                }
            }

            catch (Exception ex)
            {
                // Any exception only produces a browser alert, with no detail.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('Error');", true);
            }
        }
    }
}
