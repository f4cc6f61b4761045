using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class AccountTests
    {
        private readonly Site site;

        public AccountTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void AdminSignsInAndReturnsToTheAdminPage()
        {
            var browser = new Browser(site.Url);
            browser.Get("Admin/");
            Assert.Equal("/Account/Login?ReturnUrl=%2fAdmin%2f", browser.Url.PathAndQuery);
            browser.Post("Email=" + Site.Admin, "Password=" + Site.AdminPassword, "LogInButton=Log in");
            Assert.Equal("/Admin/", browser.Url.AbsolutePath);
            Assert.Contains("Administration", browser.Html);
        }
    }
}
