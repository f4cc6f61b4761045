/*
 * Exercises the account pages over HTTP against the shared running site. It covers signing in with
 * a return URL, a wrong password, an unknown user and a locked-out user, the forgot-password mail,
 * and e-mail confirmation codes. Each test checks what the browser ends up showing. For mail and
 * confirmation, it also reads the site's sent mails or its database directly.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TechSite.Tests
{
    /// <summary>
    /// Tests in the site collection share one Site instance and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("site")]
    public class AccountTests
    {
        private readonly Site site;

        public AccountTests(Site site)
        {
            this.site = site;
            // xUnit builds a new instance per test, so this seeding runs every time, and OR IGNORE
            // skips users whose Id already exists. The locked user copies the password hash of an
            // existing user whose Id starts with a0 and gets a lockout end far ahead. The other
            // two have no password hash, and their stamp feeds the confirmation codes below.
            site.Sql("INSERT OR IGNORE INTO AspNetUsers (Id, UserName, Email, EmailConfirmed, PasswordHash, SecurityStamp, LockoutEndDateUtc) " +
                "SELECT 'acct-locked', 'locked@account.example', 'locked@account.example', 1, PasswordHash, 's', '2099-01-01 00:00:00' FROM AspNetUsers WHERE Id LIKE 'a0%';" +
                "INSERT OR IGNORE INTO AspNetUsers (Id, UserName, Email, EmailConfirmed, SecurityStamp) VALUES ('acct-new', 'new@account.example', 'new@account.example', 0, 'stamp'), " +
                "('acct-unconfirmed', 'unconfirmed@account.example', 'unconfirmed@account.example', 0, 'stamp')");
        }

        [Fact]
        public void AdminSignsInAndReturnsToTheAdminPage()
        {
            var browser = new Browser(site.Url);
            browser.Get("Admin/");
            // HttpUtility.UrlEncode writes lowercase escapes, so the raw URL /Admin/ becomes
            // %2fAdmin%2f in the login redirect.
            Assert.Equal("/Account/Login?ReturnUrl=%2fAdmin%2f", browser.Url.PathAndQuery);
            browser.Post("Email=" + Site.Admin, "Password=" + Site.AdminPassword, "LogInButton=Log in");
            Assert.Equal("/Admin/", browser.Url.AbsolutePath);
            Assert.Contains("Administration", browser.Html);
        }

        [Fact]
        public void WrongPasswordFailsAndLockedOutUserIsSentToLockout()
        {
            Assert.Contains("Invalid login attempt", site.SignIn(Site.Admin, "wrong").Html);
            Assert.Contains("Invalid login attempt", site.SignIn("nobody@account.example").Html);
            var locked = site.SignIn("locked@account.example");
            Assert.Equal("/Account/Lockout", locked.Url.AbsolutePath);
            Assert.Contains("This account has been locked out", locked.Html);
        }

        [Fact]
        public void ConfirmedUserGetsAResetMail()
        {
            var browser = new Browser(site.Url);
            browser.Get("Account/Login");
            // Reaches the forgot page through the login page's relative Forgot link rather than by
            // its path.
            browser.Get(Regex.Match(browser.Html, "href=\"(Forgot)\"").Groups[1].Value);
            int mails = site.Mails().Count;
            browser.Post("Email=" + Site.Admin, "ForgotButton=Email link");
            Assert.Contains("Please check your email to reset your password.", browser.Html);
            // Counting mails first lets Single demand exactly one new mail from this request,
            // whatever earlier tests sent.
            string mail = site.Mails().Skip(mails).Single();
            Assert.Contains("To: " + Site.Admin, mail);
            // The code must be uppercase hex, the form MakeToken produces, and the link's host and
            // port come from the request URL.
            Assert.Matches("href=\"http://127.0.0.1:[0-9]+/Account/ResetPassword\\?code=[0-9A-F]+\"", mail);
        }

        [Fact]
        public void UnknownOrUnconfirmedAddressGetsNoResetMail()
        {
            int mails = site.Mails().Count;
            foreach (string email in new[] { "nobody@account.example", "unconfirmed@account.example" })
            {
                var browser = new Browser(site.Url);
                browser.Get("Account/Forgot");
                browser.Post("Email=" + email, "ForgotButton=Email link");
                Assert.Contains("The user either does not exist or is not confirmed.", browser.Html);
            }
            Assert.Equal(mails, site.Mails().Count);
        }

        [Fact]
        public void ConfirmWithGoodCodeConfirmsTheAddressAndBadCodeShowsError()
        {
            var browser = new Browser(site.Url);
            // Four bad requests: no query, no code, a wrong code, and a code valid for acct-new
            // but sent with acct-locked's id, which fails because the user id is part of the
            // signed text.
            foreach (string query in new[] { "", "?userId=acct-new", "?userId=acct-new&code=ABC", "?userId=acct-locked&code=" + Code("acct-new", "stamp") })
            {
                browser.Get("/Account/Confirm" + query);
                Assert.Contains("An error has occurred.", browser.Html);
            }
            // None of the bad requests may have confirmed the address.
            Assert.Equal("0", site.Sql("SELECT EmailConfirmed FROM AspNetUsers WHERE Id = 'acct-new'"));
            browser.Get("/Account/Confirm?userId=acct-new&code=" + Code("acct-new", "stamp"));
            Assert.Contains("Thank you for confirming your account.", browser.Html);
            Assert.Equal("1", site.Sql("SELECT EmailConfirmed FROM AspNetUsers WHERE Id = 'acct-new'"));
        }

        // A confirmation code as the site makes it, with the key of its Web.config.
        private string Code(string userId, string stamp)
        {
            // Must stay in step with the site's token text, purpose, user id and stamp joined by
            // "|", or the good-code case fails.
            string key = Regex.Match(System.IO.File.ReadAllText(site.Folder + "/Web.config"), "IdentityTokenKey\" value=\"([^\"]*)\"").Groups[1].Value;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes("Confirmation|" + userId + "|" + stamp))).Replace("-", "");
        }
    }
}
