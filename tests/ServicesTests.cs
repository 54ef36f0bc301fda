using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace visitor_tests
{
    /// <summary>
    /// The collection name ties this class to SiteCollection, so xUnit builds one SiteFixture for
    /// it and does not run it in parallel with other classes of the same collection.
    /// </summary>
    [Collection("site")]
    public class ServicesTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// Used by Soap and by the raw GET and POST calls; it is separate from every Browser's
        /// client, so these calls carry no signed-in session.
        /// </summary>
        readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        public ServicesTests(SiteFixture site) { this.site = site; }

        /// <summary>A SOAP 1.1 call as a WCF basicHttpBinding client makes it; returns the values of the elements named field.</summary>
        async Task<List<string>> Soap(string svc, string contract, string op, string body, string field)
        {
            // The operation name becomes the body element and, with the contract, the SOAPAction.
            // For example, contract Isms_pull with op broadcast_sms posts that element and the
            // action ending in Isms_pull/broadcast_sms.
            var req = new HttpRequestMessage(HttpMethod.Post, site.BaseUrl + svc) { Content = new StringContent(
                $"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><{op} xmlns=\"http://tempuri.org/\">{body}</{op}></s:Body></s:Envelope>",
                Encoding.UTF8, "text/xml") };
            req.Headers.Add("SOAPAction", $"\"http://tempuri.org/{contract}/{op}\"");
            var resp = await http.SendAsync(req);
            string xml = await resp.Content.ReadAsStringAsync();
            // The reply text is the failure message, so a SOAP fault body shows up in the test
            // output.
            Assert.True(resp.IsSuccessStatusCode, xml);
            // Matches on local name only, at any depth and in any namespace; the list is empty
            // when the reply has no such element.
            return XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == field).Select(e => e.Value).ToList();
        }

        [Fact]
        public async Task A_guide_registers_marks_a_date_and_the_report_lists_the_guide()
        {
            // Created straight through site.sh, not the registration page; the page must then
            // refuse the same user name, and the account later serves the case with no dates.
            site.AddUser("sv_noinfo", "guide", "Guide#pass1");
            site.AddUser("sv_admin", "admin", "Admin#pass1");
            // A slot far ahead, so it is among the dates the guide can mark.
            site.Db("insert into slot_info (slot_date_time, activeidle) values ('2031-01-01 10:00', true)");
            var g = new Browser(site);
            await g.Get("Login_verify.aspx");
            // The registration link is read from the login page, so the test follows it as a user
            // would.
            string page = g.Doc.QuerySelector("a[href='guide_registration.aspx']").GetAttribute("href");
            async Task Register(string user, string pwd, string name)
            {
                await g.Get(page);
                g.Set("ddl_state", "01");
                // The state postback comes before the district is set; if option 002 is not in the
                // list afterwards, Set throws "no option".
                await g.PostBack("ddl_state");
                // Password boxes use Type, so their onchange script fills the hidden hash and
                // complexity fields before the submit.
                g.Set("txt_user", user).Type("txt_pwd", pwd).Type("txt_re_pwd", pwd).Set("txt_name", name).Set("txt_address1", "1 Guide Lane")
                 .Set("ddl_district", "002").Set("txt_mob_no", "9000001401").Set("txt_email", "guide@example.org");
                await g.Click("btn_submit");
            }
            await Register("sv_noinfo", "Guide#pass1", "Sv Guide");
            Assert.Contains("User name sv_noinfo is already taken", g.Text);
            // "weakpass" has no digit and no symbol, so the complexity field is PNOK.
            await Register("sv_guide", "weakpass", "Sv Guide");
            Assert.Contains("Password Complexity does not match", g.Text);
            await Register("sv_guide", "Guide#pass1", "");
            Assert.Contains("Enter your name", g.Text);
            // None of the three refused attempts may have created the account.
            Assert.Empty(site.Db("select 1 from aspnet_users where username = 'sv_guide'"));
            await Register("sv_guide", "Guide#pass1", "Sv Guide");
            // Redirects holds only the hops of the last request, so index 0 is the first one after
            // the submit.
            Assert.Equal("guide_confirmation.aspx", g.Redirects[0]);
            string reg = g.Find("spn_reg_no").TextContent;
            Assert.Matches("^GD/[0-9]{7}$", reg);

            await g.SignIn("sv_guide", "Guide#pass1");
            Assert.Equal("guide_availability.aspx", g.Redirects[0]);
            Assert.Equal(reg, g.Find("lbl_reg_no").TextContent);
            await g.Click("btn_update");
            // Updating with nothing ticked only renders an alert script.
            Assert.Contains("alert('Please select some rows some to update')", g.Html);
            var row = g.Doc.QuerySelectorAll("tr").First(r => r.TextContent.Contains("01/01/2031"));
            // The checkbox is found through the row that shows the seeded date; "on" ticks it.
            g.Set(row.QuerySelector("input[type=checkbox]").Id, "on");
            await g.Click("btn_update");
            Assert.Contains("alert('Updated successfully !!!')", g.Html);
            Assert.DoesNotContain("01/01/2031", g.Text);
            // The marked date leaves the list and is stored at midnight; Db returns text, so
            // strings are compared.
            Assert.Equal("2031-01-01 00:00:00", site.Db($"select visit_date from guide_availablity where guide_reg_no = '{reg}'").Single()[0]);

            var a = new Browser(site);
            await a.SignIn("sv_admin", "Admin#pass1");
            await a.Get("mellelia_guide_availability.aspx");
            a.Set("txt_visit_date", "01/01/2031");
            await a.Click("btn_submit");
            Assert.Contains("Guide Availability Report for 01/01/2031", a.Text);
            // Each grid row is flattened to its trimmed cell texts joined by "|". A row with no td
            // cells gives an empty string.
            var cells = a.Find("grd_mellelia").QuerySelectorAll("tr").Select(r => string.Join("|", r.QuerySelectorAll("td").Select(c => c.TextContent.Trim())));
            Assert.Contains(cells, c => c.StartsWith("1|Sv Guide|1 Guide Lane") && c.EndsWith("|9000001401||guide@example.org|N.A."));
            // Dates are typed day first; the next day has no marked guide.
            a.Set("txt_visit_date", "02/01/2031");
            await a.Click("btn_submit");
            Assert.Contains("Record not found", a.Text);

            // Roles: staff are kept off the guide page, guides off the report; no confirmation without a guide registration;
            // a guide without a guide_info row has no dates.
            await a.Get("guide_availability.aspx");
            Assert.Equal("Error.aspx", a.Redirects[0]);
            await g.Get("mellelia_guide_availability.aspx");
            Assert.Equal("Error.aspx", g.Redirects[0]);
            await g.Get("guide_confirmation.aspx");
            Assert.Equal("Error.aspx", g.Redirects[0]);
            // A third Browser starts with an empty cookie jar, so only sv_noinfo is signed in.
            var n = new Browser(site);
            await n.SignIn("sv_noinfo", "Guide#pass1");
            Assert.Contains("No Dates available", n.Text);
            // Find returns null when no element has that id or suffix.
            Assert.Null(n.Find("btn_update"));
        }

        [Fact]
        public async Task An_incoming_sms_is_stored_and_returned_by_the_pull_service()
        {
            // Taken before sending, so this id marks where this test's rows begin; coalesce gives
            // 0 on an empty table.
            int last = int.Parse(site.Db("select coalesce(max(id), 0) from sms_info")[0][0]);
            // The time is sent day first; the service later reports it as 2025-03-13T10:11:12,
            // which pins that parse.
            async Task Receive(string msg) => Assert.Equal(HttpStatusCode.OK, (await http.GetAsync(site.BaseUrl + "smspull.aspx?Sender=9000001402&Message=" +
                Uri.EscapeDataString(msg) + "&Time=" + Uri.EscapeDataString("13/03/2025 10:11:12"))).StatusCode);
            // Of three messages, two rows are stored. "LANSAVIA Sv visit query" is kept as " Sv
            // visit query", with the prefix cut and the space kept. "hello lansavia" becomes
            // "Invalid Message", and "short" stores nothing.
            await Receive("LANSAVIA Sv visit query");
            await Receive("hello lansavia");
            await Receive("short");
            Assert.Equal(new[] { " Sv visit query", "Invalid Message" },
                site.Db("select message from sms_info where mobno = '9000001402' order by id").Select(r => r[0]));
            var sms = await Soap("sms_pull.svc", "Isms_pull", "broadcast_sms", $"<ID>{last}</ID>", "sms");
            // The service gives the text without the leading space the table holds; TakeLast
            // allows for rows from other senders after the same id.
            Assert.Equal(new[] { "Sv visit query", "Invalid Message" }, sms.TakeLast(2));
            Assert.Contains("2025-03-13T10:11:12", await Soap("sms_pull.svc", "Isms_pull", "broadcast_sms", $"<ID>{last}</ID>", "sms_date"));
            int now = int.Parse(site.Db("select max(id) from sms_info")[0][0]);
            // Called with the current highest id, the service returns no sms.
            Assert.Empty(await Soap("sms_pull.svc", "Isms_pull", "broadcast_sms", $"<ID>{now}</ID>", "sms"));
        }

        [Fact]
        public async Task The_sms_test_page_sends_through_the_gateway()
        {
            var b = new Browser(site);
            await b.Get("lansavia/sms_test.aspx");
            b.Set("txtPhone", "9000001403").Set("txtMessage", "Sv gateway check");
            await b.Click("btnSend");
            Assert.Contains("Message Accepted", b.Html);
            Assert.Contains("\"number\":\"9000001403\",\"text\":\"Sv gateway check\"", site.Sms());
        }

        /// <summary>A request for today's visit (main or museum) of its own number, approved, with its payment row.</summary>
        string Visitor(string t, string prefix, int digits, string name, string pay_status)
        {
            // t picks the table set: "" for the main visit, "_museum" for the museum. A 23:00 slot
            // today makes the request today's visit.
            string slot = site.Db($"insert into slot_info{t} (slot_date_time, activeidle) values (current_date + time '23:00', true) returning slot_id")[0][0];
            // The next number takes the last digits characters of every registration number as an
            // integer, adds one to the maximum and left-pads with zeros. For example, with prefix
            // RB/ and 7 digits, a highest RB/0000041 gives RB/0000042, and an empty table gives
            // RB/0000001.
            string reg = site.Db($"insert into visitor_request{t} (registration_no, slot_id, name, address1, state, district, mob_no, visitor_no, approval, name1) " +
                $"select '{prefix}' || lpad((coalesce(max(right(registration_no, {digits})::bigint), 0) + 1)::text, {digits}, '0'), {slot}, '{name}', '1 Sv Road', " +
                $"'01', '002', '9000001404', 3, true, '{name} Jr' from visitor_request{t} returning registration_no")[0][0];
            // pay_status is stored as given; the tests use S for the paid case.
            site.Db($"insert into payment_details{t} (regno, adult, children, pay_mode, pay_status) values ('{reg}', 1, 1, 'E', '{pay_status}')");
            return reg;
        }

        [Fact]
        public async Task Visitor_info_answers_todays_paid_visitor_and_nothing_else()
        {
            string paid = Visitor("", "RB/", 7, "Sv Paid", "S"), unpaid = Visitor("", "RB/", 7, "Sv Unpaid", "P"),
                museum = Visitor("_museum", "RB/MUS/", 10, "Sv Museum", "D");
            Task<List<string>> Service(string reg, string field) =>
                Soap("visitor_info.svc", "Ivisitor_info", "GetDataLST", $"<registration_no>{reg}</registration_no>", field);
            // Only the paid main request and the museum request answer; the museum one is marked
            // with visit_type M.
            Assert.Equal(new[] { "Sv Paid" }, await Service(paid, "name"));
            Assert.Equal(new[] { "Sv Paid Jr" }, await Service(paid, "name1"));
            Assert.Equal(new[] { "M" }, await Service(museum, "visit_type"));
            Assert.Empty(await Service(unpaid, "name"));
            Assert.Empty(await Service("RB/9999999", "name"));

            // The handler returns XML whose root holds a Table element with the request's fields.
            var table = XDocument.Parse(await http.GetStringAsync(site.BaseUrl + "visitor_info.ashx?registration_no=" + Uri.EscapeDataString(paid))).Root.Element("Table");
            Assert.Equal(("Sv Paid", "3"), (table.Element("name").Value, table.Element("visitor_no").Value));
            // An unknown number gives a root with no child elements.
            Assert.Empty(XDocument.Parse(await http.GetStringAsync(site.BaseUrl + "visitor_info.ashx?registration_no=RB/9999999")).Root.Elements());

            // The visitor portal gets the visitor's fields (the count less the visitor) or Invalid_reg_no.
            async Task<string> Portal(string reg)
            {
                var b = new Browser(site);
                await b.Get("NORSATIX-iftifacalendar.aspx?reg_no=" + Uri.EscapeDataString(reg));
                await b.Click("btn_continue");
                return b.Find("data").TextContent;
            }
            // Fields are separated by ",~"; the count 3 stored by Visitor comes back as 2, and
            // empty fields stay empty between separators.
            Assert.Equal("Sv Paid,~I,~1 Sv Road,~,~01,~,~,~9000001404,~,~2", await Portal(paid));
            Assert.Equal("Invalid_reg_no", await Portal(unpaid));
        }

        [Fact]
        public async Task The_epay_test_request_reaches_the_bank_and_lansaviadv_takes_a_reply()
        {
            site.BankPays("rb/mustest4");   // a paid answer for a reference that is no booking
            var b = new Browser(site);
            await b.Get("tst.aspx");
            await b.Click("Button1");
            Assert.EndsWith("/secure/AggregatorHostedListener", b.Doc.Forms[0].Action);
            await b.Click("btn_continue");
            Assert.Equal(HttpStatusCode.OK, b.Status);
            Assert.EndsWith("/lansaviagepay.aspx", b.Doc.Forms[0].Action);
            Assert.NotNull(b.Doc.QuerySelector("input[name=encdata]"));
            await b.Click("btn_continue");
            Assert.Equal("Payment received but some error occurred while updating data", b.Find("div_status").TextContent);

            // Same root resolution as SiteFixture, so the key comes from the same checkout the
            // stack runs from.
            string root = Environment.GetEnvironmentVariable("VISITOR_ROOT") ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(File.ReadAllText(Path.Combine(root, "src/key/RB-VISIT.key")).Trim());
            // One reply encrypted with the site's key (AES in ECB mode, PKCS7, base64 of the
            // pipe-separated fields) and one that cannot be decrypted; both must get the same
            // acknowledgement with status 200.
            foreach (string enc in new[] { Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes("BankRefNo=null|RB_REF_NO=RB/0000001|Amount=50|Status=F|Status_desc=Failure"), PaddingMode.PKCS7)), "garbage" })
            {
                var resp = await http.PostAsync(site.BaseUrl + "lansaviadv.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["encdata"] = enc }));
                Assert.Equal(HttpStatusCode.OK, resp.StatusCode);
                Assert.Contains("The reply from the bank has been received.", await resp.Content.ReadAsStringAsync());
            }
        }
    }
}
