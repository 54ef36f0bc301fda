/*
 * Drives the staff report pages through a signed-in Browser and compares the figures in their
 * tables with counts worked out by hand from a small fixed data set. The constructor seeds that
 * data set once for the whole run, into both the main-visit tables and the museum tables, and adds
 * the three staff users the tests sign in as. Report opens a page as admin, fills the date range
 * and any extra choices, and submits. Rows and Figures then flatten the result table into strings,
 * so each test can compare a whole report with one expected string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    /// <summary>The staff reports, over bookings and payments of March 2037 (visits) and February 2037 (payments)
    /// put straight into the database as plain rows, the same for the main visit and the museum: paid online
    /// (approved, 2 adults 1 child, Rs 150), paid at the counter (rejected, 1 adult, Rs 50), paid online
    /// (pending, 4+2, Rs 200), failed online (approved, not counted) and paid by card (approved, 1 adult, Rs 40).</summary>
    [Collection("site")]
    public class ReportTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// Static so it outlives the per-test instances of this class, which makes the seeding
        /// below run once per run and not once per test.
        /// </summary>
        static bool seeded;

        public ReportTests(SiteFixture site)
        {
            this.site = site;
            // The check and the set of the seeded flag both happen under this lock, so two
            // constructors can never insert the rows twice.
            lock (typeof(ReportTests))
            {
                if (seeded) return;
                // With an empty suffix the main tables get numbers such as RB/3700001. With the
                // museum suffix the numbers look like RB/MUS/3700000001, which is the 17-character
                // form the other test classes take as museum.
                Seed("", "RB/37");
                Seed("_museum", "RB/MUS/37000");
                // Only the museum's first request gets an identity row. This is why the slot
                // detail test below shows a handler photo for the museum visitor and a blank photo
                // for the main one.
                site.Db("insert into visitor_identity_museum (reg_no, status_code) values ('RB/MUS/3700000001', '2')");
                // Every later test signs in as one of these three users, so all three must exist
                // before the first test runs.
                site.AddUser("rep_admin", "admin", "Report#pass1");
                site.AddUser("rep_jtcp", "jtcp", "Report#pass1");
                site.AddUser("rep_pao", "pao", "Report#pass1");
                seeded = true;
            }
        }

        /// <summary>
        /// Builds one SQL batch for each table family: t is the table suffix and p is the
        /// registration prefix, to which five digits are added. Each request finds its slot by
        /// casting the text date-time to a timestamp, so the slots must be inserted first. The
        /// fourth payment has status F and no amount or date, which keeps it out of every report.
        /// </summary>
        void Seed(string t, string p) => site.Db($@"
            insert into slot_info{t} (slot_date_time) values ('2037-03-10 10:00'), ('2037-03-10 11:00'), ('2037-03-11 10:00');
            insert into visitor_request{t} (registration_no, slot_id, name, state, district, visitor_no, approval, name1, name5, address1)
            select r, (select slot_id from slot_info{t} where slot_date_time = s::timestamp), n, '01', '001', v, a, n1, n5, 'Addr ' || n from (values
              ('{p}00001', '2037-03-10 10:00', 'Rep One', 3, true, 'Kid A', 'Kid E'), ('{p}00002', '2037-03-10 11:00', 'Rep Two', 1, false, '', ''),
              ('{p}00003', '2037-03-11 10:00', 'Rep Three', 6, null, '', ''), ('{p}00004', '2037-03-11 10:00', 'Rep Four', 2, true, '', ''),
              ('{p}00005', '2037-03-10 10:00', 'Rep Five', 1, true, '', '')) x(r, s, n, v, a, n1, n5);
            insert into payment_details{t} (regno, adult, children, pay_mode, pay_status, amount_received, pay_date) values
              ('{p}00001', 2, 1, 'E', 'S', 150, '2037-02-01 09:00'), ('{p}00002', 1, 0, 'M', 'S', 50, '2037-02-01 12:00'),
              ('{p}00003', 4, 2, 'E', 'S', 200, '2037-02-02 10:00'), ('{p}00004', 2, 0, 'E', 'F', null, null),
              ('{p}00005', 1, 0, 'C', 'S', 40, '2037-02-02 11:00');");

        /// <summary>
        /// Each call makes a fresh Browser with its own cookies, so tests never share a session.
        /// </summary>
        async Task<Browser> Staff(string user = "rep_admin")
        {
            var b = new Browser(site);
            await b.SignIn(user, "Report#pass1");
            return b;
        }

        /// <summary>Opens a report as admin, types the range (and other choices) and submits.</summary>
        async Task<Browser> Report(string page, string from, string to, params string[] choices)
        {
            var b = await Staff();
            await b.Get(page);
            b.Set("txt_doa_frm", from).Set("txt_doa_to", to);
            // choices are read as name/value pairs, so an odd count would run past the end of the
            // array.
            for (int i = 0; i < choices.Length; i += 2) b.Set(choices[i], choices[i + 1]);
            await b.Click("btn_Submit");
            return b;
        }

        /// <summary>The rows of a table under an element, as their non-empty cells joined by spaces.</summary>
        static List<string> Rows(Browser b, string id) => b.Find(id).QuerySelectorAll("tr")
            .Select(r => string.Join(" ", r.QuerySelectorAll("td,th").Select(c => c.TextContent.Trim()).Where(c => c != ""))).ToList();

        /// <summary>The rows holding figures (headers have none).</summary>
        static string Figures(Browser b, string id) => string.Join("|", Rows(b, id).Where(r => r.Any(char.IsDigit)));

        /// <summary>
        /// Figures are approved, rejected, pending and total requests, then visitors and approved
        /// visitors. Requests 1 and 5 are approved, 2 is rejected and 3 is pending, which gives 2 1
        /// 1 4. The visitor counts 3+1+6+1 give 11, and 3+1 give 4. Request 4 has approval true but
        /// is left out because its payment failed.
        /// </summary>
        [Theory]
        [InlineData("Old-Mellelia.aspx", "2 1 1 4 11 4")]
        [InlineData("Old-Mellelia_Museum.aspx", "2 1 1 4 11 4")]
        [InlineData("mellelia_day_wise_status.aspx", "10/03/2037 2 1 0 3 5 4|11/03/2037 0 0 1 1 6 0|2 1 1 4 11 4")]
        [InlineData("mellelia_day_wise_status_museum.aspx", "10/03/2037 2 1 0 3 5 4|11/03/2037 0 0 1 1 6 0|2 1 1 4 11 4")]
        public async Task Request_status_reports_count_paid_requests_by_approval(string page, string figures)
        {
            // The day-wise pages split the totals by visit day. The first day holds requests 1, 2
            // and 5 (2 1 0 3, with 5 visitors, 4 of them approved). The second day holds only
            // request 3 (0 0 1 1 6 0).
            var b = await Report(page, "10/03/2037", "11/03/2037");
            Assert.Equal(figures, Figures(b, "div_mellelia"));
            // A table row whose cells are all empty would flatten to an empty string, so this
            // checks that no such row is shown.
            Assert.DoesNotContain("", Rows(b, "div_mellelia"));
        }

        /// <summary>
        /// The first payment day has payments 1 and 2: adults 2+1=3, children 1, persons 4, amount
        /// 150+50=200. On the second day the pages differ. Pages without the 1 suffix count only
        /// payment 3 (4 2 6 200). The others also count the card payment of 40 (5 2 7 240).
        /// </summary>
        [Theory]
        [InlineData("mellelia_daily_payment.aspx", "1 01/02/2037 3 1 4 200|2 02/02/2037 4 2 6 200|Total 7 3 10 400")]
        [InlineData("mellelia_daily_payment1.aspx", "1 01/02/2037 3 1 4 200|2 02/02/2037 5 2 7 240|Total 8 3 11 440")]
        [InlineData("mellelia_daily_payment_museum.aspx", "1 01/02/2037 3 1 4 200|2 02/02/2037 5 2 7 240|Total 8 3 11 440")]
        [InlineData("mellelia_visit_pay_date_wise_collection.aspx", "1 01/02/2037 3 150 1 50 4 200|2 02/02/2037 6 200 0 0 6 200|Total 9 350 1 50 10 400")]
        [InlineData("mellelia_visit_pay_date_wise_collection1.aspx", "1 01/02/2037 3 150 1 50 4 200|2 02/02/2037 6 200 1 40 7 240|Total 9 350 2 90 11 440")]
        [InlineData("mellelia_visit_pay_date_wise_collection_museum.aspx", "1 01/02/2037 3 150 1 50 4 200|2 02/02/2037 6 200 1 40 7 240|Total 9 350 2 90 11 440")]
        public async Task Payment_date_reports_total_the_successful_payments_of_each_day(string page, string figures)
        {
            // The collection pages show, for each day, online persons and amount, counter persons
            // and amount, and then the sums. On the first day that is 3/150 online, 1/50 at the
            // counter, and 4/200 in all.
            var b = await Report(page, "01/02/2037", "02/02/2037");
            Assert.Equal(figures, Figures(b, "div_mellelia"));
        }

        /// <summary>
        /// Rows are grouped by visit day and list each paid request with its pay mode in words. On
        /// the first visit day, request 5's card payment and request 2's counter payment add 2
        /// persons and 90 to the second pair of columns. With mode E selected, the museum page
        /// keeps only requests 1 and 3, which gives a total of 6 3 9 350.
        /// </summary>
        [Theory]
        [InlineData("mellelia_visitdate_wise_payment.aspx", "0", "1 10/03/2037 RB/3700001 Rep One Electronic 2 1 3 150|2 10/03/2037 RB/3700005 Rep Five Card 1 0 1 40|" +
            "3 10/03/2037 RB/3700002 Rep Two Manual 1 0 1 50|4 11/03/2037 RB/3700003 Rep Three Electronic 4 2 6 200|Total 8 3 11 440")]
        [InlineData("mellelia_visitdate_wise_payment_museum.aspx", "E",
            "1 10/03/2037 RB/MUS/3700000001 Rep One Electronic 2 1 3 150|2 11/03/2037 RB/MUS/3700000003 Rep Three Electronic 4 2 6 200|Total 6 3 9 350")]
        [InlineData("mellelia_visit_date_wise_collection.aspx", null, "1 10/03/2037 3 150 2 90 5 240|2 11/03/2037 6 200 0 0 6 200|Total 9 350 2 90 11 440")]
        [InlineData("mellelia_visit_date_wise_collection_museum.aspx", null, "1 10/03/2037 3 150 2 90 5 240|2 11/03/2037 6 200 0 0 6 200|Total 9 350 2 90 11 440")]
        public async Task Visit_date_reports_total_the_paid_visits_of_each_day(string page, string payMode, string figures)
        {
            // Only the visit-date payment pages have a mode list. For the other pages an empty
            // choice array is passed, so nothing but the range is set.
            var b = await Report(page, "10/03/2037", "11/03/2037", payMode == null ? new string[0] : new[] { "ddlPayMode", payMode });
            Assert.Equal(figures, Figures(b, "div_mellelia"));
        }

        [Fact]
        public async Task Status_report_lists_paid_requests_by_payment_mode_and_visit()
        {
            // The range holds the four paid requests. Rows counts every tr under div_grid, header
            // rows included, and that is where the expected five comes from.
            var b = await Report("mellelia_status.aspx", "10/03/2037", "11/03/2037");
            var rows = Rows(b, "div_grid");
            Assert.Equal(5, rows.Count);
            Assert.Contains(rows, r => r.EndsWith("RB/3700003 Rep Three Addr Rep Three 11/03/2037 (10:00 AM) 6 Electronic Paid Under Process"));
            Assert.Contains(rows, r => r.EndsWith("RB/3700002 Rep Two Addr Rep Two 10/03/2037 (11:00 AM) 1 Manual Paid Regretted"));
            // Picking the manual mode and the museum visit type narrows the same range to the
            // museum copy of request 2.
            b.Set("ddlPayMode", "M").Set("ddl_visit_type", "M");
            await b.Click("btn_Submit");
            Assert.Equal("1 RB/MUS/3700000002 Rep Two Addr Rep Two 10/03/2037 (11:00 AM) 1 Manual Paid Regretted", Figures(b, "div_grid"));
        }

        [Fact]
        public async Task Slot_report_counts_approved_requests_per_slot_and_links_the_detail()
        {
            // Db returns rows of text cells, so the slot id is read as a string and used as-is to
            // build the expected link.
            string slot = site.Db("select slot_id from slot_info where slot_date_time = '2037-03-10 10:00'")[0][0];
            var b = await Staff("rep_jtcp");
            await b.Get("mellelia_MIS.aspx");
            b.Set("txt_visit_date", "10/03/2037");
            await b.Click("btn_submit");
            // The 10:00 slot holds the approved requests 1 and 5 (3+1 visitors). The 11:00 slot
            // holds only the rejected request 2, so it shows 0 0.
            Assert.Equal("1 10:00 AM 2 4|2 11:00 AM 0 0|Total 2 4", Figures(b, "grd_mellelia"));
            // The link's slot_id parameter is the slot id followed by _R for the main visit and _M
            // for the museum. The detail page reads it back in that form.
            Assert.Equal("mellelia_mis_detail.aspx?slot_id=" + slot + "_R", b.Find("grd_mellelia").QuerySelector("a").GetAttribute("href"));
            b.Set("ddl_visit_type", "M");
            await b.Click("btn_submit");
            Assert.Equal("1 10:00 AM 2 4|2 11:00 AM 0 0|Total 2 4", Figures(b, "grd_mellelia"));
            Assert.EndsWith("_M", b.Find("grd_mellelia").QuerySelector("a").GetAttribute("href"));
        }

        [Fact]
        public async Task Slot_detail_lists_approved_requests_and_shows_a_visitor()
        {
            var b = await Staff("rep_jtcp");
            // Opens the detail of the 10:00 slot from the given table, checks that both approved
            // requests are listed, and clicks the one whose link text equals regNo.
            async Task Open(string table, string suffix, string regNo)
            {
                await b.Get("mellelia_mis_detail.aspx?slot_id=" + site.Db($"select slot_id from {table} where slot_date_time = '2037-03-10 10:00'")[0][0] + suffix);
                // The two endings match request 1 (3 visitors) and request 5 (1 visitor). Both are
                // approved and in that slot.
                Assert.Equal(2, Rows(b, "grd_mellelia").Count(r => r.EndsWith("Indian 3 N.A Paid") || r.EndsWith("Indian 1 N.A Paid")));
                await b.Click(b.Doc.QuerySelectorAll("a").First(a => a.TextContent == regNo).Id);
                Assert.Equal(regNo, b.Find("lbl_reg_no").TextContent);
            }
            await Open("slot_info", "_R", "RB/3700001");
            // The accompanying names are the seeded name1 and name5 joined by a comma. The empty
            // middle names do not appear.
            Assert.Equal("Kid A,Kid E", b.Find("lbl_acc").TextContent);
            Assert.EndsWith("blank_photo.jpg", b.Find("img_photo").GetAttribute("src"));
            // This reuses the same browser, so the photo check below applies to the museum visitor
            // that was opened last.
            await Open("slot_info_museum", "_M", "RB/MUS/3700000001");
            Assert.Contains("Get_Photo.ashx", b.Find("img_photo").GetAttribute("src"));
        }

        [Fact]
        public async Task A_staff_booking_made_through_the_site_is_counted_and_listed()
        {
            // A day 163 days from today lies outside every seeded range, so the reports over that
            // single day see only the booking made here.
            string day = System.DateTime.Today.AddDays(163).ToString("dd/MM/yyyy");
            var b = await Staff();
            await b.Get("norsatix-visit_booking_status.aspx");
            b.Set("txt_visit_date", day);
            await b.PostBack("txt_visit_date");
            b.Set("ddl_slot", "10:30 AM").Set("rd_grp_typ_0", "on").Set("rd_grp_typ_1", "off").Set("txt_accompanied_person", "2").Set("txt_children", "1");
            await b.Click("btn_next");
            // A confirmation may or may not be shown after Next. It is clicked only when its
            // button is on the page.
            if (b.Find("btnYes") != null) await b.Click("btnYes");
            b.Set("txt_name", "Rep Counter").Set("txt_dob", "02/03/1975").Set("txt_address1", "7 Mall Road").Set("ddl_state", "01");
            await b.PostBack("ddl_state");
            b.Set("ddl_district", "001").Set("txt_mob_no", "9820000002");
            // Every companion-name box gets a value, whatever number of them the form has
            // rendered.
            foreach (var e in b.Doc.QuerySelectorAll("input[name*='pname']")) ((AngleSharp.Html.Dom.IHtmlInputElement)e).Value = "Rep Guest";
            await b.Click("btn_submit");
            string reg = b.Find("spn_reg_no").TextContent;

            b = await Report("Old-Mellelia.aspx", day, day);
            // The one booking is counted as approved. Its 4 visitors are the leader, the two
            // accompanying persons and the child entered above.
            Assert.Equal("1 0 0 1 4 4", Figures(b, "div_mellelia"));
            b = await Report("mellelia_status.aspx", day, day);
            // A booking made by staff shows as Manual, with the staff user's name where online
            // requests show their payment state.
            Assert.Equal("1 " + reg + " Rep Counter 7 Mall Road " + day + " (10:30 AM) 4 Manual rep_admin Due Approved", Figures(b, "div_grid"));
        }

        [Fact]
        public async Task Reports_of_an_empty_range_say_no_data()
        {
            // Each listed report answers an empty range with an alert script and no result table.
            foreach (var page in new[] { "Old-Mellelia.aspx", "mellelia_day_wise_status.aspx", "mellelia_day_wise_status_museum.aspx", "mellelia_daily_payment.aspx",
                "mellelia_visitdate_wise_payment.aspx", "mellelia_visit_date_wise_collection.aspx", "mellelia_visit_pay_date_wise_collection1.aspx" })
            {
                var b = await Report(page, "01/01/2036", "02/01/2036");
                Assert.Contains("alert('Data not Found')", b.Html);
                Assert.Null(b.Find("div_mellelia"));
            }
            // The status page reports an empty range with text on the page instead of the alert.
            var s = await Report("mellelia_status.aspx", "01/01/2036", "02/01/2036");
            Assert.Contains("Record not found", s.Text);
        }

        [Fact]
        public async Task Reports_admit_only_their_roles()
        {
            // A jtcp user is sent to the error page by the request-status report.
            var j = await Staff("rep_jtcp");
            await j.Get("Old-Mellelia.aspx");
            Assert.Equal("Error.aspx", j.Redirects[0]);
            // pao is refused on the first daily payment page but admitted to the page with the 1
            // suffix, so the two pages check roles differently.
            var p = await Staff("rep_pao");
            await p.Get("mellelia_daily_payment.aspx");
            Assert.Equal("Error.aspx", p.Redirects[0]);
            await p.Get("mellelia_daily_payment1.aspx");
            Assert.Empty(p.Redirects);
            // This browser never signs in, so the MIS page redirects it.
            var a = new Browser(site);
            await a.Get("mellelia_MIS.aspx");
            Assert.Equal("Error.aspx", a.Redirects[0]);
        }

        /// <summary>A member of staff the page does not admit gets only the redirect, and so does one who signed out
        /// (in another tab) and then submits the report still open.</summary>
        [Theory]
        [InlineData("mellelia_status.aspx")]
        [InlineData("Old-Mellelia.aspx")]
        [InlineData("Old-Mellelia_Museum.aspx")]
        [InlineData("mellelia_visit_pay_date_wise_collection.aspx")]
        [InlineData("mellelia_visit_pay_date_wise_collection1.aspx")]
        [InlineData("mellelia_visit_pay_date_wise_collection_museum.aspx")]
        [InlineData("mellelia_visitdate_wise_payment.aspx")]
        [InlineData("mellelia_visitdate_wise_payment_museum.aspx")]
        [InlineData("mellelia_visit_date_wise_collection.aspx")]
        [InlineData("mellelia_visit_date_wise_collection_museum.aspx")]
        public async Task Reports_give_only_the_redirect_to_staff_they_do_not_admit(string page)
        {
            var j = await Staff("rep_jtcp");
            // With redirects not followed, Redirects holds just the one response, and Doc is the
            // body that came with it.
            j.FollowRedirects = false;
            await j.Get(page);
            Assert.Equal(new[] { "Error.aspx" }, j.Redirects);
            // The redirect response carries no form, so no part of the report page reaches a user
            // the page does not admit.
            Assert.Empty(j.Doc.Forms);
            var b = await Staff();
            await b.Get(page);
            b.Set("txt_doa_frm", "01/02/2037").Set("txt_doa_to", "11/03/2037");
            // The sign-out is fetched without replacing the loaded page, so the range filled above
            // can still be submitted with the old form.
            await b.Fetch("ZALVALIN/Sign_Out.aspx");
            b.FollowRedirects = false;
            await b.Click("btn_Submit");
            // Once signed out, the submit also gets only the redirect, not the report.
            Assert.Equal(new[] { "Error.aspx" }, b.Redirects);
            Assert.Empty(b.Doc.Forms);
        }
    }
}
