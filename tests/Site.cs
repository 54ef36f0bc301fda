using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Xunit;

namespace visitor_tests
{
    /// <summary>Starts the whole stack once (site.sh start) on a port of its own and stops it at the end.</summary>
    public sealed class SiteFixture : IDisposable
    {
        public readonly string BaseUrl, GatewayUrl, SiteRoot;
        /// <summary>
        /// state is a temp folder named by the process id, so concurrent test processes get
        /// separate folders; Dispose deletes it.
        /// </summary>
        readonly string root, state;
        readonly int pgPort;
        readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Passed into every site.sh run, so each verb sees the same ports and folders.
        /// </summary>
        readonly Dictionary<string, string> env = new Dictionary<string, string>();

        public SiteFixture()
        {
            root = Environment.GetEnvironmentVariable("VISITOR_ROOT") ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            state = Path.Combine(Path.GetTempPath(), "visitor-tests-" + Environment.ProcessId);
            // Every other port is an offset of this base. The default 18080 gives SQL 38080,
            // PostgreSQL 39080, gateway 40080 and SMTP 41080. A base above 42535 pushes the SMTP
            // port past 65535.
            int port = int.Parse(Environment.GetEnvironmentVariable("TEST_SITE_PORT") ?? "18080");
            env["SITE_PORT"] = port.ToString();
            env["SQL_PORT"] = (port + 20000).ToString();
            env["PG_PORT"] = (port + 21000).ToString();
            env["GATEWAY_PORT"] = (port + 22000).ToString();
            env["SMTP_PORT"] = (port + 23000).ToString();
            env["STATE_DIR"] = state;
            env["SITE_ROOT"] = SiteRoot = Path.Combine(state, "site");
            env["SITE_COPY"] = "1";
            BaseUrl = "http://127.0.0.1:" + port + "/";
            GatewayUrl = "http://127.0.0.1:" + (port + 22000) + "/";
            pgPort = port + 21000;
            // Stop before start clears a stack left on these ports; Run ignores a failing stop, so
            // this also works when nothing runs.
            Run("stop");
            Run("start");
        }

        /// <summary>Tells the bank stand-in that the payment of this registration number is paid.</summary>
        public void BankPays(string regNo) =>
            http.PostAsync(GatewayUrl + "control/pay?ref=" + Uri.EscapeDataString(regNo), null).Result.EnsureSuccessStatusCode();

        /// <summary>The SMS the SMS-gateway stand-in received, as its JSON text.</summary>
        public string Sms() => http.GetStringAsync(GatewayUrl + "control/sms").Result;

        /// <summary>The mails the mail sink received, as raw text.</summary>
        public List<string> Mails()
        {
            // Mail files are read from state/mail/new oldest first by write time; there is an
            // empty list until the folder exists.
            string dir = Path.Combine(state, "mail", "new");
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).ToList() : new List<string>();
        }

