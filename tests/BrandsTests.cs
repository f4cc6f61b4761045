/*
 * Tests the admin pages for brands and products: adding a brand, adding a product under a brand,
 * and how blank, non-numeric and negative inputs are handled. The helpers post the forms through a
 * signed-in Browser and return the resulting page. Each assertion pairs that page with the rows
 * read back through Site.Sql. Unique gives every name a random suffix, so rows left by other tests
 * in the shared database never match.
 */
using System;
using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class BrandsTests
    {
        /// <summary>
        /// These are the two validation messages the pages show; the tests look for them in the
        /// returned HTML.
        /// </summary>
        private const string BrandError = "You must specify Brand and a positive number.", ProductError = "You must specify a Product Name.";
        private readonly Site site;

        public BrandsTests(Site site)
        {
            this.site = site;
        }

        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private string NewBrand()
        {
            // Inserts an enabled brand directly and returns its Id.
            return site.Insert("INSERT INTO Brands (BrandName, SortOrder, Enabled) VALUES ('" + Unique("B") + "', 1, 1)");
        }

        private string AddBrand(Browser browser, string name, string sort)
        {
            browser.Get("/Admin/Brands");
            // Returns the HTML of the page the post ends on, after any redirect.
            return browser.Post("BrandName=" + name, "SortOrder=" + sort, "AddBrandButton=Add Brand");
        }

        private string AddProduct(Browser browser, string url, string name, string sort, string days, string mask = "", string serialMask = "")
        {
            browser.Get(url);
            // mask and serialMask default to empty and are posted as empty MaskRegEx and
            // TrueRegEx.
            return browser.Post("ProductName=" + name, "SortOrder=" + sort, "MaskRegEx=" + mask, "TrueRegEx=" + serialMask, "ExprDays=" + days, "AddProductButton=Add Product");
        }

        [Fact]
        public void AdminAddsABrandAndSeesItInTheList()
        {
            string name = Unique("Brand");
            string html = AddBrand(site.SignIn(), name, "4");
            // The query finds a row only if the name, sort order 4 and Enabled 1 were all stored;
            // with no row sqlite3 prints nothing and id is empty.
            string id = site.Sql("SELECT Id FROM Brands WHERE BrandName = '" + name + "' AND SortOrder = 4 AND Enabled = 1");
            Assert.NotEqual("", id);
            Assert.Contains("Added Brand Successfully.", html);
            // The brand list links each name to that brand's products page by Id.
            Assert.Contains("<a href=\"Products?id=" + id + "\">" + name + "</a>", html);
        }

        [Fact]
        public void AdminAddsAProductToABrandAndSeesItInThatBrandsList()
        {
            string brand = NewBrand(), other = NewBrand(), name = Unique("Product");
            var browser = site.SignIn();
            browser.Get("/Admin/Products?id=" + brand);
            Assert.Contains(site.Sql("SELECT BrandName FROM Brands WHERE Id = " + brand), browser.Html);
            string html = AddProduct(browser, "/Admin/Products?id=" + brand, name, "2", "365", "AB-1234", "XX-####");
            Assert.Contains("Added Product Successfully.", html);
            // The cells run in this order: name, sort order, mask, format, expiry days.
            Assert.Contains("<td>" + name + "</td><td>2</td><td>AB-1234</td><td>XX-####</td><td>365</td>", html);
            // sqlite3 joins columns with '|'; a new product is enabled by default.
            Assert.Equal(brand + "|2|AB-1234|XX-####|365|1", site.Sql("SELECT BrandId, SortOrder, MaskRegEx, TrueRegEx, ExpirationDays, Enabled FROM Products WHERE ProductName = '" + name + "'"));
            // The product must not be listed under another brand.
            Assert.DoesNotContain(name, browser.Get("/Admin/Products?id=" + other));
        }

        [Fact]
        public void BrandWithBlankNameOrNonNumericSortIsRefusedAndNegativeSortIsStoredAsZero()
        {
            var browser = site.SignIn();
            string name = Unique("Brand");
            Assert.Contains(BrandError, AddBrand(browser, "", "1"));
            Assert.Contains(BrandError, AddBrand(browser, name, "abc"));
            // Neither refused brand was stored.
            Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM Brands WHERE BrandName IN ('', '" + name + "')"));
            Assert.Contains("Added Brand Successfully.", AddBrand(browser, name, "-3"));
            // The negative sort order -3 is stored as 0.
            Assert.Equal("0", site.Sql("SELECT SortOrder FROM Brands WHERE BrandName = '" + name + "'"));
        }

        [Fact]
        public void ProductWithBlankNameOrNoBrandIsNotAddedAndBadNumbersAreStoredAsZero()
        {
            var browser = site.SignIn();
            string brand = NewBrand(), name = Unique("Product");
            Assert.Contains(ProductError, AddProduct(browser, "/Admin/Products?id=" + brand, "", "1", "10"));
            // Without ?id= no brand is chosen, so the product is not added.
            AddProduct(browser, "/Admin/Products", name, "1", "10");
            // One count covers both refusals: no product for the new brand and none under the
            // name.
            Assert.Equal("0", site.Sql("SELECT COUNT(*) FROM Products WHERE BrandId = " + brand + " OR ProductName = '" + name + "'"));
            Assert.Contains("Added Product Successfully.", AddProduct(browser, "/Admin/Products?id=" + brand, name, "abc", "-7"));
            // The non-numeric sort order 'abc' and the negative expiry -7 are both stored as 0.
            Assert.Equal("0|0", site.Sql("SELECT SortOrder, ExpirationDays FROM Products WHERE ProductName = '" + name + "'"));
        }
    }
}
