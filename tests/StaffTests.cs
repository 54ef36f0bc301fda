/*
 * Covers the staff account pages: the server clocks, sign-in and lockout, the admin menu, password
 * changes, and removing a user. Each test adds its own accounts through the fixture and then
 * drives the pages with Browser instances. A second Browser stands for another person or a fresh
 * sign-in, which shows that a change made by one session affects later sign-ins. The first page
 * each role reaches after sign-in is checked through Redirects[0].
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    [Collection("site")]
    public class StaffTests
    {
        readonly SiteFixture site;
        public StaffTests(SiteFixture site) { this.site = site; }

        [Fact]
        public async Task Server_status_shows_both_clocks()
        {
            var b = new Browser(site);
            await b.Get("server_status.aspx");
            Assert.Matches(@"\d+/\d+/\d{4}", b.Find("lbl_app_server").TextContent);
            // The database clock is shown as a three-letter month, the day, the year and a time
            // ending in AM or PM.
            Assert.Matches(@"[A-Z][a-z]{2} +\d+ \d{4} +\d+:\d\d[AP]M", b.Find("lbl_db_server").TextContent);
        }

        [Fact]
        public async Task Sign_in_refuses_a_wrong_password_and_sends_staff_to_their_page()
        {
            site.AddUser("st_login", "jtcp", "Good#pass1");
            var b = new Browser(site);
            await b.SignIn("st_login", "Wrong#pass1");
            Assert.Contains("Invalid user name or password", b.Text);
            // A refused sign-in must not issue the authentication cookie.
            Assert.Null(b.Cookie(".RBVISIT"));
            await b.Get("Login_verify.aspx");
            Assert.Equal(System.Net.HttpStatusCode.NotFound, await b.Fetch("favicon.ico"));   // as a browser asks, keeping the session
            // The password is entered with Type, and the user name with Set.
            b.Set("txt_user", "st_login").Type("txt_pwd", "Good#pass1");
            await b.Click("btn_login");
            // A jtcp account is sent to Search.aspx.
            Assert.Equal("Search.aspx", b.Redirects[0]);
            Assert.NotNull(b.Cookie(".RBVISIT"));
        }

        [Fact]
        public async Task Admin_reaches_every_staff_page_from_the_menu_and_signs_out()
        {
            site.AddUser("st_menu", "admin", "Menu#pass1");
            var b = new Browser(site);
            await b.SignIn("st_menu", "Menu#pass1");
            Assert.Equal("norsatix-visit_booking_status.aspx", b.Redirects[0]);
            var links = b.Doc.QuerySelectorAll("#staff_menu a").Select(a => a.GetAttribute("href")).ToList();
            // The final link is Sign out, so it is left out of the loop and followed last.
            Assert.Equal(50, links.Count);   // every staff page a user opens, Sign out last
            foreach (string link in links.Take(links.Count - 1))
            {
                await b.Get(link);
                // The link goes into the failure message so that a failing page can be identified.
                Assert.True(b.Status == System.Net.HttpStatusCode.OK, link + ": " + b.Status);
                Assert.Equal(link == "guide_availability.aspx" ? new[] { "Error.aspx" } : new string[0], b.Redirects);   // guides only
            }
            await b.Get(links.Last());
            Assert.Contains("You have signed out.", b.Text);
            // After signing out, a staff page sends the browser to the error page.
            await b.Get("Search.aspx");
            Assert.Equal("Error.aspx", b.Redirects[0]);
        }

        [Fact]
        public async Task Change_password_checks_the_old_one_and_the_new_one_signs_in()
        {
            site.AddUser("st_change", "user", "First#pass1");
            var b = new Browser(site);
            await b.SignIn("st_change", "First#pass1");

            // Each call reloads the form, so every attempt starts from a fresh page in the same
            // session.
            async Task Change(string old, string pwd, string again)
            {
                await b.Get("Change_pwd.aspx");
                b.Type("txt_old_pwd", old).Type("txt_new_pwd", pwd).Type("txt_re_pwd", again);
                await b.Click("btn_Change");
            }
            // The checks are tried in this order: a wrong old password, a new password equal to
            // the old one, a weak password, and finally a valid change.
            await Change("Wrong#pass1", "Second#pass2", "Second#pass2");
            Assert.Contains("Invalid Old Password", b.Text);
            await Change("First#pass1", "First#pass1", "First#pass1");
            Assert.Contains("New and Old password should not be same", b.Text);
            await Change("First#pass1", "weak", "weak");
            Assert.Contains("Password Complexity does not match", b.Text);
            await Change("First#pass1", "Second#pass2", "Second#pass2");
            Assert.Contains("Password changed successfully", b.Text);

            // A separate browser shows that the old password no longer works and the new one does.
            var c = new Browser(site);
            await c.SignIn("st_change", "First#pass1");
            Assert.Contains("Invalid user name or password", c.Text);
            await c.SignIn("st_change", "Second#pass2");
            Assert.Equal("norsatix-visit_booking_status.aspx", c.Redirects[0]);
        }

        [Fact]
        public async Task Admin_sets_a_password_and_removes_a_user()
        {
            site.AddUser("st_admin", "admin", "Admin#pass1");
            site.AddUser("st_victim", "deo", "Old#pass11");
            var b = new Browser(site);
            await b.SignIn("st_admin", "Admin#pass1");
            await b.Get("remove_user.aspx");
            b.Set("ddl_user", "st_victim").Type("PasswordTextbox", "New#pass22").Type("PasswordConfirmTextbox", "New#pass22");
            await b.Click("Button1");
            Assert.Contains("Password changed successfully", b.Text);

            var v = new Browser(site);
            await v.SignIn("st_victim", "New#pass22");
            // A deo account lands on Off_payment.aspx.
            Assert.Equal("Off_payment.aspx", v.Redirects[0]);

            // The admin browser is still on remove_user.aspx, so the user is chosen again on the
            // same page.
            b.Set("ddl_user", "st_victim");
            await b.Click("btn_remove_user");
            Assert.DoesNotContain("st_victim", b.Find("ddl_user").InnerHtml);
            // A removed account can no longer sign in, even with the password just set.
            await v.SignIn("st_victim", "New#pass22");
            Assert.Contains("Invalid user name or password", v.Text);
        }

        [Fact]
        public async Task Five_wrong_passwords_lock_the_account_until_an_admin_unlocks_it()
        {
            site.AddUser("st_unlock_admin", "admin", "Admin#pass1");
            site.AddUser("st_locked", "pao", "Mine#pass1");
            var v = new Browser(site);
            // Five failed attempts come before the correct password, which is then refused with a
            // lock message.
            for (int i = 0; i < 5; i++) await v.SignIn("st_locked", "Bad#pass99");
            await v.SignIn("st_locked", "Mine#pass1");
            Assert.Contains("locked", v.Text);

            var a = new Browser(site);
            await a.SignIn("st_unlock_admin", "Admin#pass1");
            await a.Get("unlock_password.aspx");
            a.Set("ddlUser", "st_locked");
            await a.Click("btnUnlock");
            Assert.Contains("Successfully Unlocked.", a.Text);

            await v.SignIn("st_locked", "Mine#pass1");
            // A pao account lands on mellelia_daily_payment1.aspx once unlocked.
            Assert.Equal("mellelia_daily_payment1.aspx", v.Redirects[0]);
        }
    }
}