        /// <summary>Runs SQL in the stack's PostgreSQL (lower-case names) and returns its rows, fields split by '|'.</summary>
        public List<string[]> Db(string sql)
        {
            var psi = new ProcessStartInfo("psql") { RedirectStandardOutput = true, RedirectStandardError = true };
            // -A and -t print unaligned rows without headers, one line per row with fields split
            // by "|". ON_ERROR_STOP makes a failing statement end psql with a nonzero code.
            foreach (var a in new[] { "-h", "127.0.0.1", "-p", pgPort.ToString(), "-U", "postgres", "-d", "visitor", "-At", "-v", "ON_ERROR_STOP=1", "-c", sql })
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd(), error = p.StandardError.ReadToEnd();
            p.WaitForExit();
            // The exception carries the SQL and psql's error text.
            if (p.ExitCode != 0) throw new Exception(sql + ": " + error);
            // Blank lines are dropped, so a query with no rows gives an empty list. A value that
            // holds "|" or a newline is split as well.
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('|')).ToList();
        }

        /// <summary>A staff account in the stack's database (site.sh adduser).</summary>
        public void AddUser(string name, string role, string password) => Run("adduser", name, role, password);

        void Run(params string[] args)
        {
            // The first argument is the site.sh verb, used for the failure rule and message.
            string verb = args[0];
            var psi = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(root, "site.sh"));
            foreach (var a in args) psi.ArgumentList.Add(a);
            foreach (var kv in env) psi.Environment[kv.Key] = kv.Value;
            using var p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEndAsync().Result + p.StandardError.ReadToEnd();
            p.WaitForExit();
            // A failing stop is ignored; any other failing verb throws with the script output and
            // every log file.
            if (p.ExitCode != 0 && verb != "stop")
                throw new Exception("site.sh " + verb + " failed: " + output + Logs());
        }

        public string Logs()
        {
            // Empty until the state folder exists; otherwise each *.log file follows a "== path"
            // header.
            if (!Directory.Exists(state)) return "";
            return string.Join("\n", Directory.GetFiles(state, "*.log").Select(f => "== " + f + "\n" + File.ReadAllText(f)));
        }

        public void Dispose()
        {
            Run("stop");
            // A folder that cannot be deleted is left in place.
            try { Directory.Delete(state, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// The name must match the [Collection("site")] on test classes for them to share the fixture.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>A browser over HTTP: keeps cookies, follows redirects, posts Web Forms back with their hidden fields.</summary>
    public sealed class Browser
    {
        readonly HttpClient http;
        readonly string baseUrl;
        /// <summary>
        /// Handed to the handler, so every request of this Browser shares these cookies, and Cookie
        /// reads from them.
        /// </summary>
        public readonly CookieContainer Cookies = new CookieContainer();
        public Uri Url;
        public HttpStatusCode Status;
        public string Html;
        public IHtmlDocument Doc;
        /// <summary>
        /// Paths without the leading slash, one for each Location hop of the last request.
        /// </summary>
        public readonly List<string> Redirects = new List<string>();
        /// <summary>
        /// When false, Send stops at the first redirect and keeps the 3xx response as the page,
        /// while still recording its target.
        /// </summary>
        public bool FollowRedirects = true;

        public Browser(SiteFixture site)
        {
            baseUrl = site.BaseUrl;
            // Automatic redirects are off, so Send can follow each hop itself and record it.
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(120) };
            // As a current browser: the site then renders its client scripts and validators as users get them.
            http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux aarch64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0.0.0 Safari/537.36");
        }

        /// <summary>
        /// An empty string when the page has no body.
        /// </summary>
        public string Text => Doc.Body?.TextContent ?? "";

        /// <summary>
        /// The path is resolved against the base URL; a leading slash would resolve from the host
        /// root.
        /// </summary>
        public Task Get(string path) => Send(HttpMethod.Get, new Uri(new Uri(baseUrl), path), null);

        async Task Send(HttpMethod method, Uri url, HttpContent content)
        {
            // At most ten requests. A response outside 300–399, or one without Location, ends the
            // loop. After a redirect the next request is a GET without a body, so a posted form is
            // not sent again. For example, a submit answered by 302 to guide_confirmation.aspx
            // records that path and GETs it. After ten hops the last response stays as the page.
            Redirects.Clear();
            for (int i = 0; i < 10; i++)
            {
                var resp = await http.SendAsync(new HttpRequestMessage(method, url) { Content = content });
                Status = resp.StatusCode;
                Html = await resp.Content.ReadAsStringAsync();
                Url = url;
                if ((int)resp.StatusCode < 300 || (int)resp.StatusCode > 399 || resp.Headers.Location == null) break;
                url = new Uri(url, resp.Headers.Location);
                Redirects.Add(url.AbsolutePath.TrimStart('/'));
                if (!FollowRedirects) break;
                method = HttpMethod.Get;
                content = null;
            }
            // Only the final response is parsed; Doc is replaced even when it is an error page.
            Doc = new HtmlParser().ParseDocument(Html);
        }

        /// <summary>A request the browser makes on its own for the page (an image, the favicon), with the same cookies.</summary>
        public async Task<HttpStatusCode> Fetch(string path) => (await http.GetAsync(new Uri(new Uri(baseUrl), path))).StatusCode;

        /// <summary>The element whose id is id or ends with "_" + id.</summary>
        public IElement Find(string id) =>
            Doc.All.FirstOrDefault(e => e.Id == id) ?? Doc.All.FirstOrDefault(e => e.Id != null && e.Id.EndsWith("_" + id));

        /// <summary>
        /// Prefers the name attribute; without one, underscores in the id become '$'.
        /// </summary>
        string NameOf(string id)
        {
            var e = Find(id) ?? throw new Exception("no control " + id + " on " + Url + "\n" + Html);
            return e.GetAttribute("name") ?? e.Id.Replace('_', '$');
        }

        /// <summary>The values the browser would post for the first form, as it stands.</summary>
        List<KeyValuePair<string, string>> FormValues()
        {
            // Only the first form is read, as Post posts only that form.
            var form = Doc.Forms.First();
            var values = new List<KeyValuePair<string, string>>();
            foreach (var e in form.Elements)
            {
                string name = e.GetAttribute("name");
                // As in a browser, unnamed or disabled controls are not posted.
                if (string.IsNullOrEmpty(name) || e.HasAttribute("disabled")) continue;
                if (e is IHtmlInputElement input)
                {
                    string type = (input.Type ?? "text").ToLowerInvariant();
                    // Buttons are left out here; Click adds only the one that was clicked.
                    if (type == "submit" || type == "button" || type == "image" || type == "file") continue;
                    if ((type == "checkbox" || type == "radio") && !input.IsChecked) continue;
                    // A ticked box without a value attribute posts "on".
                    values.Add(new(name, type == "checkbox" || type == "radio" ? input.GetAttribute("value") ?? "on" : input.Value ?? ""));
                }
                else if (e is IHtmlSelectElement select)
                {
                    // With no selected option the first one is posted, as a browser does; an empty
                    // list posts nothing.
                    var opt = select.Options.FirstOrDefault(o => o.IsSelected) ?? select.Options.FirstOrDefault();
                    if (opt != null) values.Add(new(name, opt.Value));
                }
                else if (e is IHtmlTextAreaElement area) values.Add(new(name, area.Value));
            }
            return values;
        }

        /// <summary>Sets a text box, list or check box by its control id (changes the current document, as typing would).</summary>
        public Browser Set(string id, string value)
        {
            var e = Find(id) ?? throw new Exception("no control " + id + " on " + Url + "\n" + Html);
            if (e is IHtmlSelectElement select)
            {
                // Matches by value first, then by trimmed text; when neither matches, the
                // exception lists the option values.
                var opt = select.Options.FirstOrDefault(o => o.Value == value) ?? select.Options.FirstOrDefault(o => o.Text.Trim() == value)
                    ?? throw new Exception("no option " + value + " in " + id + ": " + string.Join(",", select.Options.Select(o => o.Value)));
                // Only the matched option stays selected, so FormValues finds it first.
                foreach (var o in select.Options) o.IsSelected = o == opt;
            }
            else if (e is IHtmlInputElement input && (input.Type == "checkbox" || input.Type == "radio")) input.IsChecked = value == "true" || value == "on";
            else if (e is IHtmlTextAreaElement area) area.Value = value;
            else ((IHtmlInputElement)e).Value = value;
            return this;
        }

        Task Post(List<KeyValuePair<string, string>> values)
        {
            var form = Doc.Forms.First();
            string action = form.GetAttribute("action");
            // An empty action posts back to the current URL; otherwise the action is resolved
            // against it.
            var url = string.IsNullOrEmpty(action) ? Url : new Uri(Url, action);
            return Send(HttpMethod.Post, url, new FormUrlEncodedContent(values));
        }

        /// <summary>Types into a box and runs its onchange script as the browser would (js/pwd.js).</summary>
        public Browser Type(string id, string value)
        {
            Set(id, value);
            RunPwdScript(Find(id), "onchange");
            return this;
        }

        /// <summary>
        /// Uppercase hex of the SHA-256 of the UTF-8 text.
        /// </summary>
        public static string Sha256(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

        /// <summary>What js/pwd.js does for a PwdEncrypt / PwdComplexity call in an element's script.</summary>
        void RunPwdScript(IElement e, string attribute)
        {
            // Only the first PwdEncrypt or PwdComplexity call in the attribute counts. Its
            // arguments are comma-split with quotes trimmed, and this.id becomes the element's own
            // id.
            var m = Regex.Match(e.GetAttribute(attribute) ?? "", @"(PwdEncrypt|PwdComplexity)\(([^)]*)\)");
            if (!m.Success) return;
            var a = m.Groups[2].Value.Split(',').Select(x => x.Trim().Trim('\'')).Select(x => x == "this.id" ? e.Id : x).ToArray();
            var source = (IHtmlInputElement)Doc.GetElementById(a[0]);
            if (m.Groups[1].Value == "PwdComplexity")
            {
                string v = source.Value;
                // At least 8 characters with a letter, a digit and another character. For example,
                // "Guide#pass1" gives POK and "weakpass" gives PNOK.
                bool ok = v.Length >= 8 && Regex.IsMatch(v, "[A-Za-z]") && Regex.IsMatch(v, "[0-9]") && Regex.IsMatch(v, "[^A-Za-z0-9]");
                ((IHtmlInputElement)Doc.GetElementById(a[1])).Value = ok ? "POK" : "PNOK";
                return;
            }
            // data-pwd-mask marks a box already hashed; while it still shows that mask, a later
            // onchange or onclick does not hash the asterisks.
            if (source.GetAttribute("data-pwd-mask") == source.Value) return;
            string hash = Sha256(source.Value);
            ((IHtmlInputElement)Doc.GetElementById(a[3])).Value = a.Length > 4 ? Sha256(hash + a[4]) : hash;
            // The box is replaced by asterisks of the same length, as the posted form would show
            // it.
            source.Value = new string('*', source.Value.Length);
            source.SetAttribute("data-pwd-mask", source.Value);
        }

        /// <summary>Clicks a submit button (running its onclick password script first).</summary>
        public Task Click(string id)
        {
            var button = Find(id) ?? throw new Exception("no button " + id + " on " + Url + "\n" + Html);
            // The button script runs before FormValues, so the hidden fields it fills are posted.
            RunPwdScript(button, "onclick");
            var values = FormValues();
            string href = button.GetAttribute("href");
            // A link button has no name to post; its first quoted href argument becomes the event
            // target.
            if (href != null && href.StartsWith("javascript:__doPostBack")) return DoPostBack(href.Split('\'')[1], "");
            // The clicked button's name and value tell the server which button fired.
            values.Add(new(button.GetAttribute("name"), button.GetAttribute("value") ?? ""));
            return Post(values);
        }

        /// <summary>A __doPostBack as a link button or an AutoPostBack control makes it.</summary>
        public Task PostBack(string eventTargetOrId, string argument = "")
        {
            // A target that already contains '$' is used as is; otherwise it is taken as a control
            // id and turned into a name.
            return DoPostBack(eventTargetOrId.Contains('$') ? eventTargetOrId : NameOf(eventTargetOrId), argument);
        }

        Task DoPostBack(string target, string argument)
        {
            // Hidden event fields the page already carries are removed, so only the new pair is
            // posted.
            var values = FormValues().Where(kv => kv.Key != "__EVENTTARGET" && kv.Key != "__EVENTARGUMENT").ToList();
            values.Add(new("__EVENTTARGET", target));
            values.Add(new("__EVENTARGUMENT", argument));
            return Post(values);
        }

        /// <summary>Signs in on Login_verify.aspx as a member of staff.</summary>
        public async Task SignIn(string user, string password)
        {
            await Get("Login_verify.aspx");
            // Type hashes the password through the page's script before btn_login is clicked.
            Set("txt_user", user).Type("txt_pwd", password);
            await Click("btn_login");
        }

        /// <summary>
        /// Null when the cookie is not set for the base URL.
        /// </summary>
        public string Cookie(string name) => Cookies.GetCookies(new Uri(baseUrl))[name]?.Value;
    }
}
