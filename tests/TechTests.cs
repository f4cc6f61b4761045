/*
 * Tests the tech area under /Tech/: searching registrations, opening one through the link the
 * search gives, and adding a note. It also checks that tampered links, short notes and users
 * without the tech role are refused. Each instance seeds a brand with two products, Registration
 * adds rows straight to the database, and SignInAsTech makes a new user with a role and signs them
 * in. Link pulls a registration's details link, with its Digest parameter, from the current page
 * so tests can open it or alter it.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class TechTests
    {
        private readonly Site site;
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string brand, product1, product2;

        public TechTests(Site site)
        {
            this.site = site;
            brand = site.Insert("INSERT INTO Brands (BrandName) VALUES ('B" + tag + "')");
            product1 = site.Insert("INSERT INTO Products (BrandId, ProductName) VALUES (" + brand + ", 'P1" + tag + "')");
            product2 = site.Insert("INSERT INTO Products (BrandId, ProductName) VALUES (" + brand + ", 'P2" + tag + "')");
        }

        private string Registration(string product, string serial, string expiry)
        {
            // The serial is 'S' plus serial plus tag; expiry is pasted in raw, so callers pass
            // NULL or a quoted literal.
            return site.Insert("INSERT INTO Registration (ProductId, Name, SerialNo, DatePurchased, DateSubmitted, ExpirationDate) VALUES ("
                + product + ", 'N" + tag + "', 'S" + serial + tag + "', '2024-01-01 00:00:00', '2024-01-01 00:00:00', " + expiry + ")");
        }

        private Browser SignInAsTech()
        {
            site.AddUser(tag, tag + "@tech.example");
            // The role is added before signing in, so it is already in place at sign-in.
            site.Sql("INSERT INTO AspNetUserRoles (UserId, RoleId) VALUES ('" + tag + "', '2');");
            var browser = site.SignIn(tag + "@tech.example", Site.AdminPassword);
            // Opens /Tech/ so the first Post goes to its search form.
            browser.Get("/Tech/");
            return browser;
        }

        private static string Link(Browser browser, string id)
        {
            // HtmlDecode turns &amp; in the href back into &, giving a link Get can follow.
            return HttpUtility.HtmlDecode(Regex.Match(browser.Html, "href=\"(RegistrationDetails\\?id=" + id + "&amp;Digest=\\w+)\"").Groups[1].Value);
        }

        [Fact]
        public void TechSearchesByBrandProductAndSerial()
        {
            Registration(product1, "A", "NULL");
            Registration(product2, "B", "'2000-01-01 00:00:00'");
            var browser = SignInAsTech();
            browser.Post("__EVENTTARGET=ctl00$MainContent$ddlBrand", "ddlBrand=" + brand);
            // '.' does not match a newline here, so the serial and its status must sit on the same
            // line of the HTML.
            Assert.Matches("SA" + tag + "</td>.*color:Green;font-weight:bold;\">Valid</td>", browser.Html);
            Assert.Matches("SB" + tag + "</td>.*color:Red;font-weight:bold;\">Expired</td>", browser.Html);
            // Choosing product2 keeps B's registration and hides A's.
            browser.Post("__EVENTTARGET=ctl00$MainContent$ddlProduct", "ddlBrand=" + brand, "ddlProduct=" + product2);
            Assert.Contains("SB" + tag, browser.Html);
            Assert.DoesNotContain("SA" + tag, browser.Html);
            // Reloads the search page with no filters before the serial search.
            browser.Get("/Tech/");
            browser.Post("txtSerialNo=SA" + tag, "btnSearch=Search");
            Assert.Contains("<td>SA" + tag + "</td>", browser.Html);
            Assert.DoesNotContain("SB" + tag, browser.Html);
        }

        [Fact]
        public void TechOpensARegistrationThroughItsLinkAndAddsANote()
        {
            string id = Registration(product1, "C", "NULL");
            var browser = SignInAsTech();
            browser.Post("txtSerialNo=SC" + tag, "btnSearch=Search");
            browser.Get(Link(browser, id));
            Assert.Equal("/Tech/RegistrationDetails", browser.Url.AbsolutePath);
            Assert.Contains("Registration " + id + ": <span style=\"Color:Green\">Valid</span>", browser.Html);
            Assert.Contains("SC" + tag, browser.Html);
            browser.Post("txtNote=Checked " + tag, "btnSubmit=Add note");
            Assert.Equal("/Tech/RegistrationDetails", browser.Url.AbsolutePath);
            Assert.Contains("<td>Checked " + tag + "</td>", browser.Html);
        }

        [Fact]
        public void TamperedLinksShortNotesAndOtherRolesAreTurnedAway()
        {
            string id = Registration(product1, "D", "'2000-01-01 00:00:00'"), other = Registration(product2, "E", "NULL");
            var browser = SignInAsTech();
            browser.Post("txtSerialNo=SD" + tag, "btnSearch=Search");
            string link = Link(browser, id);
            // Swapping the id while keeping the Digest sends the tech back to /Tech/.
            browser.Get(link.Replace("id=" + id + "&", "id=" + other + "&"));
            Assert.Equal("/Tech/", browser.Url.AbsolutePath);
            // Flips the Digest's last character, '0' to '1' and anything else to '0', so the link
            // always differs from the original.
            browser.Get(link.Substring(0, link.Length - 1) + (link.EndsWith("0") ? "1" : "0"));
            Assert.Equal("/Tech/", browser.Url.AbsolutePath);
            browser.Get(link);
            Assert.Contains("Registration " + id + ": <span style=\"Color:Red\">Expired</span>", browser.Html);
            // The five-letter note is refused and nothing is stored.
            browser.Post("txtNote=abcde", "btnSubmit=Add note");
            Assert.Equal("0", site.Sql("SELECT count(*) FROM RegistrationNotes WHERE RegistrationID = " + id));
            var admin = site.SignIn();
            // The admin does not have this role, so /Tech/ sends them to the login page.
            admin.Get("/Tech/");
            Assert.Equal("/Account/Login", admin.Url.AbsolutePath);
        }
    }
}
