/*
 * Checks that the main, garden and museum home pages' request and status links set the .RBVISIT
 * cookie, absent on a plain page view, and redirect to their own targets, and that signing out
 * clears it.
 */
using System.Threading.Tasks;
using Xunit;

namespace visitor_tests
{
    [Collection("site")]
    public class HomeTests
    {
        readonly SiteFixture site;
        public HomeTests(SiteFixture site) { this.site = site; }

        [Theory]
        [InlineData("lansavia.aspx", "lnk_request", "lansavia_booking_status.aspx")]
        [InlineData("lansavia.aspx", "lnk_status", "norsatix-status.aspx")]
        [InlineData("lansavia_garden.aspx", "lnk_request", "rb-visit_booking_status_garden.aspx")]
        [InlineData("lansavia_garden.aspx", "lnk_status", "rb-status_garden.aspx")]
        [InlineData("lansavia_museum.aspx", "lnk_request", "rb-visit_booking_status_museum.aspx")]
        [InlineData("lansavia_museum.aspx", "lnk_status", "rb-status_museum.aspx")]
        public async Task Home_links_issue_the_citizen_cookie_and_redirect(string home, string link, string target)
        {
            var b = new Browser(site);
            await b.Get(home);
            Assert.Null(b.Cookie(".RBVISIT"));
            // Redirects are recorded but not followed, so Redirects[0] is the link's own target.
            b.FollowRedirects = false;
            await b.Click(link);
            Assert.Equal(target, b.Redirects[0]);
            Assert.False(string.IsNullOrEmpty(b.Cookie(".RBVISIT")));
        }

        [Fact]
        public async Task Sign_out_clears_the_cookie_and_links_home()
        {
            var b = new Browser(site);
            await b.Get("lansavia.aspx");
            b.FollowRedirects = false;
            await b.Click("lnk_status");
            // Turned back on so the sign-out and home pages load as a visitor would see them.
            b.FollowRedirects = true;
            Assert.False(string.IsNullOrEmpty(b.Cookie(".RBVISIT")));
            await b.Get("ZALVALIN/Sign_Out.aspx");
            // Sign_Out.aspx empties the cookie; its lnk_main then leads to the main home page.
            Assert.True(string.IsNullOrEmpty(b.Cookie(".RBVISIT")));
            await b.Click("lnk_main");
            Assert.Equal("lansavia.aspx", b.Redirects[0]);
            Assert.Contains("Main visit", b.Text);
        }
    }
}
