/*
 * Tests of the booking site's counter payment pages, run through a browser signed in as the deo or
 * admin user that the constructor adds. Each test writes a slot, a booking and an unpaid
 * payment_details row straight into the database through Booking, then walks the search and pay
 * pages. It then posts what the card terminal or cash desk would answer to the receipt page's
 * payment method through Terminal. Results are checked on the pages and in the payment row that
 * Payment reads back. Lapse drops the sign-in or session cookie mid-flow, and Errors snapshots the
 * error logs so a test can show that a redirect to an error page logged nothing new.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, not in parallel. Booking
    /// relies on that, since it numbers each new registration from the current maximum in the
    /// table.
    /// </summary>
    [Collection("site")]
    public class CounterPaymentTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// xUnit creates a new instance for every test, so the constructor runs each time. The
        /// static flag lets only the first instance add the two users.
        /// </summary>
        static bool users;
        public CounterPaymentTests(SiteFixture site)
        {
            this.site = site;
            if (users) return;
            users = true;
            site.AddUser("cp_deo", "deo", "Deo#pass11");
            site.AddUser("cp_admin", "admin", "Admin#pass1");
        }

        /// <summary>An approved staff booking awaiting payment at the counter (plain rows, as the staff pages leave it).</summary>
        string Booking(bool museum, string name, int adults, int children, string status = "P")
        {
            // t selects the main or the _museum tables. prefix and n give the registration format:
            // the prefix followed by a counter padded to n digits.
            string t = museum ? "_museum" : "", prefix = museum ? "RB/MUS/" : "RB/", n = museum ? "10" : "7";
            // The slot is set eleven days after today at 17:40, and the first cell of the first
            // returned row holds its slot_id.
            string slot = site.Db($"insert into slot_info{t} (slot_date_time) values (current_date + 11 + time '17:40') returning slot_id")[0][0];
            // The next number is the highest existing counter plus one: a main table whose top
            // number is RB/0000012 gives 12, then 13, padded to RB/0000013, and an empty table
            // starts at 1. The name goes into the SQL text, into the e-mail with spaces turned to
            // dots, and into the mobile number as '98700' plus its length in five digits ('Cp Main
            // Card' gives 9870000012). It must therefore hold no quote.
            string reg = site.Db($"insert into visitor_request{t} (registration_no, slot_id, name, state, district, email, mob_no, visitor_no, approval) " +
                $"select '{prefix}' || lpad((coalesce(max(right(registration_no, {n})::bigint), 0) + 1)::text, {n}, '0'), {slot}, '{name}', '01', '001', " +
                $"'{name.Replace(' ', '.')}@example.org', '98700{name.Length:D5}', {adults + children}, true from visitor_request{t} returning registration_no")[0][0];
            // Every booking is stored with pay_mode M. Status P, the default, leaves it unpaid;
            // the failed-transaction test passes F.
            site.Db($"insert into payment_details{t} (regno, adult, children, pay_mode, pay_status) values ('{reg}', {adults}, {children}, 'M', '{status}')");
            return reg;
        }

        /// <summary>
        /// The columns come back as pay_mode, pay_status, amount_received, bank_ref_no, the order
        /// the assertions compare. [..3] drops bank_ref_no where its value is not checked.
        /// </summary>
        string[] Payment(string reg, bool museum) =>
            site.Db($"select pay_mode, pay_status, amount_received, bank_ref_no from payment_details{(museum ? "_museum" : "")} where regno = '{reg}'")[0];

        async Task<Browser> As(string user, string password)
        {
            var b = new Browser(site);
            await b.SignIn(user, password);
            return b;
        }

        /// <summary>Searches a counter page by registration number and clicks Pay on the first row with the pay mode chosen.</summary>
        static async Task Pay(Browser b, string page, string reg, string mode = "M")
        {
            await b.Get(page);
            b.Set("txt_reg_no", reg);
            await b.Click("btn_search");
            // Mode M leads to the receipt page and E to payment_admin.aspx, as the tests below
            // show.
            b.Set("ddl_paymode", mode);
            await b.Click("lnk_pay");
        }

        /// <summary>What the receipt page's script does: PageMethods.payment(response, regno, amount, mode).</summary>
        async Task<string> Terminal(Browser b, string page, string response, string mode)
        {
            // The client shares the browser's cookie container, so the call carries the same
            // sign-in and session cookies, including any Lapse applied to the browser.
            using var http = new HttpClient(new HttpClientHandler { CookieContainer = b.Cookies });
            // The property names are the page method's parameter names. The registration number
            // and amount are read off the receipt labels, so the call sends what the page showed.
            string body = JsonSerializer.Serialize(new { responseCode = response, regnumber = b.Find("lbl_regno").TextContent,
                Totalpayment = b.Find("lbl_cost").TextContent, ph_PaymentMode = mode });
            var resp = await http.PostAsync(site.BaseUrl + page + "/payment", new StringContent(body, Encoding.UTF8, "application/json"));
            // ASP.NET AJAX page methods wrap their return value in a 'd' property, which holds the
            // message the tests compare.
            return JsonDocument.Parse(await resp.Content.ReadAsStringAsync()).RootElement.GetProperty("d").GetString();
        }

        /// <summary>The sign-in (.RBVISIT) or the session lapses, as after its timeout, while the page stays open in the browser.</summary>
        void Lapse(Browser b, string cookie = ".RBVISIT")
        {
            // By default the sign-in cookie is dropped and the session cookie stays. Passing
            // ASP.NET_SessionId drops the session instead and keeps the sign-in.
            foreach (System.Net.Cookie c in b.Cookies.GetCookies(new Uri(site.BaseUrl))) if (c.Name == cookie) c.Expired = true;
        }

        /// <summary>What the site has logged as errors so far (~/writereaddata/log).</summary>
        string Errors()
        {
            string dir = Path.Combine(site.SiteRoot, "writereaddata", "log");
            // All error_* files are joined into one string, which is empty when the folder is
            // missing. Comparing it before and after an action shows whether anything new was
            // logged.
            return Directory.Exists(dir) ? string.Concat(Directory.GetFiles(dir, "error_*").Select(File.ReadAllText)) : "";
        }

        /// <summary>The receipt popup: amount shown, then its e-mail and SMS links.</summary>
        async Task Receipt(Browser b, string page, string reg, string amount)
        {
            await b.Get(page);
            Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
            Assert.Equal(amount, b.Find("lblTotalAmt").TextContent);
            await b.Click("lnkEmail");
            Assert.Equal("Email has been sent", b.Find("lblMsg").TextContent);
            await b.Click("lnkSms");
            Assert.StartsWith("SMS has been sent", b.Find("lblMsg").TextContent);
            // The space after the amount keeps an amount of 150 from also matching a mail for
            // 1500.
            Assert.Contains(site.Mails(), m => m.Contains("Subject: Payment received: " + reg) && m.Contains("Cash amount of Rs. " + amount + " "));
            Assert.Contains("Cash Amount of Rs. " + amount + "/- has been received for the Reg. No. " + reg, site.Sms());
        }

        [Fact]
        public async Task Card_payment_at_the_counter_pays_a_main_booking_and_the_receipt_goes_by_mail_and_sms()
        {
            // Three adults and a child cost 150 here, one adult costs 50 and two adults cost 100
            // elsewhere; this fits 50 per adult with the child free.
            string reg = Booking(false, "Cp Main Card", 3, 1);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, "Off_payment.aspx", reg);
            Assert.Equal("payment_receipt.aspx", b.Redirects[0]);
            Assert.Equal("3Adults 1child", b.Find("lbl_person").TextContent);
            Assert.Equal("150", b.Find("lbl_cost").TextContent);
            // An approved card answer carries RC=00 and gives the amount in IN with two implied
            // decimals, so 00015000 is 150.00, matching the 150 shown. Mode 1 is the card path.
            Assert.Equal("Payment Success.", await Terminal(b, "payment_receipt.aspx", "RC=00&RRN=401122334455&IN=00015000", "1"));
            // The whole terminal answer is stored as bank_ref_no, and the status turns from P to
            // S.
            Assert.Equal(new[] { "M", "S", "150", "RC=00&RRN=401122334455&IN=00015000" }, Payment(reg, false));
            await Receipt(b, "offline_payment_receipt.aspx", reg, "150");
        }

        [Fact]
        public async Task Cash_payment_at_the_counter_pays_a_museum_booking_and_the_receipt_goes_by_mail_and_sms()
        {
            string reg = Booking(true, "Cp Museum Cash", 2, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, "offline_payment_museum.aspx", reg);
            Assert.Equal("payment_receipt_museum.aspx", b.Redirects[0]);
            Assert.Equal("100", b.Find("lbl_cost").TextContent);
            // Cash sends mode 2 with an empty answer, and the resulting bank_ref_no is not
            // checked.
            Assert.Equal("Payment Success.", await Terminal(b, "payment_receipt_museum.aspx", "", "2"));
            Assert.Equal(new[] { "M", "S", "100" }, Payment(reg, true)[..3]);
            await Receipt(b, "offline_payment_receipt_museum.aspx", reg, "100");
        }

        [Fact]
        public async Task A_declined_or_empty_card_answer_leaves_the_booking_unpaid_for_another_try_and_a_paid_one_is_refused()
        {
            string reg = Booking(false, "Cp Declined", 1, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, "Off_payment.aspx", reg);
            // RC=05 is refused, and so is RC=00 with IN=00000000, an amount of zero instead of the
            // 50.00 due.
            Assert.Equal("Invalid Transaction Please try again", await Terminal(b, "payment_receipt.aspx", "RC=05&RRN=401100000001&IN=00005000", "1"));
            Assert.Equal("Invalid Transaction Please try again", await Terminal(b, "payment_receipt.aspx", "RC=00&RRN=401100000002&IN=00000000", "1"));
            // Both refusals leave status P and no amount, so the booking can still be paid.
            Assert.Equal(new[] { "M", "P", "" }, Payment(reg, false)[..3]);
            Assert.Equal("Payment Success.", await Terminal(b, "payment_receipt.aspx", "RC=00&RRN=401100000003&IN=00005000", "1"));
            // Once the booking is paid, a further approved answer is refused, and bank_ref_no
            // keeps the answer with RRN 401100000003.
            Assert.Equal("Payment already received", await Terminal(b, "payment_receipt.aspx", "RC=00&RRN=401100000004&IN=00005000", "1"));
            Assert.Equal(new[] { "M", "S", "50", "RC=00&RRN=401100000003&IN=00005000" }, Payment(reg, false));
        }

        [Theory]
        [InlineData(false, "Off_payment.aspx", "payment_receipt.aspx")]
        [InlineData(true, "offline_payment_museum.aspx", "payment_receipt_museum.aspx")]
        public async Task A_counter_payment_made_after_the_sign_in_lapsed_is_not_recorded(bool museum, string page, string receipt)
        {
            string reg = Booking(museum, "Cp Lapsed", 2, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, page, reg);
            // Only the sign-in cookie is dropped, so the page and its session are still in place
            // when the payment call arrives.
            Lapse(b);
            Assert.Equal("Error Occured while payment", await Terminal(b, receipt, "", "2"));
            var visitor = new Browser(site);
            await visitor.Get("lansavia.aspx"); // then a visitor's citizen ticket on the same browser
            await visitor.Click("lnk_status");
            // The visitor's cookies are merged into the staff browser. The second call therefore
            // carries a visitor's session on top of the lapsed sign-in, and it must still be
            // refused.
            b.Cookies.Add(visitor.Cookies.GetCookies(new Uri(site.BaseUrl)));
            Assert.Equal("Error Occured while payment", await Terminal(b, receipt, "", "2"));
            Assert.Equal(new[] { "M", "P", "" }, Payment(reg, museum)[..3]);
        }

        [Theory]
        [InlineData(false, "Off_payment.aspx", "payment_receipt.aspx", "offline_payment_receipt.aspx")]
        [InlineData(true, "offline_payment_museum.aspx", "payment_receipt_museum.aspx", "offline_payment_receipt_museum.aspx")]
        public async Task The_receipt_links_lead_to_the_error_page_without_failing_once_the_session_expired(bool museum, string page, string pay, string receipt)
        {
            string reg = Booking(museum, "Cp Session Gone", 1, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, page, reg);
            Assert.Equal("Payment Success.", await Terminal(b, pay, "", "2"));
            await b.Get(receipt);
            // The receipt page and its URL are saved because each link click leaves for the error
            // page. They are restored before every click so both links start from the receipt.
            var (doc, url) = (b.Doc, b.Url);
            Lapse(b, "ASP.NET_SessionId");
            // The snapshot is taken after the session is gone, so only errors raised by the link
            // clicks could change it.
            string errors = Errors();
            foreach (var link in new[] { "lnkEmail", "lnkSms" })
            {
                (b.Doc, b.Url) = (doc, url);
                await b.Click(link);
                Assert.Equal("RB-Error.aspx", b.Redirects[0]);
            }
            Assert.Equal(errors, Errors());
        }

        [Fact]
        public async Task Cancelling_an_online_staff_payment_once_the_session_expired_leads_to_the_error_page_without_failing()
        {
            string reg = Booking(false, "Cp Cancel Late", 1, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, "Off_payment.aspx", reg, "E");
            // Mode E leads to payment_admin.aspx instead of the receipt page.
            Assert.Equal("payment_admin.aspx", b.Redirects[0]);
            Lapse(b, "ASP.NET_SessionId");
            string errors = Errors();
            // With no session left, cancelling must redirect to RB-Error.aspx and log nothing.
            await b.Click("btn_cancel");
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
            Assert.Equal(errors, Errors());
        }

        [Theory]
        [InlineData(false, "Off_payment.aspx")]
        [InlineData(true, "offline_payment_museum.aspx")]
        public async Task The_counter_search_shows_nothing_once_the_sign_in_lapsed(bool museum, string page)
        {
            // The museum flag is part of the name, so the two cases get different names and,
            // through Booking, different e-mail and mobile values.
            string reg = Booking(museum, "Cp Lapsed Search " + museum, 1, 0);
            var b = await As("cp_deo", "Deo#pass11");
            await b.Get(page);
            b.Set("txt_reg_no", reg);
            // The sign-in lapses after the number is typed but before the search, so the search
            // request itself arrives without it.
            Lapse(b);
            await b.Click("btn_search");
            Assert.Equal("Error.aspx", b.Redirects[0]);
            Assert.DoesNotContain(reg, b.Html);
        }

        [Fact]
        public async Task Reprint_finds_the_paid_booking_and_reopens_its_receipt()
        {
            foreach (var (museum, page, receipt) in new[] { (false, "reprint_offline_payment_receipt.aspx", "offline_payment_receipt.aspx"),
                                                            (true, "reprint_offline_payment_receipt_museum.aspx", "offline_payment_receipt_museum.aspx") })
            {
                string reg = Booking(museum, "Cp Reprint", 2, 0);
                var b = await As("cp_deo", "Deo#pass11");
                await b.Get(page);
                b.Set("txt_reg_no", reg);
                await b.Click("btn_search");
                // The new booking is still unpaid with status P, so the reprint search finds
                // nothing yet.
                Assert.Equal("Record not found", b.Find("lbl_msg").TextContent);
                // The row is set paid directly, with amount 100 and the current time, and
                // repeating the search then finds it.
                site.Db($"update payment_details{(museum ? "_museum" : "")} set pay_status = 'S', amount_received = 100, pay_date = now() where regno = '{reg}'");
                await b.Click("btn_search");
                // The second cell of the grid holds the registration number.
                Assert.Equal(reg, b.Find("grd_visitor_list").QuerySelectorAll("td")[1].TextContent);
                await b.Click("lnk_RePrint");
                // Reprint answers with a window.open script instead of navigating, so the test
                // loads the receipt page itself.
                Assert.Contains("window.open('" + receipt + "'", b.Html);
                await b.Get(receipt);
                Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
                Assert.Equal("100", b.Find("lblTotalAmt").TextContent);
            }
        }

        [Fact]
        public async Task A_failed_card_transaction_is_recorded_with_its_rrn_by_an_admin_only()
        {
            var d = await As("cp_deo", "Deo#pass11");
            // With redirects not followed, the deo user's request must end in a redirect to
            // Error.aspx, and no submit button may be present.
            d.FollowRedirects = false;
            await d.Get("payment_failed_transaction.aspx");
            Assert.Equal("Error.aspx", d.Redirects[0]);
            Assert.Null(d.Find("btn_submit"));

            foreach (var (museum, page) in new[] { (false, "payment_failed_transaction.aspx"), (true, "payment_failed_transaction_museum.aspx") })
            {
                // The booking is created with status F, two adults and one child, for the
                // failed-transaction search to find.
                string reg = Booking(museum, "Cp Lost Slip", 2, 1, "F");
                var b = await As("cp_admin", "Admin#pass1");
                await b.Get(page);
                b.Set("txt_reg_no", reg);
                await b.Click("btn_search");
                Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
                b.Set("txt_rrn", "509988776655").Set("txt_amount", "100");
                await b.Click("btn_submit");
                Assert.Equal("Payment Success.", b.Find("lbl_msg").TextContent);
                // The stored bank_ref_no is built from the typed RRN as
                // RC=00&RRN=<rrn>&MSG=APPROVED, and the typed amount of 100 is recorded as
                // received.
                Assert.Equal(new[] { "M", "S", "100", "RC=00&RRN=509988776655&MSG=APPROVED" }, Payment(reg, museum));
            }
        }

        [Fact]
        public async Task A_search_with_no_match_says_so()
        {
            var b = await As("cp_admin", "Admin#pass1");
            foreach (var page in new[] { "Off_payment.aspx", "offline_payment_museum.aspx", "reprint_offline_payment_receipt.aspx",
                                         "reprint_offline_payment_receipt_museum.aspx", "payment_failed_transaction.aspx", "payment_failed_transaction_museum.aspx" })
            {
                await b.Get(page);
                // NOSUCH0000 does not start with RB/, so no number made by Booking can match it.
                b.Set("txt_reg_no", "NOSUCH0000");
                await b.Click("btn_search");
                Assert.Equal("Record not found", b.Find("lbl_msg").TextContent);
            }
        }

        [Fact]
        public async Task Online_payment_of_a_staff_booking_goes_to_the_bank_and_its_answer_pays_it()
        {
            string reg = Booking(false, "Cp Online", 2, 0);
            site.BankPays(reg);
            var b = await As("cp_deo", "Deo#pass11");
            await Pay(b, "Off_payment.aspx", reg, "E");
            Assert.Equal("payment_admin.aspx", b.Redirects[0]);
            Assert.Equal("100", b.Find("lbl_cost").TextContent);
            await b.Click("btn_pay");
            // Pay posts a form whose action is the gateway's merchant prelogin page. After the two
            // continue clicks, the page shows the registration number and the row is paid.
            Assert.StartsWith(site.GatewayUrl + "merchant/merchantprelogin.htm", b.Doc.Forms[0].Action);
            await b.Click("btn_continue");
            await b.Click("btn_continue");
            Assert.Contains("Registration No:- " + reg, b.Text);
            Assert.Equal(new[] { "M", "S", "100" }, Payment(reg, false)[..3]);
        }
    }
}
