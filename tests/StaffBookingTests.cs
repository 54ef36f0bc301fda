/*
 * Drives the staff booking pages through a Browser signed in as admin, user or jtcp, and checks
 * the results both on the returned pages and in the database. Opening a day on WebForm1.aspx
 * creates its slot rows. Choose and Details then walk a booking from the date and party page to
 * the visitor details and a confirmation. Most tests work on their own day offset from today, so
 * their slots and requests stay apart in the shared database. The Browser is kept between steps,
 * so each later step relies on the cookies and page state left by the step before it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using Xunit;

namespace visitor_tests
{
    [Collection("site")]
    public class StaffBookingTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// xUnit builds a new instance for every test, so this static flag limits adding the three
        /// accounts to the first instance.
        /// </summary>
        static bool users;
        public StaffBookingTests(SiteFixture site)
        {
            this.site = site;
            if (users) return;
            users = true;
            site.AddUser("sb_admin", "admin", "Admin#pass1");
            site.AddUser("sb_user", "user", "User#pass11");
            site.AddUser("sb_poi", "jtcp", "Jtcp#pass1");
        }

        static DateTime Day(int days) => DateTime.Today.AddDays(days);
        static string Dmy(DateTime d) => d.ToString("dd/MM/yyyy");

        async Task<Browser> As(string user, string password)
        {
            var b = new Browser(site);
            await b.SignIn(user, password);
            return b;
        }

        /// <summary>
        /// Reads the visible text of each option in the slot list, such as "9:30 AM", rather than
        /// its value.
        /// </summary>
        static string[] Slots(Browser b) => b.Find("ddl_slot").QuerySelectorAll("option").Select(o => o.TextContent.Trim()).ToArray();

        /// <summary>Opens a day on WebForm1.aspx through one of its boxes and returns the message.</summary>
        static async Task<string> Open(Browser b, string box, DateTime d)
        {
            await b.Get("WebForm1.aspx");
            b.Set(box, Dmy(d));
            await b.Click("btn_submit");
            return b.Find("lbl_msg").TextContent;
        }

        /// <summary>A staff booking page: date, time, group and party, then Next.</summary>
        static async Task Choose(Browser b, string page, DateTime d, string time, string grp, int adults, int children)
        {
            await b.Get(page);
            b.Set("txt_visit_date", Dmy(d));
            await b.PostBack("txt_visit_date");
            // Both radio buttons of the group are set explicitly: "F" ticks the first and "S" the
            // second, and any other value leaves both off.
            b.Set("ddl_slot", time).Set("rd_grp_typ_0", grp == "F" ? "on" : "off").Set("rd_grp_typ_1", grp == "S" ? "on" : "off")
             .Set("txt_accompanied_person", adults.ToString()).Set("txt_children", children.ToString());
            await b.Click("btn_next");
        }

        /// <summary>The visitor's details on a staff details page, then Submit.</summary>
        static async Task Details(Browser b, string name)
        {
            b.Set("txt_name", name).Set("txt_dob", "02/03/1975").Set("txt_address1", "5 Park Street").Set("ddl_state", "01");
            // The state is posted back first so that the district list is filled before 001 is
            // chosen from it.
            await b.PostBack("ddl_state");
            b.Set("ddl_district", "001").Set("txt_mob_no", "9820000001");
            int i = 0;
            // Fills every companion name box the page rendered, numbering them from 0: with 2
            // adults and 1 child the three boxes get "name 0", "name 1" and "name 2".
            foreach (var box in b.Doc.QuerySelectorAll("input[name$='$txt_pname']")) ((IHtmlInputElement)box).Value = name + " " + i++;
            await b.Click("btn_submit");
        }

        [Fact]
        public async Task Opening_a_day_creates_its_half_hour_slots_and_refuses_it_again()
        {
            var d = Day(141);
            var b = await As("sb_admin", "Admin#pass1");
            foreach (var (box, table, label) in new[] { ("txt_visit_date", "slot_info", "LANSAVIA"), ("txt_visit_date_museum", "slot_info_museum", "Museum"), ("txt_visit_date_garden", "slot_info_garden", "Garden") })
            {
                Assert.Equal(label + " Visiting Date added sucessfully", await Open(b, box, d));
                // Only slots open to both the public and staff are counted, as HH24:MI strings in
                // time order.
                var times = site.Db("select to_char(slot_date_time, 'HH24:MI') from " + table + " where slot_date_time::date = '" + d.ToString("yyyy-MM-dd") + "' and not activeidle and not adminactiveidle order by 1").Select(r => r[0]);
                // Half-hour steps from 09:00: i = 0 gives 09:00, and i = 14 gives 9 h plus 420
                // min, which TimeSpan normalises to 16:00. That makes 15 slots.
                Assert.Equal(Enumerable.Range(0, 15).Select(i => new TimeSpan(9, 30 * i, 0).ToString(@"hh\:mm")), times);
                Assert.Equal(label + " Date already added", await Open(b, box, d));
            }

            // A fresh browser with no sign-in checks that the public request page offers all 15
            // new slots of the main site.
            var c = new Browser(site);
            await c.Get("lansavia.aspx");
            await c.Click("lnk_request");
            c.Set("txt_visit_date", Dmy(d));
            await c.PostBack("txt_visit_date");
            Assert.Equal(15, Slots(c).Length);
        }

        [Theory]
        [InlineData("norsatix-visit_booking_status.aspx", "norsatix-visit_admin.aspx", "RB_Confirmation_admin.aspx", "", @"^RB/\d{7}$", "B", 142)]
        [InlineData("rb-visit_booking_status_admin_garden.aspx", "rb-visit_admin_garden.aspx", "RB_Confirmation_admin.aspx", "_garden", @"^RB/GRD/\d{10}$", "G", 143)]
        [InlineData("rb-visit_booking_status_admin_museum.aspx", "rb-visit_admin_museum.aspx", "RB-Confirmation-admin-museum.aspx", "_museum", @"^RB/MUS/\d{10}$", "M", 144)]
        public async Task Admin_books_for_a_visitor_creating_the_missing_slot_after_the_question(string page, string details, string confirmation, string site_, string regex, string option, int days)
        {
            var d = Day(days);
            var b = await As("sb_admin", "Admin#pass1");
            await Choose(b, page, d, "10:30 AM", "F", 2, 1);
            // The day was never opened, so no slot row exists yet, and the page must ask before
            // creating one.
            Assert.Contains("Do you want to create this slot?", b.Text);
            Assert.Empty(site.Db("select 1 from slot_info" + site_ + " where slot_date_time::date = '" + d.ToString("yyyy-MM-dd") + "'"));
            await b.Click("btnYes");
            // Only admin is asked here; after Yes it goes straight on to the site's details page.
            Assert.Equal(details, b.Redirects[0]);
            string name = "Sb Admin Guest" + site_;
            await Details(b, name);
            Assert.Equal(confirmation, b.Redirects[0]);
            string reg = b.Find("spn_reg_no").TextContent;
            Assert.Matches(regex, reg);

            // The last column compares verified_by with sb_admin's user id. Like the other
            // booleans, PostgreSQL returns it as "t".
            var row = site.Db("select to_char(s.slot_date_time, 'YYYY-MM-DD HH24:MI'), v.visitor_no, v.approval, v.visting_option, v.name3, lower(v.verified_by) = u.userid::text from visitor_request" + site_ +
                " v join slot_info" + site_ + " s on s.slot_id = v.slot_id join aspnet_users u on u.username = 'sb_admin' where v.registration_no = '" + reg + "'")[0];
            // visitor_no is 4 because the applicant, 2 adults and 1 child are counted. name3 holds
            // the third companion box, "name 2".
            Assert.Equal(new[] { d.ToString("yyyy-MM-dd") + " 10:30", "4", "t", option, name + " 2", "t" }, row);

            await b.Get(confirmation);
            // Opening the confirmation page a second time is refused.
            Assert.Equal("Error.aspx", b.Redirects[0]);
            var c = new Browser(site);
            await c.Get("lansavia" + site_ + ".aspx");
            await c.Click("lnk_status");
            c.Set("txt_reg_no", reg).Set("txt_dob", "02/03/1975");
            await c.Click("btn_submit");
            Assert.Contains("Approved", c.Text);
            // The letter URL sits inside the link's onclick script, so
            // print_permission.aspx?<digits> is cut out of it and fetched.
            await c.Get(System.Text.RegularExpressions.Regex.Match(c.Find("lnk_permision").GetAttribute("onclick"), @"print_permission\.aspx\?\d+").Value);
            Assert.Contains("At the time of visit you need to pay Rs.", c.Text);
        }

        [Fact]
        public async Task A_user_books_up_to_the_day_cap_and_is_refused_over_it()
        {
            var d = Day(145);
            var a = await As("sb_admin", "Admin#pass1");
            await Open(a, "txt_visit_date", d);
            // 898 adults plus the applicant make 899 visitors on the day.
            await Choose(a, "norsatix-visit_booking_status.aspx", d, "9:00 AM", "S", 898, 0);
            await Details(a, "Sb Big Group");
            Assert.Equal("RB_Confirmation_admin.aspx", a.Redirects[0]);

            var u = await As("sb_user", "User#pass11");
            await Choose(u, "norsatix-visit_booking_status.aspx", d, "9:30 AM", "F", 0, 0);
            // The 9:30 slot already exists from Open above, so the user is not asked about
            // creating a slot and goes straight to the details page.
            Assert.Equal("norsatix-visit_admin.aspx", u.Redirects[0]);
            await Details(u, "Sb Last Visitor");
            Assert.Equal("RB_Confirmation_admin.aspx", u.Redirects[0]);
            // The user's one-person booking brought the day to 900, the total shown in the
            // refusal, so a further request is turned away.
            await Choose(u, "norsatix-visit_booking_status.aspx", d, "9:30 AM", "F", 0, 0);
            Assert.Contains("Cap limit exceeds for the day", u.Text);
            Assert.Contains("Day Status :900", u.Text);
        }

        [Fact]
        public async Task Only_admin_is_offered_a_missing_slot_a_no_creates_none_and_a_large_family_is_refused()
        {
            var d = Day(146);
            var u = await As("sb_user", "User#pass11");
            await u.Get("rb-visit_booking_status_admin_garden.aspx");
            u.Set("txt_visit_date", Dmy(d));
            await u.PostBack("txt_visit_date");
            // A user on a day with no garden slots gets only the placeholder option, not the
            // create question.
            Assert.Equal(new[] { "Not Available for selected Date" }, Slots(u));

            var a = await As("sb_admin", "Admin#pass1");
            await Choose(a, "rb-visit_booking_status_admin_garden.aspx", d, "11:00 AM", "F", 0, 0);
            // Declining must not create a slot, and the question must not be shown again.
            await a.Click("btnNo");
            Assert.Equal(new[] { "Not Available for selected Date" }, Slots(a));
            Assert.DoesNotContain("Do you want to create this slot?", a.Text);
            Assert.Empty(site.Db("select 1 from slot_info_garden where slot_date_time::date = '" + d.ToString("yyyy-MM-dd") + "'"));

            // The party is 8 adults and 3 children, which the page refuses for a family group.
            await Choose(a, "norsatix-visit_booking_status.aspx", d, "11:00 AM", "F", 8, 3);
            Assert.Contains("More than 10 persons are not allowed in family group", a.Text);
        }

        [Fact]
        public async Task A_date_changed_after_signing_out_in_another_tab_goes_to_the_error_page()
        {
            var b = await As("sb_user", "User#pass11");
            await b.Get("norsatix-visit_booking_status.aspx");
            // Signs out by a separate request, as if from another tab, while this page and its
            // form stay loaded in b.
            await b.Fetch("ZALVALIN/Sign_Out.aspx");
            b.Set("txt_visit_date", Dmy(Day(5)));
            await b.PostBack("txt_visit_date");
            Assert.Equal("Error.aspx", b.Redirects.FirstOrDefault());
            // No slot list is rendered once the session is gone.
            Assert.Null(b.Find("ddl_slot"));
        }

        [Fact]
        public async Task Other_roles_are_sent_away_from_the_staff_booking_pages()
        {
            // Added here rather than in the constructor, so this account belongs to this test
            // alone.
            site.AddUser("sb_jtcp", "jtcp", "Jtcp#pass1");
            var b = await As("sb_jtcp", "Jtcp#pass1");
            foreach (var page in new[] { "norsatix-visit_booking_status.aspx", "rb-visit_booking_status_admin_garden.aspx", "rb-visit_booking_status_admin_museum.aspx",
                "norsatix-visit_admin.aspx", "WebForm1.aspx", "slot_management.aspx", "slot_management_museum.aspx" })
            {
                await b.Get(page);
                Assert.Equal("Error.aspx", b.Redirects.FirstOrDefault());
            }
        }

        [Theory]
        [InlineData("slot_management.aspx", "txt_visit_date", "slot_info", 149)]
        [InlineData("slot_management_museum.aspx", "txt_visit_date_museum", "slot_info_museum", 150)]
        [InlineData("rb-visit_booking_status_admin_garden.aspx", null, null, 0)]
        [InlineData("rb-visit_booking_status_admin_museum.aspx", null, null, 0)]
        public async Task Other_roles_and_staff_signed_out_meanwhile_get_only_the_redirect(string page, string box, string table, int days)
        {
            var j = await As("sb_poi", "Jtcp#pass1");
            // Redirects are not followed, so Redirects holds only the first hop and Html is the
            // redirect response itself. The next assertion checks that the page's form state was
            // not sent along with it.
            j.FollowRedirects = false;
            await j.Get(page);
            Assert.Equal(new[] { "Error.aspx" }, j.Redirects);
            Assert.DoesNotContain("__VIEWSTATE", j.Html);

            var a = await As("sb_admin", "Admin#pass1");
            var d = Day(days);
            // Slot management pages need an opened day so that the grid has rows to tick. The
            // booking pages get Day(0) and only press Next.
            if (box != null) await Open(a, box, d);
            await a.Get(page);
            if (box != null)
            {
                a.Set("txtCalender", Dmy(d));
                await a.Click("btnOK");
                a.Set("chkActiveIdle_0", "on");
            }
            await a.Fetch("ZALVALIN/Sign_Out.aspx");   // in another tab, leaving the page open
            a.FollowRedirects = false;
            await a.Click(box != null ? "btnSubmit" : "btn_next");
            Assert.Equal(new[] { "Error.aspx" }, a.Redirects);
            Assert.DoesNotContain("__VIEWSTATE", a.Html);
            if (table != null)
                Assert.Empty(site.Db("select 1 from " + table + " where slot_date_time::date = '" + d.ToString("yyyy-MM-dd") + "' and activeidle"));
        }

        [Theory]
        [InlineData("slot_management.aspx", "txt_visit_date", "lansavia.aspx", "norsatix-visit_booking_status.aspx", 147)]
        [InlineData("slot_management_museum.aspx", "txt_visit_date_museum", "lansavia_museum.aspx", "rb-visit_booking_status_admin_museum.aspx", 148)]
        public async Task Slot_management_closes_a_slot_to_the_public_and_another_to_staff(string page, string box, string home, string staffPage, int days)
        {
            var d = Day(days);
            var a = await As("sb_admin", "Admin#pass1");
            await Open(a, box, d);
            await a.Get(page);
            a.Set("txtCalender", Dmy(d));
            await a.Click("btnOK");
            // The first grid row holds the 09:00 slot, so index 0 is 09:00 and index 1 is 09:30.
            Assert.Equal("09:00", a.Find("hdnSlotId_0").ParentElement.TextContent.Trim());
            // Closes 09:00 to the public and 09:30 to staff.
            foreach (var id in new[] { "chkActiveIdle_0", "chkAdminActiveIdle_1" }) a.Set(id, "on");
            await a.Click("btnSubmit");
            Assert.Contains("Successfully Modified.", a.Html);

            var c = new Browser(site);
            await c.Get(home);
            await c.Click("lnk_request");
            c.Set("txt_visit_date", Dmy(d));
            await c.PostBack("txt_visit_date");
            // The public list loses 09:00, leaving 14 of the 15 slots and starting at 9:30 AM.
            Assert.Equal("9:30 AM", Slots(c)[0]);
            Assert.Equal(14, Slots(c).Length);

            await a.Get(staffPage);
            a.Set("txt_visit_date", Dmy(d));
            await a.PostBack("txt_visit_date");
            // Staff still see 9:00 AM, but 9:30 AM is gone, so 10:00 AM comes second.
            Assert.Equal(new[] { "9:00 AM", "10:00 AM" }, Slots(a).Take(2));

            await a.Get(page);
            a.Set("txtCalender", Dmy(d));
            await a.Click("btnOK");
            // Reloading the day shows that both ticks were stored and that no other box in the row
            // was changed.
            Assert.True(a.Find("chkActiveIdle_0").HasAttribute("checked"));
            Assert.False(a.Find("chkActiveIdle_1").HasAttribute("checked"));
            Assert.True(a.Find("chkAdminActiveIdle_1").HasAttribute("checked"));
        }
    }
}
