/*
 * Registration search page with a brand dropdown that fills a product dropdown; both lists start
 * with a blank entry whose value is "%". Products reload from the page's entity context on each
 * brand change. A blank brand or any failure resets the products to that blank entry and disables
 * the list. The status column of each grid row is bolded and colored.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TechSite.Models;


namespace TechSite.Admin
{
    public partial class Registrations : System.Web.UI.Page
    {
        /// <summary>
        /// One entity context per page instance, created with the page and shared by the load and
        /// brand handlers.
        /// </summary>
        private registrationEntities dbEntity = new registrationEntities();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Brands are bound only on the first request; on postback the list keeps its items
            // from view state.
            if (!IsPostBack)
            {
                var brands = from b in dbEntity.Brands
                             select new { b.Id, b.BrandName, b.SortOrder };

                ddlBrand.DataSource = brands.ToList();
                ddlBrand.DataValueField = "Id";
                ddlBrand.DataTextField = "BrandName";
                ddlBrand.DataBind();

                // One blank item, shown as a space with value "%", heads both lists, so nothing is
                // chosen on first load.
                ListItem li = new ListItem(" ", "%");
                ddlBrand.Items.Insert(0, li);
                ddlProduct.Items.Insert(0, li);

            }

        }

        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlBrand.SelectedValue != null && ddlBrand.SelectedItem.Text != "%")
            {

                try
                {
                    // Picking the blank brand passes "%" here; ToInt16 throws on it, and the catch
                    // disables and resets the products.
                    int brandID = Convert.ToInt16(ddlBrand.SelectedValue);

                    var query = from s in dbEntity.Products
                                where s.BrandId.Equals(brandID)
                                select new { s.Id, s.ProductName, s.SortOrder };
                    ddlProduct.DataSource = query.ToList();
                    ddlProduct.Enabled = true;
                    ddlProduct.DataValueField = "Id";
                    ddlProduct.DataTextField = "ProductName";
                    ddlProduct.DataBind();

                    ListItem li = new ListItem(" ", "%");
                    ddlProduct.Items.Insert(0, li);
                }
                catch (Exception)
                {
                    ddlProduct.Enabled = false;
                    ddlProduct.Items.Clear();
                    ListItem li = new ListItem(" ", "%");
                    ddlProduct.Items.Insert(0, li);
                }


            }
            else
            {
                ddlProduct.Enabled = false;
                ddlProduct.Items.Clear();
                ListItem li = new ListItem(" ", "%");
                ddlProduct.Items.Insert(0, li);
            }
        }

        protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The status is read from the tenth cell by position, so the grid's columns must
                // keep it at index 9. Only the exact text "Valid" turns green.
                TableCell statusCell = e.Row.Cells[9];
                statusCell.Font.Bold = true;
                if (statusCell.Text == "Valid")
                {
                    statusCell.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    statusCell.ForeColor = System.Drawing.Color.Red;
                }

            }
        }
    }
}
