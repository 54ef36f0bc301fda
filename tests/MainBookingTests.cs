/*
 * Tests the main visit's booking and payment pages through a Browser, with a slot inserted per
 * test and rows checked in the database afterwards. Choose posts a date and fills the booking
 * page, Book goes on through the visitor page to payment.aspx and looks up the registration
 * number, and Pay clicks through the auto-posting forms to the bank and back. Bank skips the
 * browser and posts an encrypted bank answer straight to the return page, and Errors counts logged
 * unhandled exceptions so a test can check none were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    [Collection("site")]
    public class MainBookingTests
    {
        readonly SiteFixture site;
        public MainBookingTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// dd/MM/yyyy is the form the date box takes; Slot writes the same day as yyyy-MM-dd.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        /// <summary>A slot of the main visit, days from today at time, open to citizens.</summary>
        int Slot(int days, string time, int capacity = 60) => int.Parse(site.Db("insert into slot_info (slot_date_time, capacity) values ('" +
            DateTime.Today.AddDays(days).ToString("yyyy-MM-dd") + " " + time + "', " + capacity + ") returning slot_id")[0][0]);

        /// <summary>Home page, then the booking page: a date, a slot (when given), group type and party.</summary>
        async Task<Browser> Choose(string date, int slot, string grp, int adults, int children)
        {
            var b = new Browser(site);
            await b.Get("lansavia.aspx");
            await b.Click("lnk_request");
            b.Set("txt_visit_date", date);
            await b.PostBack("txt_visit_date");
            // A slot of 0 leaves ddl_slot unset, which the full-day test uses to press Next with
            // nothing chosen.
            if (slot > 0) b.Set("ddl_slot", slot.ToString());
            // F checks the first group-type radio and S the second; any other value leaves both
            // off.
            b.Set("rd_grp_typ_0", grp == "F" ? "on" : "off").Set("rd_grp_typ_1", grp == "S" ? "on" : "off")
             .Set("txt_accompanied_person", adults.ToString()).Set("txt_children", children.ToString());
            await b.Click("btn_next");
            return b;
        }

        /// <summary>A whole booking up to payment.aspx; returns the registration number.</summary>
        async Task<(Browser b, string reg)> Book(int days, string time, string name, string mobile, int adults = 1, int children = 1)
        {
            int slot = Slot(days, time);
            var b = await Choose(Day(days), slot, "F", adults, children);
            Assert.Equal("rb-visit.aspx", b.Redirects[0]);
            b.Set("txt_name", name).Set("txt_dob", "15/08/1980").Set("txt_address1", "1 Main Road").Set("ddl_state", "01");
            await b.PostBack("ddl_state");
            b.Set("ddl_district", "002").Set("txt_email", "visitor@example.com").Set("txt_mob_no", mobile).Set("txt_veh_no", "DL1CA1234");
            // One name box per accompanying adult and child, numbered from companion 1, so box 0
            // ends up in column name1.
            for (int i = 0; i < adults + children; i++) b.Set("txt_pname_" + i, name + " companion " + (i + 1));
            await b.Click("btn_submit");
            Assert.Equal("payment.aspx", b.Redirects[0]);
            // [0][0] throws when no request carries the name, so a refused booking fails here.
            return (b, site.Db("select registration_no from visitor_request where name = '" + name + "'")[0][0]);
        }

        /// <summary>Clicks Pay and lets the browser carry the auto-submitting forms to the bank and back.</summary>
        static async Task Pay(Browser b)
        {
            await b.Click("btn_pay");
            await b.Click("btn_continue");
            await b.Click("btn_continue");
        }

        [Fact]
        public async Task Booking_from_the_home_page_creates_the_request_and_payment_shows_its_cost()
        {
            // Two accompanying adults and a child: with the leader, four visitors, three counted
            // as adults.
            var (b, reg) = await Book(4, "10:00", "Mb Asha Rao", "9810000001", 2, 1);
            Assert.Matches(@"^RB/\d{7}$", reg);
            var row = site.Db("select visitor_no, state, district, mob_no, veh_no, name1, name3, approval is null from visitor_request where registration_no = '" + reg + "'")[0];
            // "t" is how the database prints true, so approval is still unset before payment.
            Assert.Equal(new[] { "4", "01", "002", "9810000001", "DL1CA1234", "Mb Asha Rao companion 1", "Mb Asha Rao companion 3", "t" }, row);
            // Before the bank answers, the payment is recorded with pay_mode E and pay_status P.
            Assert.Equal(new[] { "3", "1", "E", "P" }, site.Db("select adult, children, pay_mode, pay_status from payment_details where regno = '" + reg + "'")[0]);
            Assert.Equal("Mb Asha Rao", b.Find("lbl_name").TextContent);
            Assert.Equal("3Adults 1child", b.Find("lbl_person").TextContent);
            Assert.Equal("150", b.Find("lbl_cost").TextContent);
        }

        [Fact]
        public async Task A_bank_failure_marks_the_payment_failed_and_cancel_marks_it_cancelled()
        {
            // No BankPays here, so the bank's answer is a failure.
            var (b, reg) = await Book(5, "10:30", "Mb Failed Payer", "9810000002");
            await Pay(b);
            Assert.Equal("lansaviagpay.aspx", b.Url.AbsolutePath.TrimStart('/'));
            Assert.Contains("due to transaction cancellation/failure", b.Text);
            Assert.Equal("F", site.Db("select pay_status from payment_details where regno = '" + reg + "'")[0][0]);
            Assert.DoesNotContain(reg, site.Sms());

            // Back on payment.aspx in the same session, Cancel changes the failed row to C.
            await b.Get("payment.aspx");
            await b.Click("btn_cancel");
            Assert.Equal("lansavia.aspx", b.Redirects[0]);
            Assert.Equal("C", site.Db("select pay_status from payment_details where regno = '" + reg + "'")[0][0]);
        }

        [Fact]
        public async Task A_paid_booking_is_approved_with_an_sms_a_receipt_and_a_confirmation()
        {
            // Two accompanying adults and no child make three adults, costed at 150 like the first
            // test's three adults and a child.
            var (b, reg) = await Book(5, "11:00", "Mb Paid Payer", "9810000003", 2, 0);
            site.BankPays(reg);
            await Pay(b);
            Assert.Contains("Registered with Registration No:- " + reg, b.Text);
            Assert.Equal(new[] { "S", "150", "t" }, site.Db("select pay_status, amount_received, approval from payment_details join visitor_request on regno = registration_no where regno = '" + reg + "'")[0]);
            // The SMS has "No:" straight before the number, where the page has "No:- ".
            Assert.Contains("Registered with Registration No:" + reg, site.Sms());

            await b.Get(b.Find("lnk_receipt").GetAttribute("href"));
            Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
            Assert.Equal("Electronic", b.Find("lbl_pay_mode").TextContent);
            // The receipt shows the day as dd/MM/yyyy and the 11:00 slot as 11:00AM.
            Assert.Equal(Day(5) + " 11:00AM", b.Find("lbl_visit_date").TextContent);
            // The amount must equal what the database's calcost function gives for the number.
            Assert.Equal(site.Db("select calcost('" + reg + "')")[0][0], b.Find("lbl_amount").TextContent);

            await b.Get(b.Find("lnk_finish").GetAttribute("href"));
            Assert.Equal(reg, b.Find("spn_reg_no").TextContent);
            await b.Get("RB_Confirmation.aspx");
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
        }

        [Fact]
        public async Task A_booking_paid_through_epay_is_approved()
        {
            var (b, reg) = await Book(6, "10:00", "Mb Epay Payer", "9810000004");
            site.BankPays(reg);
            // Switches from payment.aspx to the e-pay page in the same session; 100 is for two
            // adults and a child.
            await b.Get("payementepay.aspx");
            Assert.Equal("100", b.Find("lbl_cost").TextContent);
            await Pay(b);
            Assert.Equal("lansaviagepay.aspx", b.Url.AbsolutePath.TrimStart('/'));
            Assert.Contains("Registered with Registration No:- " + reg, b.Text);
            // The status block of the return page is kept to compare with the page behind
            // lnk_result.
            string shown = b.Find("div_status").InnerHtml;
            await b.Get(b.Find("lnk_result").GetAttribute("href"));
            Assert.Equal(shown, b.Find("div_status").InnerHtml);
            Assert.Equal(new[] { "S", "t" }, site.Db("select pay_status, approval from payment_details join visitor_request on regno = registration_no where regno = '" + reg + "'")[0]);
            Assert.Contains("Registered with Registration No:" + reg, site.Sms());
        }

        [Fact]
        public async Task The_booking_page_refuses_a_family_over_ten_a_full_slot_and_a_full_day()
        {
            // Capacity 5. Counting the leader, parties of twelve, six and five are tried: the
            // first is over the family limit, the second closes the slot, the last goes on.
            int slot = Slot(7, "12:00", 5);
            var b = await Choose(Day(7), slot, "F", 6, 5);
            Assert.Contains("More than 10 persons are not allowed in family group", b.Text);
            // The refused page still carries the chosen day, written as yyyy/MM/dd.
            Assert.Contains(DateTime.Today.AddDays(7).ToString("yyyy/MM/dd"), b.Html);
            b = await Choose(Day(7), slot, "F", 4, 1);
            Assert.Contains("Booking Closed Try another slots", b.Text);
            b = await Choose(Day(7), slot, "F", 3, 1);
            Assert.Equal("rb-visit.aspx", b.Redirects[0]);

            int full = Slot(27, "12:00", 900);
            // The seed takes the highest seven-digit tail of any registration number plus one,
            // left-padded to seven digits: a highest RB/0000041 gives RB/0000042, and an empty
            // table RB/0000001. Its 875 approved visitors fill day 27.
            site.Db("insert into visitor_request (registration_no, slot_id, name, state, district, visitor_no, approval) select 'RB/' || " +
                "lpad((coalesce(max(right(registration_no, 7)::int), 0) + 1)::text, 7, '0'), " + full + ", 'Mb Crowd', '01', '001', 875, true from visitor_request");
            // Slot 0 means no slot is chosen; the group type here is S.
            b = await Choose(Day(27), 0, "S", 1, 0);
            Assert.Contains("All Slots are full for the selected Date", b.Find("ddl_slot").TextContent);
            Assert.Contains("Invalid Input", b.Text);
        }

        [Fact]
        public async Task Tomorrow_is_refused_only_after_six_in_the_evening()
        {
            int slot = Slot(1, "16:00");
            var b = await Choose(Day(1), slot, "F", 0, 0);
            // The expected outcome depends on the clock at run time: from 18:00 the page refuses
            // tomorrow, earlier it goes on to the visitor page.
            if (DateTime.Now.Hour >= 18) Assert.Contains("Booking For Tommorow can not be taken after 1800 Hrs", b.Text);
            else Assert.Equal("rb-visit.aspx", b.Redirects[0]);
        }

        /// <summary>Posts the bank's answer, encrypted with the bank key, to lansaviagpay.aspx; returns the page.</summary>
        async Task<string> Bank(string answer)
        {
            // VISITOR_ROOT, when set, names the root folder; otherwise it is four levels up from
            // the test output directory.
            string root = Environment.GetEnvironmentVariable("VISITOR_ROOT") ?? Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            using var aes = Aes.Create();
            // The key file holds the AES key in Base64; surrounding whitespace is trimmed before
            // decoding.
            aes.Key = Convert.FromBase64String(File.ReadAllText(Path.Combine(root, "src/key/RB-VISIT.key")).Trim());
            using var http = new HttpClient();
            // The answer string is UTF-8 encoded, AES-ECB encrypted with PKCS7 padding, Base64
            // encoded and posted as encdata. A fresh HttpClient is used, so no session or cookie
            // goes with it.
            return await (await http.PostAsync(site.BaseUrl + "lansaviagpay.aspx", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["encdata"] = Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(answer), PaddingMode.PKCS7)) }))).Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task A_bank_failure_for_a_museum_number_leaves_a_counter_payment_alone()
        {
            // Two pending museum payments differ only in pay_mode: M and E.
            site.Db("insert into payment_details_museum (regno, adult, pay_mode, pay_status) values ('RBM/MB1/000000001', 1, 'M', 'P'), ('RBM/MB1/000000002', 1, 'E', 'P')");
            // Bank answers are pipe-separated key=value fields; both get a failure with no bank
            // reference.
            foreach (var reg in new[] { "RBM/MB1/000000001", "RBM/MB1/000000002" })
                Assert.Contains("Museum is not registred", await Bank("BankRefNo=null|RB_REF_NO=" + reg + "|Amount=50|Status=F|Status_desc=Failure"));
            // Only the E payment turns F; the M payment stays P.
            Assert.Equal("P", site.Db("select pay_status from payment_details_museum where regno = 'RBM/MB1/000000001'")[0][0]);
            Assert.Equal("F", site.Db("select pay_status from payment_details_museum where regno = 'RBM/MB1/000000002'")[0][0]);
            // A properly encrypted answer with no fields gives Invalid Transaction.
            Assert.Contains("Invalid Transaction", await Bank("garbage"));
        }

        /// <summary>Lines in the site's error logs, where Global.asax logs an exception no page handled.</summary>
        int Errors()
        {
            string dir = Path.Combine(site.SiteRoot, "writereaddata", "log");
            // Every line counts; a missing log folder counts as 0.
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "error_*.txt").Sum(f => File.ReadAllLines(f).Length) : 0;
        }

        [Theory]
        [InlineData("payment.aspx")]
        [InlineData("payementepay.aspx")]
        [InlineData("epayment_confirm_page.aspx")]
        public async Task Without_a_booking_in_the_session_the_payment_pages_send_to_the_error_page(string page)
        {
            Browser b;
            // Taken before the run so the end can check that no unhandled exception was logged.
            int errors = Errors();
            if (page == "epayment_confirm_page.aspx")
            {
                b = await Choose(Day(8), Slot(8, "09:30"), "F", 1, 0);   // a visitor on the booking page, with no booking yet
                await b.Get(page);
            }
            else
            {
                string reg;
                (b, reg) = await Book(8, "09:30", page == "payment.aspx" ? "Mb Late Bank" : "Mb Late Epay", "9810000005");
                await b.Get(page);
                // Only the session cookie is expired and other cookies keep their state, so Cancel
                // is posted without the session.
                foreach (Cookie c in b.Cookies.GetCookies(new Uri(site.BaseUrl))) c.Expired = c.Name == "ASP.NET_SessionId" || c.Expired;   // the session times out
                await b.Click("btn_cancel");
                // Without the session the payment row stays P.
                Assert.Equal("P", site.Db("select pay_status from payment_details where regno = '" + reg + "'")[0][0]);
            }
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
            // Equal counts mean the page redirected rather than failing with an unhandled
            // exception.
            Assert.Equal(errors, Errors());
        }

        [Theory]
        [InlineData("", "RB/0000901", "Crestmoor Palace is not registred")]
        [InlineData("_museum", "RBM/MB1/000000901", "Museum is not registred")]
        public async Task A_bank_failure_with_a_bank_reference_and_a_decimal_amount_marks_the_payment_failed(string t, string reg, string shown)
        {
            // An empty t selects the main payment_details table and "_museum" the museum one.
            site.Db($"insert into payment_details{t} (regno, adult, pay_mode, pay_status) values ('{reg}', 1, 'E', 'P')");
            // The answer carries a bank reference and the amount as 50.00.
            Assert.Contains(shown, await Bank("BankRefNo=MB0000901|RB_REF_NO=" + reg + "|Amount=50.00|Status=F|Status_desc=Failure"));
            // The failure is stored together with the bank reference in bank_ref_no.
            Assert.Equal(new[] { "F", "MB0000901" }, site.Db($"select pay_status, bank_ref_no from payment_details{t} where regno = '{reg}'")[0]);
        }
    }
}
