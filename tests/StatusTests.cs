/*
 * Books visits through the citizen pages of the main, garden and museum sites, then pays for them
 * through the bank hand-off. It then checks the status lookup, the permission letter, cancellation
 * and the waiting list. The constructor seeds slots and one filler request for each site once.
 * Book fills the forms, asks the fixture to record the bank payment, and lets AutoPost replay the
 * self-submitting forms. Status then looks the request up by registration number and date of
 * birth. Suffix picks the table set for a site's home page, and Who labels it so that names and
 * emails stay distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Xunit;

namespace visitor_tests
{
    /// <summary>
    /// Citizens' status pages of the three sites, the permission letter and cancellation, on requests booked
    /// and paid through the site. Days of its own: +41 (slot 77001) and +43, filled to 874 visitors by a plain
    /// row in slot 77002, so a booking in slot 77003 goes on the waiting list.
    /// </summary>
    [Collection("site")]
    public class StatusTests
    {
        readonly SiteFixture site;
        static readonly object once = new object();
        static bool ready;
        static readonly string[] suffixes = { "", "_garden", "_museum" };

        public StatusTests(SiteFixture site)
        {
            this.site = site;
            // The lock and flag make the seeding happen only once, however many instances xUnit
            // builds for the tests.
            lock (once)
            {
                if (ready) return;
                string d1 = DateTime.Today.AddDays(41).ToString("yyyy-MM-dd"), d2 = DateTime.Today.AddDays(43).ToString("yyyy-MM-dd");
                // One filler registration number per site, in the order of suffixes.
                string[] fillers = { "RB/0000000", "RB/GRD/0000000000", "RB/MUS/0000000000" };
                for (int i = 0; i < 3; i++)
                {
                    string s = suffixes[i];
                    site.Db($"insert into slot_info{s} (slot_id, slot_date_time) values (77001, '{d1} 10:00'), (77002, '{d2} 10:00'), (77003, '{d2} 10:30')");
                    site.Db($"insert into visitor_request{s} (registration_no, slot_id, name, state, district, visitor_no, approval) values ('{fillers[i]}', 77002, 'Filler', '01', '001', 874, true)");
                }
                ready = true;
            }
        }

        /// <summary>
        /// "lansavia_garden.aspx" loses "lansavia" and ".aspx", which leaves "_garden" for the
        /// table names. The main page maps to no suffix.
        /// </summary>
        static string Suffix(string home) => home == "lansavia.aspx" ? "" : home.Replace("lansavia", "").Replace(".aspx", "");
        /// <summary>
        /// The label keeps each site's booking name and email unique, because Book and the cancel
        /// test pick rows with Single.
        /// </summary>
        static string Who(string home) => home.Contains("garden") ? "Garden" : home.Contains("museum") ? "Museum" : "Main";

        /// <summary>Books a visit for one adult besides the applicant through the citizen pages and pays it at the bank; returns its number.</summary>
        async Task<string> Book(Browser b, string home, int slot, string name, string email)
        {
            await b.Get(home);
            await b.Click("lnk_request");
            // Slot 77001 is on day +41, and any other slot is taken as one on day +43.
            b.Set("txt_visit_date", DateTime.Today.AddDays(slot == 77001 ? 41 : 43).ToString("dd/MM/yyyy"));
            await b.PostBack("txt_visit_date");
            // The slot is chosen by its option value, the seeded slot id.
            b.Set("ddl_slot", slot.ToString()).Set("txt_accompanied_person", "1").Set("txt_children", "0");
            await b.Click("btn_next");
            b.Set("ddl_state", "01");
            await b.PostBack("ddl_state");
            b.Set("txt_name", name).Set("txt_dob", "15/06/1985").Set("txt_address1", "1 Main Road").Set("ddl_district", "001")
             .Set("txt_email", email).Set("txt_mob_no", "9876543210").Set("txt_pname_0", "Ravi Rao");
            await b.Click("btn_submit");
            // The registration number is read from the site's table by name, so each booking needs
            // a name not used before on that site.
            string reg = site.Db($"select registration_no from visitor_request{Suffix(home)} where name = '{name}'").Single()[0];
            // The payment is recorded before Pay is clicked, so that the bank's answer finds it.
            site.BankPays(reg);
            await b.Click("btn_pay");
            await AutoPost(b);
            return reg;
        }

        /// <summary>Submits the self-submitting forms of the bank hand-off and its answer, as the browser's onload does.</summary>
        static async Task AutoPost(Browser b)
        {
            // The client shares the browser's cookie container, so the session carries across the
            // hand-off and returns to b.
            using var http = new HttpClient(new HttpClientHandler { CookieContainer = b.Cookies });
            // Continues until a page arrives that does not submit itself on load.
            while (b.Html.Contains("onload=\"document.forms[0].submit()\""))
            {
                var form = b.Doc.Forms.First();
                // Only input elements of the first form are posted, as name and value pairs.
                var values = form.Elements.OfType<IHtmlInputElement>().Select(i => new KeyValuePair<string, string>(i.Name, i.Value));
                // The action is resolved against the current URL, since it may be relative.
                var resp = await http.PostAsync(new Uri(b.Url, form.GetAttribute("action")), new FormUrlEncodedContent(values));
                // The final request URI is kept, so that the next action resolves against the page
                // reached after any redirects.
                b.Url = resp.RequestMessage.RequestUri;
                b.Html = await resp.Content.ReadAsStringAsync();
                b.Doc = new HtmlParser().ParseDocument(b.Html);
            }
        }

        static async Task Status(Browser b, string home, string reg, string dob)
        {
            await b.Get(home);
            await b.Click("lnk_status");
            b.Set("txt_reg_no", reg).Set("txt_dob", dob);
            await b.Click("btn_submit");
        }

        [Theory]
        [InlineData("lansavia.aspx", "Permission Letter: Visit")]
        [InlineData("lansavia_garden.aspx", "Permission Letter: Garden Visit")]
        [InlineData("lansavia_museum.aspx", "Permission Letter: Museum Visit")]
        public async Task Approved_visit_needs_the_date_of_birth_and_prints_its_letter_once(string home, string heading)
        {
            var b = new Browser(site);
            string reg = await Book(b, home, 77001, "St Letter " + Who(home), "st7letter@example.com");
            // The date of birth is one day off the booked 15/06/1985, so the lookup is refused and
            // no status is shown.
            await Status(b, home, reg, "16/06/1985");
            Assert.Contains("Registration No or Date of birth is Invalid", b.Text);
            Assert.Null(b.Find("div_status"));

            await Status(b, home, reg, "15/06/1985");
            string visit = DateTime.Today.AddDays(41).ToString("dd/MM/yyyy");
            Assert.Equal("Approved", b.Find("div_current_status").TextContent.Trim());
            // Book always adds one accompanying adult, hence "along with 1 person".
            Assert.Equal("St Letter " + Who(home) + " along with 1 person", b.Find("lbl_name").TextContent);
            Assert.Equal(visit + " at 10:00 AM", b.Find("lbl_dt_book").TextContent);

            string letter = Regex.Match(b.Find("lnk_permision").GetAttribute("onclick"), @"print_permission\.aspx\?\d+").Value;
            await b.Get(letter);
            Assert.Contains(heading, b.Text);
            Assert.Contains("Registration No.: " + reg, b.Text);
            Assert.Contains("Date of visit: " + visit, b.Text);
            Assert.Contains("Accompanying persons: 1", b.Text);
            // A second request for the same letter goes to the error page.
            await b.Get(letter);
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
        }

        [Theory]
        [InlineData("lansavia.aspx", "Your visit")]
        [InlineData("lansavia_garden.aspx", "Your garden visit")]
        [InlineData("lansavia_museum.aspx", "Your museum visit")]
        public async Task Cancelling_an_approved_visit_regrets_it_and_mails_the_visitor(string home, string text)
        {
            var b = new Browser(site);
            string email = "st7cancel" + Who(home) + "@example.com";
            string reg = await Book(b, home, 77001, "St Cancel " + Who(home), email);
            await Status(b, home, reg, "15/06/1985");
            await b.Click("btn_cancel");
            Assert.Contains("Your Visit with Registration No.:- " + reg + " is Cancelled", b.Text);
            // Each site uses its own address, so exactly one mail matches.
            string mail = site.Mails().Single(m => m.Contains("To: " + email));
            Assert.Contains("Subject: Visit cancelled: " + reg, mail);
            Assert.Contains(text + " with Registration No. " + reg + " on " + DateTime.Today.AddDays(41).ToString("dd/MM/yyyy") + " 10:00 AM is cancelled", mail);

            await Status(b, home, reg, "15/06/1985");
            Assert.Equal("Regretted", b.Find("div_current_status").TextContent.Trim());
            // A regretted visit offers no cancel button.
            Assert.Null(b.Find("btn_cancel"));
        }

        [Theory]
        [InlineData("lansavia.aspx")]
        [InlineData("lansavia_garden.aspx")]
        [InlineData("lansavia_museum.aspx")]
        public async Task A_paid_request_on_a_full_day_shows_its_waiting_number_and_no_letter(string home)
        {
            var b = new Browser(site);
            // Slot 77003 is on the day the fillers already hold at 874 visitors, and this booking
            // adds two more: the applicant and one adult.
            string reg = await Book(b, home, 77003, "St Waiting " + Who(home), "st7wait@example.com");
            // Single fails unless the request is flagged as waiting and has exactly one row.
            string no = site.Db($"select waiting_no from visitor_request{Suffix(home)} where registration_no = '{reg}' and iswaiting").Single()[0];
            await Status(b, home, reg, "15/06/1985");
            Assert.Equal("Wait Listed with waiting No." + no, b.Find("div_current_status").TextContent.Trim());
            Assert.Null(b.Find("lnk_permision"));
        }

        [Theory]
        [InlineData("lansavia.aspx", "RB/0077004")]
        [InlineData("lansavia_garden.aspx", "RB/GRD/0000077004")]
        [InlineData("lansavia_museum.aspx", "RB/MUS/0000077004")]
        public async Task A_lookup_sent_after_the_visitors_ticket_lapsed_goes_to_the_error_page(string home, string reg)
        {
            // The approved request is inserted directly with a known date of birth, so the lookup
            // would succeed with a live ticket.
            site.Db($"insert into visitor_request{Suffix(home)} (registration_no, slot_id, name, dob, state, district, visitor_no, approval) values ('{reg}', 77001, 'St Lapsed', '1985-06-15', '01', '001', 1, true)");
            var b = new Browser(site);
            await b.Get(home);
            await b.Click("lnk_status");
            // The cookie is expired after the lookup form has loaded, so the submit arrives
            // without it.
            b.Cookies.GetCookies(b.Url)[".RBVISIT"].Expired = true;
            b.Set("txt_reg_no", reg).Set("txt_dob", "15/06/1985");
            await b.Click("btn_submit");
            Assert.Equal("RB-Error.aspx", b.Redirects.FirstOrDefault());
            // None of the request's details leak into the page.
            Assert.DoesNotContain("St Lapsed", b.Html);
        }

        [Theory]
        [InlineData("norsatix-status.aspx")]
        [InlineData("rb-status_garden.aspx")]
        [InlineData("rb-status_museum.aspx")]
        [InlineData("print_permission.aspx")]
        public async Task Status_and_letter_pages_turn_away_a_browser_without_ticket_or_lookup(string page)
        {
            var b = new Browser(site);
            // A direct visit with no earlier lookup is sent to the error page.
            await b.Get(page);
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
        }
    }
}
