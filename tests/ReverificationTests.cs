/*
 * Tests the pages where staff re-check online payments: one at a time through the bank's round
 * trip, all pending at once, or from an XML file the bank sends. Booking makes a real main-visit
 * request through the citizen pages and leaves it unpaid. MuseumBooking inserts a pending museum
 * payment straight into the database. SiteFixture.BankPays marks a registration as paid on the
 * bank's side. Verify and Continue then follow the auto-posting forms until the site has its
 * answer, and Pay reads back the stored payment state that the tests compare.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Parser;
using Xunit;

namespace visitor_tests
{
    [Collection("site")]
    public class ReverificationTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// day gives each booking its own visit day, starting 81 days ahead and going up by one for
        /// each booking. users makes sure the two staff users are added only once.
        /// </summary>
        static int day = 80, users;
        public ReverificationTests(SiteFixture site)
        {
            this.site = site;
            // Exchange returns the old value, so only the first constructor sees 0 and adds the
            // users.
            if (Interlocked.Exchange(ref users, 1) == 0) { site.AddUser("rv_admin", "admin", "Rv#pass123"); site.AddUser("rv_user", "user", "Rv#pass123"); }
        }

        async Task<Browser> Staff(string user = "rv_admin")
        {
            var b = new Browser(site);
            await b.SignIn(user, "Rv#pass123");
            return b;
        }

        /// <summary>
        /// The result is status, amount and bank reference, joined by commas, with missing values
        /// shown as 0 and empty. A pending payment with nothing from the bank reads P,0,. The
        /// 17-character museum numbers (RB/MUS/ plus 10 digits) pick the museum table.
        /// </summary>
        string Pay(string reg) => string.Join(",", site.Db("select pay_status, coalesce(amount_received, 0), coalesce(bank_ref_no, '') from payment_details" +
            (reg.Length == 17 ? "_museum" : "") + " where regno = '" + reg + "'")[0]);

        /// <summary>A citizen's main-visit booking through the site, left at payment.aspx: pending online payment.</summary>
        async Task<string> Booking(string name, string mobile)
        {
            // Each booking gets a new visit day with a fresh slot, so slot capacity and earlier
            // bookings never affect it.
            var d = DateTime.Today.AddDays(Interlocked.Increment(ref day));
            string slot = site.Db($"insert into slot_info (slot_date_time, capacity) values ('{d:yyyy-MM-dd} 10:00', 60) returning slot_id")[0][0];
            var b = new Browser(site);
            await b.Get("lansavia.aspx");
            await b.Click("lnk_request");
            b.Set("txt_visit_date", d.ToString("dd/MM/yyyy"));
            await b.PostBack("txt_visit_date");
            b.Set("ddl_slot", slot).Set("rd_grp_typ_0", "on").Set("rd_grp_typ_1", "off").Set("txt_accompanied_person", "1").Set("txt_children", "0");
            await b.Click("btn_next");
            b.Set("txt_name", name).Set("txt_dob", "15/08/1980").Set("txt_address1", "1 Main Road").Set("ddl_state", "01");
            await b.PostBack("ddl_state");
            b.Set("ddl_district", "002").Set("txt_email", "rv@example.com").Set("txt_mob_no", mobile).Set("txt_pname_0", name + " companion");
            await b.Click("btn_submit");
            // The first redirect after submitting must be the payment page, which means the
            // request is saved and its online payment is pending.
            Assert.Equal("payment.aspx", b.Redirects[0]);
            // The number is looked up by the leader's name, so every test passes a name no other
            // booking uses.
            return site.Db("select registration_no from visitor_request where name = '" + name + "'")[0][0];
        }

        /// <summary>A pending online museum payment of a request of its own (RB/MUS/ + 10 digits).</summary>
        string MuseumBooking(string name, string mobile)
        {
            var d = DateTime.Today.AddDays(Interlocked.Increment(ref day));
            string slot = site.Db($"insert into slot_info_museum (slot_date_time) values ('{d:yyyy-MM-dd} 10:00') returning slot_id")[0][0];
            // The new number is the highest stored 10-digit suffix plus one, padded with zeros. If
            // RB/MUS/3700000001 is the highest, the new request is RB/MUS/3700000002.
            string reg = site.Db("insert into visitor_request_museum (registration_no, slot_id, name, state, district, mob_no, visitor_no) select 'RB/MUS/' || " +
                $"lpad((coalesce(max(right(registration_no, 10)::bigint), 0) + 1)::text, 10, '0'), {slot}, '{name}', '01', '002', '{mobile}', 2 from visitor_request_museum returning registration_no")[0][0];
            // Only the payment row is inserted with status P and mode E, so the museum pages see
            // an online payment still waiting for the bank.
            site.Db($"insert into payment_details_museum (regno, adult, pay_mode, pay_status) values ('{reg}', 2, 'E', 'P')");
            return reg;
        }

        /// <summary>Searches a registration number on a re-verification page, clicks Verify and carries the bank's round trip.</summary>
        static async Task Verify(Browser b, string page, string reg, string visit = null)
        {
            await b.Get(page);
            if (visit != null) b.Set("ddl_visit_type", visit);
            b.Set("txtRegNo", reg);
            await b.Click("btnSearch");
            // The search must list the registration before its Verify link can be clicked.
            Assert.Contains(reg, b.Find("gv1").TextContent);
            await b.Click("lnkGvVerify");
            await Continue(b);
        }

        /// <summary>Submits the auto-posting forms to the bank and back, as the browser's onload would.</summary>
        static async Task Continue(Browser b)
        {
            // A page is treated as part of the bank round trip while it shows a continue button.
            // The limit of 400 clicks stops the loop if the pages never end.
            for (int i = 0; i < 400 && b.Find("btn_continue") != null; i++) await b.Click("btn_continue");
        }

        /// <summary>Posts the page's form with a file in upXML (multipart, as a browser sends an upload) by the button.</summary>
        static async Task Upload(Browser b, string button, string file, string type, string content)
        {
            var form = new MultipartFormDataContent();
            // Hidden inputs are copied so the server gets its page state back with the post.
            // Visible text boxes are not sent.
            foreach (var e in b.Doc.QuerySelectorAll("input[type=hidden][name]")) form.Add(new StringContent(e.GetAttribute("value") ?? ""), e.GetAttribute("name"));
            // Sending the button's name and value tells the page which button did the post.
            form.Add(new StringContent(b.Find(button).GetAttribute("value")), b.Find(button).GetAttribute("name"));
            var f = new ByteArrayContent(Encoding.UTF8.GetBytes(content));
            f.Headers.ContentType = new MediaTypeHeaderValue(type);
            form.Add(f, b.Find("upXML").GetAttribute("name"), file);
            // The handler shares the browser's cookie container, so the upload goes in the same
            // signed-in session.
            using var http = new HttpClient(new HttpClientHandler { CookieContainer = b.Cookies });
            // The response replaces the browser's Html and Doc, so the following Click and Find
            // work on the page that came back.
            b.Html = await (await http.PostAsync(b.Url, form)).Content.ReadAsStringAsync();
            b.Doc = new HtmlParser().ParseDocument(b.Html);
        }

        static string Xml(string reg, string bankRef, int amount, string status) =>
            $"<payments><payment><RegNo>{reg}</RegNo><BankRefNo>{bankRef}</BankRefNo><Amount>{amount}</Amount><Status>{status}</Status></payment></payments>";

        [Fact]
        public async Task Re_verifying_a_payment_the_bank_holds_paid_registers_it_with_an_sms()
        {
            string reg = await Booking("Rv Paid Later", "9830000001");
            site.BankPays(reg);
            var b = await Staff("rv_user");
            await Verify(b, "payment_re_verification.aspx", reg);
            Assert.Contains("Registered Successfully  with Registration No:- " + reg, b.Text);
            // Paid is stored as S with the amount 100 and a bank reference made of BR and eight
            // digits.
            Assert.Matches(@"^S,100,BR\d{8}$", Pay(reg));
            // PostgreSQL returns booleans as t or f in text, so t means the request is now
            // approved.
            Assert.Equal("t", site.Db("select approval from visitor_request where registration_no = '" + reg + "'")[0][0]);
            Assert.Contains("Registered with Registration No:" + reg, site.Sms());
        }

        [Fact]
        public async Task Re_verifying_a_payment_the_bank_reports_failed_marks_it_failed_without_sms_and_only_for_staff()
        {
            string reg = await Booking("Rv Never Paid", "9830000002");
            // The anonymous browser is never signed in, so the page redirects it before any
            // verifying happens.
            var anon = new Browser(site);
            await anon.Get("payment_re_verification.aspx");
            Assert.Equal("Error.aspx", anon.Redirects[0]);
            var b = await Staff();
            await Verify(b, "payment_re_verification.aspx", reg);
            Assert.Contains("not registred, due to Payment Failure", b.Text);
            // A failed payment is stored with amount 0 and the bank reference NA, and no SMS is
            // sent for it.
            Assert.Equal("F,0,NA", Pay(reg));
            Assert.DoesNotContain(reg, site.Sms());
        }

        [Theory]
        [InlineData("payment_re_verification.aspx")]
        [InlineData("payment_re_verification_museum.aspx")]
        [InlineData("payment_re_verification_museum.2.aspx")]
        public async Task A_search_sent_after_the_sign_in_lapsed_goes_to_the_error_page(string page)
        {
            // The name and mobile end with the page name's length (27, 34 or 36), so each row of
            // the theory makes a booking of its own.
            string reg = MuseumBooking("Rv Lapsed " + page.Length, "98300002" + page.Length);
            var b = await Staff();
            await b.Get(page);
            // Only the pages that have a visit-type list get it set to the museum.
            if (b.Find("ddl_visit_type") != null) b.Set("ddl_visit_type", "M");
            b.Set("txtRegNo", reg);
            // Marking the sign-in cookie as expired makes the browser leave it out of the search
            // post, as if the sign-in had lapsed.
            b.Cookies.GetCookies(b.Url)[".RBVISIT"].Expired = true;
            await b.Click("btnSearch");
            Assert.Equal("Error.aspx", b.Redirects[0]);
            // The redirect page must not show the searched number.
            Assert.DoesNotContain(reg, b.Html);
        }

        [Fact]
        public async Task Update_all_pending_walks_every_pending_online_payment_through_the_bank()
        {
            // One booking is paid at the bank and one is not, so the single button must reach both
            // outcomes.
            string paid = await Booking("Rv Batch Paid", "9830000003"), unpaid = await Booking("Rv Batch Unpaid", "9830000004");
            site.BankPays(paid);
            var b = await Staff();
            await b.Get("payment_re_verification.aspx");
            await b.Click("btnUpdateAllPending");
            await Continue(b);
            Assert.Contains("All pending request have been updated.", b.Text);
            Assert.StartsWith("S,100,", Pay(paid));
            Assert.Equal("F,0,NA", Pay(unpaid));
            // After the run, no online payment in the main table is left pending.
            Assert.Empty(site.Db("select regno from payment_details where pay_status = 'P' and pay_mode = 'E'"));
        }

        [Fact]
        public async Task Both_museum_pages_re_verify_a_museum_payment()
        {
            foreach (var page in new[] { "payment_re_verification_museum.aspx", "payment_re_verification_museum.2.aspx" })
            {
                string reg = MuseumBooking("Rv Museum " + page.Length, "98300001" + page.Length);
                site.BankPays(reg);
                var b = await Staff();
                await Verify(b, page, reg, "M");
                // Verifying keeps the browser on the page it started from.
                Assert.Equal(page, b.Url.AbsolutePath.TrimStart('/'));
                Assert.Contains("Registered Successfully  with Registration No:- " + reg, b.Text);
                Assert.StartsWith("S,100,BR", Pay(reg));
                // The museum SMS text differs from the main visit's.
                Assert.Contains("Quatalor Bhavan is Registered with Registration No:" + reg, site.Sms());
            }
        }

        [Fact]
        public async Task Update_all_pending_on_the_museum_pages_takes_museum_payments_too()
        {
            foreach (var page in new[] { "payment_re_verification_museum.aspx", "payment_re_verification_museum.2.aspx" })
            {
                string reg = MuseumBooking("Rv Museum All " + page.Length, "98300003" + page.Length);
                site.BankPays(reg);
                var b = await Staff();
                await b.Get(page);
                await b.Click("btnUpdateAllPending");
                await Continue(b);
                Assert.Contains("All pending request have been updated.", b.Text);
                Assert.StartsWith("S,100,BR", Pay(reg));
            }
        }

        [Fact]
        public async Task An_xml_file_from_the_bank_marks_a_payment_paid()
        {
            string reg = await Booking("Rv Xml Paid", "9830000005");
            var b = await Staff("rv_user");
            await b.Get("payment_verification_xml.aspx");
            await b.Click("lnk_fileAtt");
            // rv_user can attach here. Attaching only shows the file name. Nothing is stored until
            // the submit below.
            await Upload(b, "btn_Attach", "bank file.xml", "text/xml", Xml(reg, "XB000001", 100, "S"));
            Assert.Equal("bank file.xml", b.Find("lbl_xml_file_name").TextContent);
            await b.Click("btnSubmit");
            Assert.Contains(reg, b.Find("gv1").TextContent);
            // Pay now shows the status, amount and bank reference that came from the file, not
            // from the bank round trip.
            Assert.Equal("S,100,XB000001", Pay(reg));
            Assert.Equal("t", site.Db("select approval from visitor_request where registration_no = '" + reg + "'")[0][0]);
            // This museum payment has no request row behind it. The file still marks it paid, and
            // the grid reports Success.
            site.Db("insert into payment_details_museum (regno, adult, pay_mode, pay_status) values ('RB/MUS/0000077777', 1, 'E', 'P')");
            await b.Get("payment_verification_xml.aspx");
            await b.Click("lnk_fileAtt");
            await Upload(b, "btn_Attach", "bank2.xml", "text/xml", Xml("RB/MUS/0000077777", "XB000009", 50, "S"));
            await b.Click("btnSubmit");
            Assert.Contains("Success", b.Find("gv1").TextContent);
            Assert.Equal("S", site.Db("select pay_status from payment_details_museum where regno = 'RB/MUS/0000077777'")[0][0]);
        }

        [Fact]
        public async Task The_admin_import_page_updates_from_xml_and_refuses_other_files()
        {
            string reg = await Booking("Rv Admin Xml", "9830000006");
            var u = await Staff("rv_user");
            u.FollowRedirects = false;
            await u.Get("payment_update.aspx");
            Assert.Equal("Error.aspx", u.Redirects[0]);
            // With redirects not followed, the refused user gets no upload form.
            Assert.Null(u.Find("btnSubmit"));

            var b = await Staff();
            await b.Get("payment_update.aspx");
            // A file is judged by its name or type, not its content: valid XML sent as a .txt file
            // is refused.
            await Upload(b, "btnSubmit", "bank.txt", "text/plain", Xml(reg, "XB000002", 100, "S"));
            Assert.Contains("Invalid File", b.Text);
            await Upload(b, "btnSubmit", "bank.xml", "text/xml", "<payments><payment>");
            Assert.Contains("Invalid File", b.Text);
            // Neither refused file changed the stored payment.
            Assert.Equal("P,0,", Pay(reg));
            await Upload(b, "btnSubmit", "bank.xml", "text/xml", Xml(reg, "XB000002", 100, "F"));
            Assert.Contains(reg, b.Find("gv1").TextContent);
            // A failed status from the file records the bank's reference, but the amount stays 0.
            Assert.Equal("F,0,XB000002", Pay(reg));
            await b.Click("btnSubmit");
            // Submitting again with no file leaves the registration off the page.
            Assert.DoesNotContain(reg, b.Text);

            await b.Get("payment_verification_xml.aspx");
            await b.Click("lnk_fileAtt");
            await Upload(b, "btn_Attach", "bank.csv", "text/csv", "RegNo,Status");
            Assert.Contains("Invalid File", b.Text);
            await b.Click("btnSubmit");
            // Submitting without an attached file asks for one.
            Assert.Contains("Upload File Please", b.Text);
        }
    }
}
