/*
 * Tests of the staff pages that clear waiting lists, cancel visits and reschedule visits, run
 * through a scripted Browser against the shared SiteFixture. Each test seeds its own slot and
 * request rows straight into the database with SQL, drives the page's form fields and buttons,
 * then checks the alerts, the database rows, and the mails and SMS the fixture captured. Fresh
 * days from NewDay and fresh numbers from serial keep one test's rows out of another test's
 * searches. Tick must run after a search has filled GridView1 and before btn_continue posts the
 * ticked boxes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using Xunit;

namespace visitor_tests
{
    /// <summary>Staff clear waiting lists, cancel and reschedule visits (bookings made as plain rows on days of their own).</summary>
    [Collection("site")]
    public class WaitingCancelRescheduleTests
    {
        /// <summary>
        /// Fixture shared by the "site" collection; it supplies Db, AddUser, Mails and Sms to every
        /// test here.
        /// </summary>
        readonly SiteFixture site;
        public WaitingCancelRescheduleTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Both counters are static and only advanced with Interlocked, so test instances running
        /// in parallel never get the same day or number. serial starts at a random value from
        /// 100000 to 899999, so user names and registration numbers change from run to run.
        /// </summary>
        static int day = 60, serial = new Random().Next(100000, 900000);
        /// <summary>
        /// The first call returns Today plus 61 days, and each later call returns a day after every
        /// earlier one, so a test's date search finds only its own slots.
        /// </summary>
        static DateTime NewDay() => DateTime.Today.AddDays(Interlocked.Increment(ref day));
        static string Dmy(DateTime d) => d.ToString("dd/MM/yyyy");

        /// <summary>
        /// Makes a new user with the given role and the fixed password, and signs it in on a new
        /// Browser; the default role is admin.
        /// </summary>
        async Task<Browser> Staff(string role = "admin")
        {
            string name = "wcr" + Interlocked.Increment(ref serial);
            site.AddUser(name, role, "Staff#pass1");
            var b = new Browser(site);
            await b.SignIn(name, "Staff#pass1");
            return b;
        }

        /// <summary>
        /// site_ is the table suffix ("", "_garden" or "_museum"). The slot_id comes from the first
        /// cell of the row returned by RETURNING. For example, AddHours(14.5) is stored as 14:30.
        /// </summary>
        int Slot(string site_, DateTime at) =>
            int.Parse(site.Db($"insert into slot_info{site_} (slot_date_time) values ('{at:yyyy-MM-dd HH:mm}') returning slot_id")[0][0]);

        /// <summary>A request on slot (approval null/true/false), with a payment row; returns its number, mail and mobile.</summary>
        (string reg, string mail, string mob) Request(string site_, int slot, string approval, int visitors = 2, bool waiting = false, string email = null)
        {
            // One serial number feeds the registration number, the name, the mail, the mobile and,
            // when waiting, the waiting number of the request.
            int n = Interlocked.Increment(ref serial);
            // For n = 123456, the main site gives "TW/1123456", the garden gives
            // "TW/GRD/0001123456", and the mobile is "9712345601".
            string reg = (site_ == "" ? "TW/" : site_ == "_garden" ? "TW/GRD/000" : "TW/MUS/000") + "1" + n, mob = "97" + n + "01";
            email ??= $"v{n}@example.org";
            // approval is spliced in as SQL text, so callers pass "null", "true" or "false".
            // waiting_no is n % 1000 only when waiting, and waiting_approved copies waiting. The
            // payment row has the same registration number and counts the visitors as adults.
            site.Db($@"insert into visitor_request{site_} (registration_no, slot_id, name, state, district, email, mob_no, visitor_no, approval, iswaiting, waiting_no, waiting_approved)
                values ('{reg}', {slot}, 'Visitor {n}', '01', '001', '{email}', '{mob}', {visitors}, {approval}, {waiting}, {(waiting ? n % 1000 : "null")}, {waiting});
                insert into payment_details{site_} (regno, adult, pay_mode, pay_status) values ('{reg}', {visitors}, 'E', 'S')");
            return (reg, email, mob);
        }

        /// <summary>
        /// Gives "approval|slot_id|reject_code". An approved visit on slot 42 with no reject code
        /// reads "t|42|". A null approval leaves the first field empty, so the first character is
        /// '|'.
        /// </summary>
        string Row(string site_, string reg) =>
            string.Join("|", site.Db($"select approval, slot_id, reject_code from visitor_request{site_} where registration_no = '{reg}'")[0]);

        static void Tick(Browser b, string reg)
        {
            // Picks the first grid row whose first span holds the registration number; First
            // throws if the search did not list it. The box is ticked only in the parsed page, and
            // the next click posts it.
            var row = b.Find("GridView1").QuerySelectorAll("tr").First(r => r.QuerySelector("span")?.TextContent == reg);
            ((IHtmlInputElement)row.QuerySelector("input[type=checkbox]")).IsChecked = true;
        }

        [Theory]
        [InlineData("", "clear_waiting_list.aspx", "rbroute.pdf")]
        [InlineData("_garden", "clear_waiting_Garden.aspx", "map_garden.pdf")]
        [InlineData("_museum", "clear_waiting_museum.aspx", "map_museum.pdf")]
        public async Task Clearing_a_days_waiting_list_approves_it_and_mails_and_texts_each_visitor(string s, string page, string attachment)
        {
            var d = NewDay();
            int slot = Slot(s, d.AddHours(10));
            var w1 = Request(s, slot, "null", waiting: true);
            var w2 = Request(s, slot, "null", waiting: true);
            // The "user" role is enough to clear a waiting list, as is admin.
            var b = await Staff("user");
            await b.Get(page);
            b.Set("txt_visit_date", Dmy(d));
            await b.Click("btn_search");
            Assert.Contains(w1.reg, b.Find("GridView1").TextContent);
            Assert.Contains(w2.reg, b.Find("GridView1").TextContent);

            await b.Click("btn_clear_waiting");
            // The number in front of the alert text is the count of approved requests, two here.
            // The grid is empty afterwards because no waiting rows remain for the day.
            Assert.Contains("alert('2waiting list approved')", b.Html);
            Assert.Contains("Record not found", b.Text);
            foreach (var w in new[] { w1, w2 })
            {
                Assert.StartsWith("t|", Row(s, w.reg));
                // Single requires exactly one approval mail per registration, addressed to its own
                // visitor and carrying the site's attachment.
                var mail = site.Mails().Single(m => m.Contains("Request approved: " + w.reg));
                Assert.Contains("To: " + w.mail, mail);
                Assert.Contains(attachment, mail);
                Assert.Contains(w.mob, site.Sms());
            }
        }

        [Theory]
        [InlineData("", "clear_waiting_list.aspx", 870)]
        [InlineData("_garden", "clear_waiting_Garden.aspx", 870)]
        [InlineData("_museum", "clear_waiting_museum.aspx", 870)]
        [InlineData("", "clear_waiting_list.aspx", 880)]
        [InlineData("_garden", "clear_waiting_Garden.aspx", 880)]
        [InlineData("_museum", "clear_waiting_museum.aspx", 880)]
        public async Task Clearing_the_waiting_list_approves_the_earliest_requests_whose_visitors_fit_the_places_left(string s, string page, int approved)
        {
            var d = NewDay();
            int slot = Slot(s, d.AddHours(11));
            // The already approved visitors (870 or 880) decide how many places are left for the
            // waiting requests.
            Request(s, slot, "true", visitors: approved);
            // Waiting numbers 3, 1, 2 with 2, 3 and 3 visitors: 5 places left take number 1 only.
            var waiting = new[] { (3, 2), (1, 3), (2, 3) }.Select(w =>
            {
                string reg = Request(s, slot, "null", visitors: w.Item2, waiting: true).reg;
                site.Db($"update visitor_request{s} set waiting_no = {w.Item1} where registration_no = '{reg}'");
                return reg;
            }).ToList();
            var b = await Staff();
            await b.Get(page);
            b.Set("txt_visit_date", Dmy(d));
            await b.Click("btn_search");
            await b.Click("btn_clear_waiting");
            // With 870 approved, the five places in the comment above apply. With 880 approved,
            // nothing fits, the alert count is 0 and all three requests stay null.
            bool fits = approved < 875;
            Assert.Contains($"alert('{(fits ? 1 : 0)}waiting list approved')", b.Html);
            // The list keeps insertion order (waiting numbers 3, 1, 2), so only the middle entry,
            // number 1, may read 't'; '|' means the approval is still null.
            Assert.Equal(new[] { '|', fits ? 't' : '|', '|' }, waiting.Select(r => Row(s, r)[0]));
        }

        [Fact]
        public async Task Cancelling_selected_visits_with_a_reason_marks_them_and_mails()
        {
            // Two of the three requests are ticked for cancellation, one approved and one pending;
            // the third shows what is left untouched.
            var d = NewDay();
            int slot = Slot("", d.AddHours(10));
            var approved = Request("", slot, "true");
            var pending = Request("", slot, "null");
            var kept = Request("", slot, "true");
            var b = await Staff();
            await b.Get("cancel_visit.aspx");
            b.Set("txt_dob", Dmy(d));
            await b.Click("btn_search");
            Tick(b, approved.reg);
            Tick(b, pending.reg);
            await b.Click("btn_continue");
            // The reason list on this page has no "AD" option.
            Assert.Null(b.Find("ddl_reason").QuerySelector("option[value='AD']"));
            b.Set("ddl_reason", "BW");
            await b.Click("btn_regret");

            Assert.Contains("alert('Mail Sent')", b.Html);
            Assert.DoesNotContain(approved.reg, b.Find("GridView1").TextContent);
            Assert.Contains(kept.reg, b.Find("GridView1").TextContent);
            // A cancelled visit gets approval f and reject code BW and keeps its slot id.
            Assert.StartsWith("f|" + slot + "|BW", Row("", approved.reg));
            Assert.StartsWith("f|" + slot + "|BW", Row("", pending.reg));
            Assert.StartsWith("t|", Row("", kept.reg));
            // One mail goes to both cancelled visitors and names the reason in words.
            var mail = site.Mails().Single(m => m.Contains(approved.mail));
            Assert.Contains(pending.mail, mail);
            Assert.Contains("Bad weather", mail);

            // A second cancellation on the same page sends only its own numbers.
            Tick(b, kept.reg);
            // Only kept is ticked now, after the first cancellation has finished.
            await b.Click("btn_continue");
            b.Set("ddl_reason", "BW");
            await b.Click("btn_regret");
            Assert.Contains("alert('Mail Sent')", b.Html);
            Assert.StartsWith("f|" + slot + "|BW", Row("", kept.reg));
            // Still exactly one mail holds the first visitor's address, so the second cancellation
            // did not mail the earlier numbers again.
            Assert.Single(site.Mails(), m => m.Contains(approved.mail));
        }

        [Theory]
        [InlineData("", "reschedule.aspx", "rbroute.pdf")]
        [InlineData("_museum", "reschedule_museum.aspx", "map_museum.pdf")]
        public async Task Rescheduling_moves_the_selected_visits_to_the_new_slot_and_mails_and_texts(string s, string page, string attachment)
        {
            DateTime from = NewDay(), to = NewDay();
            // The new slot is at 14:30, which the mail must show as "2:30 PM".
            int old = Slot(s, from.AddHours(10)), slot = Slot(s, to.AddHours(14.5));
            var v1 = Request(s, old, "true");
            var v2 = Request(s, old, "true");
            var b = await Staff();
            await b.Get(page);
            b.Set("txt_dob", Dmy(from));
            await b.Click("btn_search");
            Tick(b, v1.reg);
            Tick(b, v2.reg);
            await b.Click("btn_continue");
            b.Set("txt_visit_date", Dmy(to));
            // Posting back the changed date is what fills ddl_slot with that day's slots, so it
            // must come before a slot is chosen.
            await b.PostBack("txt_visit_date");
            b.Set("ddl_slot", slot.ToString());
            await b.Click("btn_reschedule");

            Assert.Contains("alert('Mail Sent')", b.Html);
            Assert.DoesNotContain("sending SMS", b.Html);
            // Each visit stays approved, moves to the new slot id and gets no reject code.
            Assert.Equal("t|" + slot + "|", Row(s, v1.reg));
            Assert.Equal("t|" + slot + "|", Row(s, v2.reg));
            var mail = site.Mails().Single(m => m.Contains(v1.mail));
            Assert.Contains(v2.mail, mail);
            Assert.Contains("rescheduled to " + Dmy(to) + " 2:30 PM", mail);
            Assert.Contains(attachment, mail);
            Assert.Contains(v1.mob, site.Sms());
            Assert.Contains(v2.mob, site.Sms());
        }

        [Theory]
        [InlineData("cancel_visit.aspx")]
        [InlineData("reschedule.aspx")]
        [InlineData("reschedule_museum.aspx")]
        public async Task Continue_with_no_visit_ticked_is_refused(string page)
        {
            var d = NewDay();
            // Museum pages work on the "_museum" tables. One approved visit makes the search
            // return a row, but none is ticked.
            Request(page.Contains("museum") ? "_museum" : "", Slot(page.Contains("museum") ? "_museum" : "", d.AddHours(10)), "true");
            var b = await Staff();
            await b.Get(page);
            b.Set("txt_dob", Dmy(d));
            await b.Click("btn_search");
            await b.Click("btn_continue");
            Assert.Contains("alert('Select some rows to Reschedule Slot')", b.Html);
            // The refused continue does not render the pnl_mdl panel.
            Assert.Null(b.Find("pnl_mdl"));
        }

        [Fact]
        public async Task Rescheduling_to_a_day_without_slots_is_refused_and_a_mail_failure_is_not_called_an_SMS_failure()
        {
            // Three successive days: the middle one has no slot.
            DateTime from = NewDay(), empty = NewDay(), to = NewDay();
            int old = Slot("", from.AddHours(10)), slot = Slot("", to.AddHours(10));
            // The test relies on this address to make sending the mail fail.
            var v = Request("", old, "true", email: "no-address");
            var b = await Staff();
            await b.Get("reschedule.aspx");
            b.Set("txt_dob", Dmy(from));
            await b.Click("btn_search");
            Tick(b, v.reg);
            await b.Click("btn_continue");
            b.Set("txt_visit_date", Dmy(empty));
            await b.PostBack("txt_visit_date");
            // A day with no slots leaves only the "XXX" placeholder option in ddl_slot.
            Assert.Equal("XXX", b.Find("ddl_slot").QuerySelector("option").GetAttribute("value"));
            await b.Click("btn_reschedule");
            Assert.Contains("alert('Error", b.Html);   // the placeholder slot is refused (by the validator in a browser)
            // The refusal leaves the visit on its old slot, so it can be ticked again below.
            Assert.Equal("t|" + old + "|", Row("", v.reg));

            Tick(b, v.reg);
            await b.Click("btn_continue");
            b.Set("txt_visit_date", Dmy(to));
            await b.PostBack("txt_visit_date");
            b.Set("ddl_slot", slot.ToString());
            await b.Click("btn_reschedule");
            Assert.Equal("t|" + slot + "|", Row("", v.reg));
            // The slot change and the SMS still go through when the mail fails, and the error
            // message names the mail, not the SMS.
            Assert.Contains("error occured while updating sending mail", b.Html);
            Assert.DoesNotContain("sending SMS", b.Html);
            Assert.Contains(v.mob, site.Sms());
        }

        [Theory]
        [InlineData("", "reschedule.aspx")]
        [InlineData("_museum", "reschedule_museum.aspx")]
        public async Task Other_roles_and_staff_signed_out_meanwhile_get_only_the_redirect(string s, string page)
        {
            // The jtcp role is refused. With redirects not followed, Redirects records Error.aspx
            // and Html is the redirect response, which carries no page form or view state.
            var j = await Staff("jtcp");
            j.FollowRedirects = false;
            await j.Get(page);
            Assert.Equal(new[] { "Error.aspx" }, j.Redirects);
            Assert.DoesNotContain("__VIEWSTATE", j.Html);

            var d = NewDay();
            var v = Request(s, Slot(s, d.AddHours(10)), "true");
            var b = await Staff();
            await b.Get(page);
            // The browser keeps the page it already loaded, so the search below posts that page's
            // form after the session has ended.
            await b.Fetch("ZALVALIN/Sign_Out.aspx");   // in another tab, leaving the page open
            b.FollowRedirects = false;
            b.Set("txt_dob", Dmy(d));
            await b.Click("btn_search");
            Assert.Equal(new[] { "Error.aspx" }, b.Redirects);
            Assert.DoesNotContain(v.reg, b.Html);
        }

        [Theory]
        [InlineData("clear_waiting_list.aspx")]
        [InlineData("clear_waiting_Garden.aspx")]
        [InlineData("clear_waiting_museum.aspx")]
        [InlineData("cancel_visit.aspx")]
        [InlineData("reschedule.aspx")]
        [InlineData("reschedule_museum.aspx")]
        public async Task Only_admin_and_user_staff_may_open_the_pages(string page)
        {
            var b = await Staff("jtcp");
            await b.Get(page);
            // Here redirects are followed, so the last hop is checked.
            Assert.Equal("Error.aspx", b.Redirects.Last());
        }

        [Theory]
        [InlineData("clear_waiting_list.aspx")]
        [InlineData("cancel_visit.aspx")]
        public async Task A_jtcp_member_signed_in_on_the_same_browser_gets_only_the_redirect_from_the_page_and_its_buttons(string page)
        {
            var b = await Staff();
            await b.Get(page);
            // Keeps the page as rendered for the admin, so its form can be posted again after the
            // same browser signs in as a jtcp member.
            var (doc, url) = (b.Doc, b.Url);
            string name = "wcr" + Interlocked.Increment(ref serial);
            site.AddUser(name, "jtcp", "Staff#pass1");
            await b.SignIn(name, "Staff#pass1");
            b.FollowRedirects = false;
            await b.Get(page);
            Assert.Equal("Error.aspx", b.Redirects.LastOrDefault());
            Assert.DoesNotContain("btn_search", b.Html);

            (b.Doc, b.Url) = (doc, url);
            // The restored admin page is posted under the jtcp session. The cancel page names its
            // date field txt_dob; the waiting list page names it txt_visit_date.
            b.Set(page == "cancel_visit.aspx" ? "txt_dob" : "txt_visit_date", Dmy(NewDay()));
            await b.Click("btn_search");
            Assert.Equal("Error.aspx", b.Redirects.LastOrDefault());
            Assert.DoesNotContain("btn_search", b.Html);
        }
    }
}
