/*
 * Adds products under the brand whose Id comes from the query string, and exposes that brand for
 * model binding through GetBrand. Sort order and expiration days are made non-negative integers
 * before the insert. The stored MaskRegEx and TrueRegEx feed the serial placeholder and the serial
 * check on the registration page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.ModelBinding;
using TechSite.Models;

namespace TechSite.Admin
{
    public partial class Products : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Model-binding select method. It returns a query for the brand with the query-string id,
        /// or null when the id is missing or not positive, so nothing is bound.
        /// </summary>
        public IQueryable<Models.Brands> GetBrand([QueryString("id")] int? id)
        {
            var _db = new TechSite.Models.registrationEntities();
            IQueryable<Models.Brands> query = _db.Brands;
            if (id.HasValue && id > 0)
            {
                query = query.Where(r => r.Id == id);
            }
            else
            {
                query = null;
            }
            return query;
        }

        protected void AddProduct_Click(object sender, EventArgs e)
        {

            // Without a numeric id there is no brand to attach the product to, so the click does
            // nothing and shows no message.
            string id = Request.QueryString["id"];
            int arg = 0;

            if (!string.IsNullOrEmpty(id) && int.TryParse(id, out arg))
            {
                arg = Convert.ToInt32(id);
            }
            else
            {
                return;
            }

            // Example: "abc" and "-4" both end up as 0, so a bad sort order or expiry never blocks
            // the insert; only a missing product name does.
            int mySort;
            if (!int.TryParse(SortOrder.Text, out mySort))
            {
                mySort = 0;
            }

            if (mySort < 0)
            {
                mySort = 0;
            }

            int myExpiration;
            if (!int.TryParse(ExprDays.Text, out myExpiration))
            {
                myExpiration = 0;
            }

            if (myExpiration < 0)
            {
                myExpiration = 0;
            }

            if (ProductName.Text != null && ProductName.Text != String.Empty)
            {

                var me = new TechSite.Models.registrationEntities();
                var item = new TechSite.Models.Products();

                item.ProductName = ProductName.Text;
                item.SortOrder = mySort; 
                // Zero expiration days means registrations for this product get no expiry date on
                // the registration page.
                item.ExpirationDays = myExpiration; 
                item.MaskRegEx = MaskRegEx.Text;
                // Stored as typed. When a serial is checked, this value is read as an X/# mask.
                item.TrueRegEx = TrueRegEx.Text;
                item.BrandId = arg;
                item.Enabled = true;

                me.Products.Add(item);
                me.SaveChanges();

                ProductName.Text = String.Empty;
                SuccessMessage.Text = "Added Product Successfully.";
            }
            else
            {
                ErrorMessage.Text = "You must specify a Product Name.  Sort Order and Expiration days must be valid positive integers - If blank will default to 0.";
            }  

            GridView1.DataBind();
        }

    }
}
