/*
 * Drives garden and museum bookings end to end through a Browser on the shared site, putting slots
 * and seed requests straight into the database and checking both the pages and the stored rows.
 * The helpers run in order: Slot inserts a slot, Open posts its day so the slot list fills, Book
 * picks slot and party, Details fills the visitor page and looks up the registration number, and
 * Pay clicks through to the result page. Tests expecting a paid booking call site.BankPays before
 * Pay.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    /// <summary>
    /// The "site" collection gives each class in it the one SiteFixture and keeps them from running
    /// in parallel, so names, mobile numbers and day offsets are kept apart by hand.
    /// </summary>
    [Collection("site")]
    public class GardenMuseumBookingTests
    {
        readonly SiteFixture site;
        public GardenMuseumBookingTests(SiteFixture site) { this.site = site; }

        /// <summary>A slot of this class's own in slot_info_garden or _museum, days ahead; its id and the day as dd/MM/yyyy.</summary>
        (string id, string day) Slot(string table, int days, string time, int capacity = 60)
        {
            var d = DateTime.Today.AddDays(days);
            // Db returns rows of columns as strings; [0][0] is the slot_id from the returning
            // clause. Capacity defaults to 60, and the small-slot test passes 3.
            string id = site.Db($"insert into {table}(slot_date_time, capacity) values ('{d:yyyy-MM-dd} {time}', {capacity}) returning slot_id")[0][0];
            // The day goes back as dd/MM/yyyy, the form typed into txt_visit_date.
            return (id, d.ToString("dd/MM/yyyy"));
        }

        /// <summary>From the home page to the booking page, with the visit date chosen.</summary>
        async Task<Browser> Open(string home, string day)
        {
            var b = new Browser(site);
            await b.Get(home);
            await b.Click("lnk_request");
            b.Set("txt_visit_date", day);
            // The postback on the date is what fills ddl_slot for that day; Book sets the slot
            // only after it, and the full-day test reads the list's text right here.
            await b.PostBack("txt_visit_date");
            return b;
        }

        /// <summary>From the home page through the booking page (date, slot, party) as a citizen.</summary>
        async Task<Browser> Book(string home, (string id, string day) slot, string adults, string children)
        {
            var b = await Open(home, slot.day);
            // adults counts the accompanying adults without the leader: "2" and "1" come out as
            // "3Adults 1child" on the payment page.
            b.Set("ddl_slot", slot.id).Set("txt_accompanied_person", adults).Set("txt_children", children);
            await b.Click("btn_next");
            return b;
        }

        /// <summary>Fills the visitor-details page (one name box per accompanying person) and submits it; the request's registration number, if made.</summary>
        async Task<string> Details(Browser b, string table, string name, string mobile, int persons, string dob = "12/04/1980")
        {
            b.Set("ddl_state", "03");
            // The state is posted back before the district is set, as the district choice follows
            // the state's postback.
            await b.PostBack("ddl_state");
            b.Set("txt_name", name).Set("txt_dob", dob).Set("txt_address1", "1 Hill Road").Set("ddl_district", "008")
             .Set("txt_email", "v@example.org").Set("txt_mob_no", mobile);
            // persons must match the accompanying adults plus children; box txt_pname_i is stored
            // in column name(i+1), so box 2 lands in name3.
            for (int i = 0; i < persons; i++) b.Set("txt_pname_" + i, name + " guest " + i);
            await b.Click("btn_submit");
            // SingleOrDefault gives null when no request was stored, as for the 14-year-old
            // leader, and throws if two rows share the name, so each test uses its own name.
            return site.Db($"select registration_no from {table} where name = '{name}'").SingleOrDefault()?[0];
        }

        /// <summary>Pays on the payment page: through the auto-posting hand-offs to the bank stand-in and back; the result page's text.</summary>
        static async Task<string> Pay(Browser b)
        {
            await b.Click("btn_pay");
            await b.Click("btn_continue");
            await b.Click("btn_continue");
            return b.Text;
        }

        [Fact]
        public async Task Garden_booking_is_paid_through_epay_and_approved()
        {
            // Garden, 19 days ahead, two accompanying adults and one child: with the leader that
            // is three adults and a child.
            var b = await Book("lansavia_garden.aspx", Slot("slot_info_garden", 19, "11:00"), "2", "1");
            Assert.EndsWith("rb-visit_garden.aspx", b.Url.AbsolutePath);
            string reg = await Details(b, "visitor_request_garden", "Gm Garden Visitor", "9876500061", 3);
            Assert.Equal("payementepay.aspx", b.Redirects[0]);
            Assert.Matches("^RB/GRD/[0-9]{10}$", reg);
            // 150 here and 50 for the museum's one adult and two children fit 50 per adult with
            // children free.
            Assert.Equal("150", b.Find("lbl_cost").TextContent);
            Assert.Contains("3Adults 1child", b.Find("lbl_person").TextContent);

            // Set before paying so the bank's answer is a success; the unpaid test leaves it out
            // and gets "not registred".
            site.BankPays(reg);
            Assert.Contains("Garden is Registered with Registration No:- " + reg, await Pay(b));
            // visitor_no 4 is the leader, two adults and a child; name3 holds box txt_pname_2.
            Assert.Equal(new[] { "1", "4", "Gm Garden Visitor guest 2" }, site.Db($"select approval::int, visitor_no, name3 from visitor_request_garden where registration_no = '{reg}'")[0]);
            Assert.Equal(new[] { "S", "3", "150" }, site.Db($"select pay_status, adult, amount_received from payment_details_garden where regno = '{reg}'")[0]);
            Assert.Contains(reg, site.Sms());
        }

        [Fact]
        public async Task Museum_booking_is_paid_at_the_bank_and_confirmed()
        {
            // No accompanying adult and two children, so the payment row below has one adult, the
            // leader, and two children.
            var b = await Book("lansavia_museum.aspx", Slot("slot_info_museum", 19, "11:00"), "0", "2");
            Assert.EndsWith("rb-visit_museum.aspx", b.Url.AbsolutePath);
            string reg = await Details(b, "visitor_request_museum", "Gm Museum Visitor", "9876500062", 2);
            Assert.Equal("payment.aspx", b.Redirects[0]);
            Assert.Matches("^RB/MUS/[0-9]{10}$", reg);
            Assert.Equal("50", b.Find("lbl_cost").TextContent);

            site.BankPays(reg);
            Assert.Contains("Museum is Registered with Registration No:- " + reg, await Pay(b));
            Assert.Equal(new[] { "1", "3" }, site.Db($"select approval::int, visitor_no from visitor_request_museum where registration_no = '{reg}'")[0]);
            Assert.Equal(new[] { "S", "1", "2", "50" }, site.Db($"select pay_status, adult, children, amount_received from payment_details_museum where regno = '{reg}'")[0]);

            await b.Get(b.Find("lnk_receipt").GetAttribute("href"));
            Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
            await b.Get(b.Find("lnk_finish").GetAttribute("href"));
            Assert.EndsWith("RB-Confirmation-museum.aspx", b.Url.AbsolutePath);
            Assert.Equal(reg, b.Find("spn_reg_no").TextContent);
            // A second load of the confirmation page sends to RB-Error.aspx.
            await b.Get("RB-Confirmation-museum.aspx");
            Assert.Equal("RB-Error.aspx", b.Redirects[0]);
        }

        /// <summary>An approved request of n visitors already on the slot's day (registration numbers of this class: ..../00000608nn).</summary>
        void Seed(string site_, string slot, string reg, int n) =>
            site.Db($"insert into visitor_request{site_}(registration_no, slot_id, name, state, district, visitor_no, approval) values ('{reg}', {slot}, 'Gm seed', '03', '008', {n}, true)");

        [Fact]
        public async Task Booking_page_refuses_large_families_full_slots_and_full_days()
        {
            // Capacity 3. Counting the leader, the parties tried are twelve (refused as a family
            // over ten), four (refused, slot closed) and three (accepted).
            var small = Slot("slot_info_garden", 20, "11:00", 3);
            var b = await Book("lansavia_garden.aspx", small, "8", "3");
            Assert.Contains("More than 10 persons are not allowed in family group", b.Text);
            b.Set("txt_accompanied_person", "2").Set("txt_children", "1");
            await b.Click("btn_next");
            Assert.Contains("Booking Closed Try another slots", b.Text);
            b.Set("txt_accompanied_person", "1").Set("txt_children", "1");
            await b.Click("btn_next");
            Assert.EndsWith("rb-visit_garden.aspx", b.Url.AbsolutePath);

            var full = Slot("slot_info_garden", 21, "11:00");
            // An approved seed request of 875 visitors on day 21 makes the date full, so the slot
            // list carries only the full message.
            Seed("_garden", full.id, "RB/GRD/0000060875", 875);
            b = await Open("lansavia_garden.aspx", full.day);
            Assert.Equal("All Slots are full for the selected Date", b.Find("ddl_slot").TextContent.Trim());
            await b.Click("btn_next");
            Assert.Contains("Invalid Input", b.Text);
            // No garden slot is inserted for 47 days ahead, so the list says the date is not
            // available rather than full.
            b.Set("txt_visit_date", DateTime.Today.AddDays(47).ToString("dd/MM/yyyy"));
            await b.PostBack("txt_visit_date");
            Assert.Equal("Not Available for selected Date", b.Find("ddl_slot").TextContent.Trim());
        }

        [Fact]
        public async Task Visitor_details_need_a_booking_and_a_leader_over_15()
        {
            var b = new Browser(site);
            await b.Get("lansavia_museum.aspx");
            await b.Click("lnk_request");
            // Jumping to the details page without passing btn_next sends back to the museum home
            // page.
            await b.Get("rb-visit_museum.aspx");
            Assert.Equal("lansavia_museum.aspx", b.Redirects[0]);

            b = await Book("lansavia_museum.aspx", Slot("slot_info_museum", 20, "11:30"), "0", "0");
            // A leader born 14 years ago is refused, no request row is written and Details returns
            // null.
            Assert.Null(await Details(b, "visitor_request_museum", "Gm Young Leader", "9876500063", 0, DateTime.Today.AddYears(-14).ToString("dd/MM/yyyy")));
            Assert.Contains("Age Limit of Leader is older than 15 years", b.Text);
        }

        [Theory]
        [InlineData("lansavia_garden.aspx", "_garden", "payementepay.aspx")]
        [InlineData("lansavia_museum.aspx", "_museum", "payment.aspx")]
        public async Task Cancel_on_the_payment_page_cancels_the_garden_or_museum_payment(string home, string s, string page)
        {
            var b = await Book(home, Slot("slot_info" + s, 23, "12:30"), "0", "0");
            // The suffix, with its underscore turned to a space, keeps the two cases' names apart
            // for Details' single-row lookup.
            string reg = await Details(b, "visitor_request" + s, "Gm Cancel Visitor" + s.Replace('_', ' '), "9876500066", 0);
            Assert.Equal(page, b.Redirects[0]);
            // Cancel goes to the main home page and marks the table's payment row C.
            await b.Click("btn_cancel");
            Assert.Equal("lansavia.aspx", b.Redirects[0]);
            Assert.Equal("C", site.Db($"select pay_status from payment_details{s} where regno = '{reg}'")[0][0]);
        }

        [Fact]
        public async Task Unpaid_garden_booking_is_not_registered()
        {
            var b = await Book("lansavia_garden.aspx", Slot("slot_info_garden", 19, "12:00"), "1", "0");
            string reg = await Details(b, "visitor_request_garden", "Gm Unpaid Visitor", "9876500064", 1);
            Assert.Contains("Garden is not registred", await Pay(b));
            // The join reads the request with its payment: approval comes back empty and
            // pay_status is F.
            Assert.Equal(new[] { "", "F" }, site.Db($"select approval, pay_status from visitor_request_garden join payment_details_garden on regno = registration_no where regno = '{reg}'")[0]);
        }

        [Fact]
        public async Task Museum_booking_past_the_day_cap_waits_and_its_payment_keeps_it_waiting()
        {
            var slot = Slot("slot_info_museum", 22, "11:00");
            // An approved seed of 873 visitors on another slot of day 22 precedes this party of
            // four, which is then put on the waiting list.
            Seed("_museum", Slot("slot_info_museum", 22, "10:00").id, "RB/MUS/0000060873", 873);
            var b = await Book("lansavia_museum.aspx", slot, "2", "1");
            string reg = await Details(b, "visitor_request_museum", "Gm Waiting Visitor", "9876500065", 3);
            Assert.Equal(new[] { "1", "1" }, site.Db($"select iswaiting::int, waiting_no from visitor_request_museum where registration_no = '{reg}'")[0]);
            site.BankPays(reg);
            Assert.Contains("Museum is Registered", await Pay(b));
            // Payment succeeds but the request stays unapproved; waiting_approved is 1 and
            // pay_status S.
            Assert.Equal(new[] { "", "1", "S" }, site.Db($"select approval, waiting_approved::int, pay_status from visitor_request_museum join payment_details_museum on regno = registration_no where regno = '{reg}'")[0]);
        }
    }
}
