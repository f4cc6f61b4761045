/*
 * Tests the public registration form, reached both from the site root and from /Registration/.
 * Form seeds two brands and three products, then walks the brand and product postbacks so the page
 * shows the chosen product's format. Submit then fills in and posts the remaining fields, with or
 * without a receipt image. Form must run before Submit, because it sets the brand and product that
 * Submit posts. The checks read back the stored registration, its file, the log and the sent
 * mails.
 */
using System;
using System.Linq;
using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class RegistrationTests
    {
        private readonly Site site;
        private readonly string tag = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Form sets these and Submit posts them, so Submit needs Form to have run first.
        /// </summary>
        private string brand, product;

        public RegistrationTests(Site site)
        {
            this.site = site;
        }

        private string Email => tag + "@example.com";

        // Two brands, products of different masks; the form at url with the second brand's XX## product (Id 500 or more) chosen.
        private Browser Form(string url)
        {
            string insert = "INSERT INTO Products (BrandId, ProductName, SortOrder, MaskRegEx, TrueRegEx, ExpirationDays) VALUES ";
            // One sqlite3 call inserts brand A, its product One using last_insert_rowid(), and
            // then brand B; only the final SELECT prints, so brand holds B's Id.
            brand = site.Sql("INSERT INTO Brands (BrandName) VALUES ('" + tag + " A'); " + insert + "(last_insert_rowid(), '" + tag + " One', 1, 'AA-0000', 'XX####', 365);"
                + "INSERT INTO Brands (BrandName) VALUES ('" + tag + " B'); SELECT last_insert_rowid()");
            // The second statement reuses the insert with an Id column added, computed from
            // max(Id) before the row goes in; the final SELECT gives the <Max> product's Id.
            product = site.Sql(insert + "(" + brand + ", '" + tag + " Pro', 2, '0000', '####', 30);"
                + insert.Replace("(BrandId", "(Id, BrandId") + "((SELECT max(Id) + 500 FROM Products), " + brand + ", '" + tag + " <Max>', 1, 'AA00', 'XX##', 730); SELECT last_insert_rowid()");
            var browser = new Browser(site.Url);
            browser.Get(url);
            // The brand postback fills the product list, which must then hold brand B's Pro
            // product.
            browser.Post("__EVENTTARGET=ctl00$MainContent$ddlBrand", "ddlBrand=" + brand);
            Assert.Contains(tag + " Pro</option>", browser.Html);
            // The product postback shows the chosen product's TrueRegEx as its format.
            browser.Post("__EVENTTARGET=ctl00$MainContent$ddlProduct", "ddlBrand=" + brand, "ddlProduct=" + product);
            Assert.Contains("Format: XX##", browser.Html);
            return browser;
        }

        private void Submit(Browser browser, bool receipt, params string[] changes)
        {
            // The name holds &, ' and <, so the mails must show it HTML-encoded; AB12 fits the
            // XX## format.
            string[] fields = { "FullName=Ann & Bob's <3", "StreetAddress=1 Main St", "City=Town", "County=NY", "PostCode=12345", "CountryCode=US",
                "EmailAddress=" + Email, "PhoneNo=555-0100", "ddlBrand=" + brand, "ddlProduct=" + product, "SerialNo=AB12", "DateOfPurchase=2023-06-15", "btnSubmit=Submit" };
            // A change removes the default field of the same name and is appended, so changes with
            // new names are posted too.
            fields = fields.Where(f => !changes.Any(c => c.Split('=')[0] == f.Split('=')[0])).Concat(changes).ToArray();
            var upload = new Upload { Field = "fileUploadReceipt", FileName = "receipt.png", ContentType = "image/png", Data = new byte[] { 137, 80, 78, 71, 1, 2 } };
            // With receipt false the upload is null, so no file part is sent.
            browser.Post(receipt ? upload : null, fields);
        }

        [Fact]
        public void CustomerRegistersAProductFromTheSiteRoot()
        {
            var browser = Form("/");
            Submit(browser, true);
            Assert.Equal("/RegistrationComplete.aspx", browser.Url.AbsolutePath);
            Assert.Contains("Thank you", browser.Html);
            string id = site.Sql("SELECT Id FROM Registration WHERE EmailAddress = '" + Email + "'");
            // 2023-06-15 in US Eastern (summer) time, expiry 730 days later
            Assert.Equal("Ann & Bob's <3|" + product + "|AB12|2023-06-15 04:00:00Z|2025-06-14 04:00:00Z",
                site.Sql("SELECT Name, ProductId, SerialNo, DatePurchased, ExpirationDate FROM Registration WHERE Id = " + id));
            // The six receipt bytes are stored exactly as sent, along with their name, type and
            // size.
            Assert.Equal("receipt.png|image/png|6|89504E470102", site.Sql("SELECT OriginalName, ContentType, Size, hex(FileData) FROM RegistrationFiles WHERE RegistrationID = " + id));
            // The log message has no space between the Id and 'Name:', and the LIKE pattern
            // follows that.
            Assert.Equal("1", site.Sql("SELECT count(*) FROM Logging WHERE Message LIKE 'Submission Successful ID: " + id + "Name:%'"));
            // Single requires exactly one mail listing the customer's address here, and exactly
            // one mail sent to the customer below.
            string staff = site.Mails().Single(m => m.Contains("Email Address: " + Email));
            Assert.Contains("To: warranty@brand.example", staff);
            Assert.Contains("Name: Ann &amp; Bob&#39;s &lt;3<br />", staff);
            Assert.Contains("Product: " + tag + " &lt;Max&gt;<br />Serial: AB12", staff);
            string customer = site.Mails().Single(m => m.Contains("To: " + Email));
            // The product name's angle brackets are encoded in the customer's mail too.
            Assert.Contains("Thank you for registering your " + tag + " &lt;Max&gt; marker.", customer);
        }

        [Fact]
        public void EachBadFieldShowsItsMessageAndSavesNothing()
        {
            var browser = Form("/Registration/");
            // Each case breaks one field, except the last, which keeps a valid serial and leaves
            // out the receipt.
            var cases = new[] {
                new { Receipt = true, Change = "FullName=", Message = "You must specify First Name" },
                new { Receipt = true, Change = "SerialNo=1234", Message = "Serial Number does not match the product format." },
                new { Receipt = true, Change = "DateOfPurchase=" + DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"), Message = "Purchase Date must be before today." },
                new { Receipt = false, Change = "SerialNo=CD34", Message = "You must upload an image of the receipt." } };
            foreach (var c in cases)
            {
                // All cases post on the same browser, each one from the page the previous refusal
                // left.
                Submit(browser, c.Receipt, c.Change);
                // The message must be the whole text of an element.
                Assert.Contains(">" + c.Message + "<", browser.Html);
            }
            // After all the refusals no row was saved and no mail names the address.
            Assert.Equal("0", site.Sql("SELECT count(*) FROM Registration WHERE EmailAddress = '" + Email + "'"));
            Assert.DoesNotContain(site.Mails(), m => m.Contains(Email));
        }
    }
}
