using System.IO;
using System.Web;
using System.Web.SessionState;

namespace visitor_emanegment
{
    /// <summary>
    /// Serves ~/writereaddata/&lt;registration no&gt;.jpg ('/' in the number turned into '_') for the
    /// registration number the calling page put in Session["Sn_RegNo"].
    /// </summary>
    public class Get_Photo : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            Serve(context, "", ".jpg", "image/jpeg");
        }

        internal static void Serve(HttpContext context, string prefix, string extension, string contentType, char separator = '_')
        {
            object reg_no = context.Session["Sn_RegNo"];
            string path = reg_no == null ? null : context.Server.MapPath("~/writereaddata/" + prefix + reg_no.ToString().Trim().Replace('/', separator) + extension);
            if (path == null || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = contentType;
            context.Response.WriteFile(path);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }

    /// <summary>Serves ~/writereaddata/&lt;registration no&gt;.pdf for Session["Sn_RegNo"].</summary>
    public class Get_pdf : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            Get_Photo.Serve(context, "", ".pdf", "application/pdf");
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Serves ~/writereaddata/perm_ltr_&lt;registration no as written&gt;.pdf for Session["Sn_RegNo"], the file
    /// that Search.aspx links.
    /// </summary>
    public class get_pdf_perm_ltr : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            Get_Photo.Serve(context, "perm_ltr_", ".pdf", "application/pdf", '/');
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
