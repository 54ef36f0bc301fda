// Local stand-in for the AntiXSS library, AntiXSSLibrary.dll (not the real one): HTML encoding
// of text as the pages call it.
using System.Text;

namespace Microsoft.Security.Application
{
    public static class Encoder
    {
        public static string HtmlEncode(string input)
        {
            return HtmlEncode(input, false);
        }

        /// <summary>Encodes &lt; &gt; &amp; " and ' for use as HTML text; null stays null.</summary>
        public static string HtmlEncode(string input, bool useNamedEntities)
        {
            if (input == null)
                return null;
            StringBuilder sb = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                switch (c)
                {
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '&': sb.Append("&amp;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
    }
}
