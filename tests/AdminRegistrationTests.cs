/*
 * Drives the admin's add-registration form, the registration search and both details pages through
 * Browser, and checks each page against rows read back with Site.Sql. Each test instance makes a
 * brand with two products: p1 has a serial format and a 365-day expiry, and p2 has neither. Every
 * name carries the eight-character u, so rows left by other tests in the shared database never
 * match these queries. Reg writes a registration straight into the database. Add goes through the
 * form and returns the browser on whatever page the submission ends on.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class AdminRegistrationTests
    {
        private readonly Site site;
        /// <summary>
        /// u is set by a field initializer, which runs before the constructor body, so the
        /// constructor can already build brand and product names from it.
        /// </summary>
        private readonly string u = Guid.NewGuid().ToString("N").Substring(0, 8), brand, p1, p2;

        public AdminRegistrationTests(Site site)
        {
            this.site = site;
            brand = site.Insert("INSERT INTO Brands (BrandName) VALUES ('B" + u + "')");
            // An Id of 500 or more, as a site with many products has.
            p1 = site.Insert("INSERT INTO Products (Id, BrandId, ProductName, MaskRegEx, TrueRegEx, ExpirationDays) SELECT max(Id) + 500, " + brand + ", 'P1" + u + "', 'XX-####', 'XX-####', 365 FROM Products");
            // p2 gets no format and no expiry days, so a form registration for it stores no
            // ExpirationDate, as the date test checks.
            p2 = site.Insert("INSERT INTO Products (BrandId, ProductName) VALUES (" + brand + ", 'P2" + u + "')");
        }

        /// <summary>
        /// expiry is pasted into the SQL as it stands, so callers pass a quoted literal, NULL or an
        /// SQLite expression; the serial is the name with S in front.
        /// </summary>
        private string Reg(string product, string name, string expiry) =>
            site.Insert("INSERT INTO Registration (ProductId, Name, SerialNo, DatePurchased, DateSubmitted, ExpirationDate) VALUES (" + product +
               ", '" + name + "', 'S" + name + "', '2015-03-10 04:00:00Z', '2015-03-10 04:00:00Z', " + expiry + ")");

        private Browser Add(string product, params string[] change)
        {
            // Each call signs in afresh, so a refused submission leaves nothing behind for the
            // next call.
            var b = site.SignIn();
            b.Get("Admin/AddRegistration");
            // The brand postback comes first so the product list holds this brand's products
            // before ddlProduct is posted.
            b.Post("__EVENTTARGET=ctl00$MainContent$ddlBrand", "ddlBrand=" + brand);
            var form = new[] { "regName=N" + u, "regAddress=1 Road", "regCity=Town", "regState=NY", "regPostCode=10001", "regCountry=US",
                "regEmail=e" + u + "@x.example", "regPhone=5550100", "ddlProduct=" + product, "regSerial=AB1234", "DateOfPurchase=03/10/2015", "btnSubmit=Submit" };
            // A change replaces the default field of the same name; a change naming a field not in
            // the list is dropped, whereas RegistrationTests.Submit appends such a change.
            b.Post(form.Select(f => change.FirstOrDefault(c => c.Split('=')[0] == f.Split('=')[0]) ?? f).ToArray());
            return b;
        }

        [Fact]
        public void AddsARegistrationAndLandsOnItsDetails()
        {
            // The counts are compared as sqlite3's text, so any new 'Submission Failed' log row
            // written during the add fails the test.
            string failed = "SELECT COUNT(*) FROM Logging WHERE Message LIKE 'Submission Failed%'", failures = site.Sql(failed);
            var b = Add(p1);
            Assert.Equal(failures, site.Sql(failed));
            string id = site.Sql("SELECT Id FROM Registration WHERE Name = 'N" + u + "'");
            // The add redirects to the new registration's details page, so the id in the URL must
            // be the row just found by name.
            Assert.Equal("/Admin/RegistrationDetails.aspx?id=" + id, b.Url.PathAndQuery);
            Assert.Contains("P1" + u, b.Html);
            // Purchase is stored at 04:00 UTC and expiry 365 days later; that span includes a leap
            // day, so expiry falls one calendar day before the anniversary.
            Assert.Equal("2015-03-10 04:00:00Z|2016-03-09 04:00:00Z", site.Sql("SELECT DatePurchased, ExpirationDate FROM Registration WHERE Id = " + id));
            // Exactly two of the sent mails carry the customer's address.
            Assert.Equal(2, site.Mails().Count(m => m.Contains("e" + u + "@x.example")));
        }

        [Fact]
        public void AddRegistrationShowsItsMessagesAndStoresAnUnparsableDateAs1900()
        {
            // Each case reads 'field=value|message': the part before '|' replaces one valid field
            // in Add, and the part after must appear on the page.
            foreach (string c in new[] { "regName=A|You must specify First Name", "regPhone=5|You must specify Phone No.", "ddlProduct= |You must specify a Product",
                "regSerial=12AB34|Serial Number does not match the product format.", "DateOfPurchase=01/01/2099|Purchase Date must be before today." })
            {
                var b = Add(p1, c.Split('|')[0]);
                // A refused form stays on AddRegistration instead of redirecting to the details
                // page.
                Assert.Equal("/Admin/AddRegistration", b.Url.AbsolutePath);
                Assert.Contains(c.Split('|')[1], b.Html);
            }
            // None of the five bad submissions saved a row.
            Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM Registration WHERE Name = 'N" + u + "'"));
            // p2 has no serial format, so this submission passes with only its date unreadable.
            Add(p2, "DateOfPurchase=not a date");
            // The unreadable date is stored as the 1900 value the test name speaks of, and because
            // p2 has no expiry days the expiry column stays empty.
            Assert.Equal("1900-01-01 05:00:00Z|", site.Sql("SELECT DatePurchased, ExpirationDate FROM Registration WHERE Name = 'N" + u + "'"));
        }

        [Fact]
        public void SearchesRegistrationsByBrandProductSerialAndName()
        {
            // a expires a year from now and must show Valid; z has a fixed past expiry and must
            // show Expired.
            string a = Reg(p1, "RA" + u, "datetime('now', '+1 year')"), z = Reg(p2, "RZ" + u, "'2016-03-09 04:00:00Z'");
            var b = site.SignIn();
            // shown asserts, for each of the two names, whether the current page contains it.
            Action<bool, bool> shown = (ra, rz) => { Assert.Equal(ra, b.Html.Contains("RA" + u)); Assert.Equal(rz, b.Html.Contains("RZ" + u)); };
            // row returns the table row whose cell text is exactly name: the lookahead stops the
            // match from starting in an earlier row, and the lazy tail stops at that row's own
            // </tr>.
            Func<string, string> row = name => Regex.Match(b.Html, "<tr>((?!</tr>)[\\s\\S])*>" + name + "<[\\s\\S]*?</tr>").Value;
            b.Get("Admin/Registrations");
            shown(true, true);
            Assert.Contains("href=\"RegistrationDetails?id=" + a + "\"", row("RA" + u));
            Assert.Contains("color:Green;font-weight:bold;\">Valid</td>", row("RA" + u));
            Assert.Contains("color:Red;font-weight:bold;\">Expired</td>", row("RZ" + u));
            b.Post("__EVENTTARGET=ctl00$MainContent$ddlBrand", "ddlBrand=" + brand);
            // With only this brand chosen the page has exactly three <tr> tags, so rows from every
            // other brand are gone.
            Assert.Equal(3, Regex.Matches(b.Html, "<tr>").Count);
            // The product filter keeps only the p1 registration.
            b.Post("ddlProduct=" + p1, "btnSearch=Search");
            shown(true, false);
            // Resolved against the current Admin URL, this reloads the search page with no filters
            // set.
            b.Get("Registrations");
            // Z plus u is only part of z's serial, so this shows the serial search finding a
            // registration from part of its serial.
            b.Post("txtSerialNo=Z" + u, "btnSearch=Search");
            shown(false, true);
            // The serial box is cleared so only the name filter decides, again with just part of a
            // name.
            b.Post("txtSerialNo=", "txtSearchName=A" + u, "btnSearch=Search");
            shown(true, false);
        }

        [Theory, InlineData("RegistrationDetails"), InlineData("RegistrationDetailsOld")]
        public void DetailsShowStatusTakeANoteAndAFileAndGiveTheFileBack(string page)
        {
            var b = site.SignIn();
            // The registration is made inline with a past expiry, so the page must say Expired.
            b.Get("Admin/" + page + "?id=" + Reg(p2, "RD" + u, "'2016-03-09 04:00:00Z'"));
            Assert.Contains("RD" + u, b.Html);
            Assert.Contains(">Expired<", b.Html);
            b.Post("txtNote=Note " + u, "btnSubmit=Add note");
            Assert.Contains("Note " + u, b.Html);
            var data = new byte[] { 37, 80, 68, 70, 0, 255, 1 };
            // The file is posted together with a note, and both the success message and that note
            // must show.
            b.Post(new Upload { Field = "fileUpload", FileName = u + ".pdf", ContentType = "application/pdf", Data = data }, "txtNote=File " + u, "btnSubmitFile=Upload");
            Assert.Contains("Successfully updated", b.Html);
            Assert.Contains("File " + u, b.Html);
            // This is a postback on the download link in grid row ctl02, the only file this
            // registration has.
            b.Post("__EVENTTARGET=ctl00$MainContent$GridViewFiles$ctl02$lnkDownload");
            // The response body must be exactly the uploaded bytes, sent back with their content
            // type and file name.
            Assert.Equal(data, b.Body);
            Assert.Equal("application/pdf", b.Response.Content.Headers.ContentType.MediaType);
            // The file name can come back quoted, so the quotes are trimmed before comparing.
            Assert.Equal(u + ".pdf", b.Response.Content.Headers.ContentDisposition.FileName.Trim('"'));
        }

        [Fact]
        public void OldDetailsSayWhenANoteIsNotSaved()
        {
            string id = Reg(p2, "RF" + u, "NULL");
            // The SQLite trigger aborts only note inserts for this registration, so the old page's
            // save fails; its name carries u to stay unique in the shared database.
            site.Sql("CREATE TRIGGER Refuse" + u + " BEFORE INSERT ON RegistrationNotes WHEN NEW.RegistrationID = " + id + " BEGIN SELECT RAISE(ABORT, 'refused'); END");
            var b = site.SignIn();
            b.Get("Admin/RegistrationDetailsOld?id=" + id);
            b.Post("txtNote=Lost " + u, "btnSubmit=Add note");
            Assert.Contains("An error occurred while updating the entries.", b.Html);
        }

        [Theory, InlineData("RegistrationDetails"), InlineData("RegistrationDetailsOld")]
        public void DetailsShowNoExpiryAsValidKeepNoOneLetterNoteAndAskForAFile(string page)
        {
            // A NULL expiry must be shown as Valid.
            string id = Reg(p2, "RE" + u, "NULL");
            var b = site.SignIn();
            b.Get("Admin/" + page + "?id=" + id);
            Assert.Contains(">Valid<", b.Html);
            // A one-letter note is posted and must not be stored.
            b.Post("txtNote=X", "btnSubmit=Add note");
            // Upload is pressed with a note but no file.
            b.Post("txtNote=No file " + u, "btnSubmitFile=Upload");
            Assert.Contains("You must select a file to upload.", b.Html);
            // Neither the one-letter note nor the fileless upload saved a row; sqlite3 prints the
            // two counts joined by '|'.
            Assert.Equal("0|0", site.Sql("SELECT (SELECT COUNT(*) FROM RegistrationNotes WHERE RegistrationID = " + id + "), (SELECT COUNT(*) FROM RegistrationFiles WHERE RegistrationID = " + id + ")"));
        }
    }
}
