/*
 * Tests the staff search, the visitor maintenance pages and the staff status page against bookings
 * that Book inserts straight into the database. Book numbers them the way the site numbers them,
 * on a slot well beyond any other bookings. Staff creates one user per role on first use. Search
 * fills whichever search form the page has. Follow replays a grid's postback link, and GridRegNos
 * reads the registration numbers out of the result grid. Every booking gets a random letter-only
 * name from Uniq, so searches by name find only the rows made by the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    /// <summary>Search, visitor maintenance and the staff status page, on bookings inserted as plain rows.</summary>
    [Collection("site")]
    public class SearchTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// Static and shared by all instances, so each role's user is added only once per run. The
        /// lock in Staff guards it.
        /// </summary>
        static readonly System.Collections.Generic.HashSet<string> users = new();
        public SearchTests(SiteFixture site) { this.site = site; }

        /// <summary>A unique name of letters (the search box takes letters, spaces and dots only).</summary>
        static string Uniq(string prefix) =>
            prefix + " " + new string(Guid.NewGuid().ToString("N").Take(10).Select(c => (char)('a' + c % 26)).ToArray());

        /// <summary>Inserts count bookings (numbered as the insert procedures number them) on a closed slot far ahead; returns their numbers.</summary>
        string[] Book(bool museum, string name, string approval = "true", string payStatus = "S", int count = 1)
        {
            // Museum numbers have 10 digits after RB/MUS/, and main numbers have 7 after RB/.
            string m = museum ? "_museum" : "", pre = museum ? "RB/MUS/" : "RB/", len = museum ? "10" : "7";
            // One statement adds a slot 400 days ahead, finds the highest number in use, and adds
            // count requests numbered from that number plus 1 up to that number plus count. Each
            // request gets a payment row for 5 adults and 1 child (250, online). The entry times
            // are a millisecond apart so they follow the numbers. approval is put in as SQL text,
            // so callers pass true or null. The numbers come back sorted.
            return site.Db($@"with s as (insert into slot_info{m} (slot_date_time, activeidle, adminactiveidle)
                    values (current_date + 400 + time '10:30', true, true) returning slot_id),
                n as (select coalesce(max(right(registration_no, {len})::bigint), 0) as mx from visitor_request{m}),
                v as (insert into visitor_request{m} (registration_no, slot_id, name, state, district, email, mob_no, visitor_no,
                        name1, name2, name3, name4, name5, approval, address1, entry_date)
                    select '{pre}' || lpad((n.mx + g)::text, {len}, '0'), s.slot_id, '{name}', '01', '001', 'se@example.org', '9876543210',
                        6, 'Pa', 'Pb', 'Pc', 'Pd', 'Pe', {approval}, 'Old street', now() + g * interval '1 millisecond'
                    from s, n, generate_series(1, {count}) g returning registration_no),
                p as (insert into payment_details{m} (regno, adult, children, pay_mode, pay_status, amount_received)
                    select registration_no, 5, 1, 'E', '{payStatus}', 250 from v)
                select registration_no from v order by 1").Select(r => r[0]).ToArray();
        }

        /// <summary>A browser signed in as se_&lt;role&gt; (added once per run).</summary>
        async Task<Browser> Staff(string role)
        {
            // HashSet.Add is true only the first time a role is seen, so AddUser runs once per
            // role.
            lock (users) if (users.Add(role)) site.AddUser("se_" + role, role, "Pass#word1");
            var b = new Browser(site);
            await b.SignIn("se_" + role, "Pass#word1");
            return b;
        }

        async Task Search(Browser b, string page, string regNo, string name, bool museum = false)
        {
            await b.Get(page);
            // Only Search.aspx has the visit-type list and names its box txt_name. The maintenance
            // pages use txt_name_search.
            if (page == "Search.aspx") b.Set("ddl_visit_type", museum ? "M" : "V");
            b.Set("txt_reg_no", regNo).Set(page == "Search.aspx" ? "txt_name" : "txt_name_search", name);
            await b.Click("btn_search");
        }

        /// <summary>Follows the first link whose __doPostBack href holds part (a grid's name link or pager).</summary>
        static Task Follow(Browser b, string part)
        {
            // The href has the form javascript:__doPostBack('target','argument'). Splitting on the
            // quote puts the target in slot 1 and the argument in slot 3.
            var a = b.Doc.QuerySelectorAll("a[href^='javascript:__doPostBack']").First(x => x.GetAttribute("href").Contains(part)).GetAttribute("href").Split('\'');
            return b.PostBack(a[1], a[3]);
        }

        string[] GridRegNos(Browser b) =>
            b.Find("GridView1")?.QuerySelectorAll("tr").Select(r => r.Children.Select(c => c.TextContent.Trim()).FirstOrDefault(t => t.StartsWith("RB/")))
                .Where(t => t != null).ToArray() ?? new string[0];

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Search_finds_a_booking_by_number_and_by_part_of_a_name_and_shows_its_details(bool museum)
        {
            string name = Uniq("Search Find");
            string reg = Book(museum, name)[0];
            var b = await Staff("admin");
            await Search(b, "Search.aspx", reg, "", museum);
            Assert.Equal(new[] { reg }, GridRegNos(b));
            Assert.Contains("PAID", b.Find("GridView1").TextContent);
            Assert.Contains("Approved", b.Find("GridView1").TextContent);

            // Substring(7) drops the prefix and the space, so the search is by the random part of
            // the name only.
            await Search(b, "Search.aspx", "", name.Substring(7), museum);
            Assert.Equal(new[] { reg }, GridRegNos(b));
            await Follow(b, "lnk_name");
            Assert.Equal(reg, b.Find("lbl_reg_no").TextContent);
            Assert.Equal(name, b.Find("lbl_name").TextContent);
            Assert.Equal("Pa,Pb,Pc,Pd,Pe", b.Find("lbl_acc").TextContent);
            // The page shows the email with [at] and [dot] in place of the symbols.
            Assert.Equal("se[at]example[dot]org", b.Find("lbl_email").TextContent);
            // The seeded codes 01 and 001 are shown as the district and state names.
            Assert.Equal("New Delhi Delhi", b.Find("lbl_address3").TextContent);
            Assert.Equal("250", b.Find("lblAmount").TextContent);
            Assert.EndsWith("images/blank_photo.jpg", b.Find("img_photo").GetAttribute("src"));
        }

        [Fact]
        public async Task Search_refuses_empty_boxes_and_pages_long_results_and_jtcp_sees_only_approved_ones()
        {
            string name = Uniq("Search Page");
            // 21 approved bookings and one pending one give 22 matches. A grid page holds 20, so
            // the second page has regs[20] and then the pending one.
            var regs = Book(false, name, count: 21);
            string pending = Book(false, name, "null", "P")[0];
            var b = await Staff("admin");
            await Search(b, "Search.aspx", "", "");
            Assert.Contains("Please Enter Name or Registration No", b.Html);
            Assert.Null(b.Find("GridView1"));

            await Search(b, "Search.aspx", "", name);
            Assert.Equal(regs.Take(20), GridRegNos(b));
            await Follow(b, "Page$2");
            Assert.Equal(new[] { regs[20], pending }, GridRegNos(b));
            // The pending one has payment status P and shows this text.
            Assert.Contains("Rejected(Payment Failure)", b.Find("GridView1").TextContent);

            var j = await Staff("jtcp");
            // jtcp does not find the request whose approval is null, but finds an approved one.
            await Search(j, "Search.aspx", pending, "");
            Assert.Contains("Record not found", j.Text);
            await Search(j, "Search.aspx", regs[3], "");
            Assert.Equal(new[] { regs[3] }, GridRegNos(j));
        }

        [Fact]
        public async Task Details_show_the_stored_photo_document_and_permission_letter_through_the_handlers()
        {
            string dir = Path.Combine(site.SiteRoot, "writereaddata");
            string kiosk = Book(false, Uniq("Search Kiosk"))[0];
            // The kiosk photo file is named after the number with its slash, so the file lands in
            // an RB subfolder that must exist first.
            Directory.CreateDirectory(Path.Combine(dir, "RB"));
            File.WriteAllText(Path.Combine(dir, kiosk + ".jpg"), "kiosk photo");
            var b = await Staff("admin");
            await Search(b, "Search.aspx", kiosk, "");
            await Follow(b, "lnk_name");
            // With no identity row, the photo is linked straight from the folder and no document
            // link is shown.
            Assert.EndsWith("writereaddata/" + kiosk + ".jpg", b.Find("img_photo").GetAttribute("src"));
            Assert.Null(b.Find("lnk_doc"));

            // The request with payment status T and an identity row of status 3 gets its files
            // through the handlers. Those files are named with underscores in place of slashes.
            string reg = Book(false, Uniq("Search Files"), payStatus: "T")[0], file = reg.Replace('/', '_');
            site.Db($"insert into visitor_identity (reg_no, status_code) values ('{reg}', '3')");
            File.WriteAllText(Path.Combine(dir, file + ".jpg"), "photo of " + reg);
            File.WriteAllText(Path.Combine(dir, file + ".pdf"), "document of " + reg);
            // The letter's name keeps the slash, so it too needs a subfolder.
            Directory.CreateDirectory(Path.Combine(dir, "perm_ltr_RB"));
            File.WriteAllText(Path.Combine(dir, "perm_ltr_" + reg + ".pdf"), "letter of " + reg);
            await Search(b, "Search.aspx", reg, "");
            await Follow(b, "lnk_name");
            string photo = b.Find("img_photo").GetAttribute("src"), doc = b.Find("img_tmp").GetAttribute("src"), ltr = b.Find("imp_temp_perm_ltr").GetAttribute("src");
            Assert.StartsWith("Get_Photo.ashx?param=", photo);
            Assert.NotNull(b.Find("lnk_doc"));
            string link = b.Find("lnk_perm_ltr").GetAttribute("href");
            // Each handler returns the stored file's text unchanged, so the body must equal what
            // was written.
            await b.Get(photo);
            Assert.Equal("photo of " + reg, b.Html);
            await b.Get(doc);
            Assert.Equal("document of " + reg, b.Html);
            await b.Get(ltr);
            Assert.Equal("letter of " + reg, b.Html);
            await b.Get(link);
            Assert.Equal("letter of " + reg, b.Html);
        }

        [Theory]
        [InlineData("manage_visitor.aspx", false)]
        [InlineData("modify_visitor_museum.aspx", true)]
        public async Task Admin_changes_a_visitors_details_and_reads_them_back(string page, bool museum)
        {
            string name = Uniq("Modify Old"), reg = Book(museum, name)[0], newName = Uniq("Modify New");
            var b = await Staff("admin");
            // Substring(7) drops the seven-letter prefix and the space.
            await Search(b, page, "", name.Substring(7));
            Assert.Equal(new[] { reg }, GridRegNos(b));
            await Follow(b, "lnk_name");
            Assert.Equal(name, b.Find("txt_name").GetAttribute("value"));
            Assert.Equal("001", b.Find("ddl_district").QuerySelector("option[selected]").GetAttribute("value"));

            // The popup's validators run on the server: bad details are refused without the browser's checks.
            b.Set("txt_name", "").Set("txt_email", "not-an-email").Set("txt_mob_nos", "12");
            await b.Click("btnUpdate");
            Assert.DoesNotContain("Updated Successfully", b.Html);
            Assert.Equal(new[] { name, "se@example.org", "9876543210" },
                site.Db($"select name, email, mob_no from visitor_request{(museum ? "_museum" : "")} where registration_no = '{reg}'")[0]);
            // The first try was refused, so the edit form is opened again before the valid details
            // are entered.
            await Follow(b, "lnk_name");

            b.Set("txt_name", newName).Set("txt_dob", "15/08/1980").Set("txt_address1", "12 New Road").Set("ddl_state", "03");
            // Changing the state posts back and reloads the districts, so the new district can
            // only be picked after this.
            await b.PostBack("ddl_state");
            Assert.Contains("Pune", b.Find("ddl_district").TextContent);
            b.Set("ddl_district", "008").Set("txt_mob_nos", "9123456780").Set("txt_email", "new@example.org").Set("txt_vehicle_no", "MH12 AB 1234");
            await b.Click("btnUpdate");
            Assert.Contains("Updated Successfully", b.Html);

            string m = museum ? "_museum" : "";
            Assert.Equal(new[] { newName, "1980-08-15", "12 New Road", "03", "008", "9123456780", "new@example.org", "MH12 AB 1234" },
                site.Db($"select name, dob::date, address1, state, district, mob_no, email, veh_no from visitor_request{m} where registration_no = '{reg}'")[0]);
            await Search(b, page, reg, "");
            await Follow(b, "lnk_name");
            Assert.Equal(newName, b.Find("txt_name").GetAttribute("value"));
            Assert.Equal("15/08/1980", b.Find("txt_dob").GetAttribute("value"));
            Assert.Equal("008", b.Find("ddl_district").QuerySelector("option[selected]").GetAttribute("value"));

            // A leader only ten years old is refused, and the stored birth date stays unchanged.
            b.Set("txt_dob", DateTime.Today.AddYears(-10).ToString("dd/MM/yyyy"));
            await b.Click("btnUpdate");
            Assert.Contains("Age Limit of Leader is older than 15 years", b.Text);
            Assert.Equal("1980-08-15", site.Db($"select dob::date from visitor_request{m} where registration_no = '{reg}'")[0][0]);
            await Search(b, page, reg, "");
            await Follow(b, "lnk_name");
            // An empty birth date is accepted and clears the stored date.
            b.Set("txt_dob", "");
            await b.Click("btnUpdate");
            Assert.Contains("Updated Successfully", b.Html);
            Assert.Equal("t", site.Db($"select dob is null from visitor_request{m} where registration_no = '{reg}'")[0][0]);
        }

        [Fact]
        public async Task Only_admin_maintains_visitors_and_guides_may_not_search()
        {
            var j = await Staff("jtcp");
            await j.Get("manage_visitor.aspx");
            Assert.Equal("Error.aspx", j.Redirects[0]);
            await j.Get("modify_visitor_museum.aspx");
            Assert.Equal("Error.aspx", j.Redirects[0]);
            // The guide role is sent to the error page by the search.
            var g = await Staff("guide");
            await g.Get("Search.aspx");
            Assert.Equal("Error.aspx", g.Redirects[0]);
        }

        [Fact]
        public async Task Admin_signed_out_meanwhile_searching_on_modify_visitor_museum_gets_only_the_redirect()
        {
            string name = Uniq("Signed Out"), reg = Book(true, name)[0];
            var b = await Staff("admin");
            await b.Get("modify_visitor_museum.aspx");
            // Fetch leaves the open page in the browser, so its search form can still be sent
            // after sign-out.
            await b.Fetch("ZALVALIN/Sign_Out.aspx");   // in another tab, leaving the page open
            b.FollowRedirects = false;
            b.Set("txt_reg_no", reg).Set("txt_name_search", "");
            await b.Click("btn_search");
            Assert.Equal(new[] { "Error.aspx" }, b.Redirects);
            // No details of the searched booking are shown after the redirect.
            Assert.DoesNotContain(reg, b.Html);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Staff_cancel_an_approved_visit_on_the_status_page(bool museum)
        {
            string name = Uniq("Status Cancel"), reg = Book(museum, name)[0];
            // The user role is enough to look up a request and cancel it.
            var b = await Staff("user");
            async Task Lookup()
            {
                await b.Get("mellelia_status_admin.aspx");
                b.Set("txt_reg_no", reg).Set("ddl_visit_type", museum ? "M" : "V");
                await b.Click("btn_submit");
            }
            await Lookup();
            Assert.Equal("Approved", b.Find("div_current_status").TextContent);
            // visitor_no is 6, so the leader is shown with 5 others.
            Assert.Equal(name + " along with 5 person", b.Find("lbl_name").TextContent);
            Assert.Contains("print_permission.aspx", b.Find("lnk_permision").GetAttribute("onclick"));
            await b.Get("print_permission.aspx");
            Assert.Contains(reg, b.Text);
            Assert.Contains(name, b.Text);

            await Lookup();
            await b.Click("btn_cancel");
            Assert.Contains("Visit Cancelled", b.Html);
            Assert.Contains("Registration No.:- " + reg + " is Cancelled", b.Find("spn_msg").TextContent);
            string m = museum ? "_museum" : "";
            // A cancel sets approval to false, verified_by to ADM and reject_code to AD.
            Assert.Equal(new[] { "f", "ADM", "AD" }, site.Db($"select approval, verified_by, reject_code from visitor_request{m} where registration_no = '{reg}'")[0]);
            // The mail is read in quoted-printable form, so soft line breaks are removed first to
            // put back any line the encoding split.
            string mail = site.Mails().Last(x => x.Contains("Visit cancelled: " + reg)).Replace("=\r\n", "").Replace("=\n", "");
            Assert.Contains((museum ? "Your museum visit" : "Your visit") + " with Registration No. " + reg, mail);
        }

        [Fact]
        public async Task Status_page_shows_pending_unpaid_and_waiting_requests_without_cancel_and_refuses_unknown_numbers()
        {
            // All three are unapproved and differ only in payment status or the waiting flag set
            // below.
            string pending = Book(false, Uniq("Status Pending"), "null", "S")[0];
            string unpaid = Book(false, Uniq("Status Unpaid"), "null", "F")[0];
            string waiting = Book(false, Uniq("Status Waiting"), "null", "S")[0];
            site.Db($"update visitor_request set iswaiting = true, waiting_no = 4 where registration_no = '{waiting}'");
            var b = await Staff("user");
            foreach (var (reg, status) in new[] { (pending, "Under process"), (unpaid, "Regretted"), (waiting, "Wait Listed with waiting No.4"), ("XX/0000000", null) })
            {
                await b.Get("mellelia_status_admin.aspx");
                b.Set("txt_reg_no", reg);
                await b.Click("btn_submit");
                // A status of null marks the number that was never booked, which the page refuses.
                if (status == null) Assert.Contains("Registration No or Date of birth is Invalid", b.Text);
                else
                {
                    Assert.Equal(status, b.Find("div_current_status").TextContent);
                    // No cancel is offered for a request that is not approved.
                    Assert.Null(b.Find("btn_cancel"));
                }
            }
        }
    }
}
