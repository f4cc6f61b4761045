/*
 * Adds a brand from the name and sort-order boxes and rebinds the grid. Every new brand is saved
 * as enabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.ModelBinding;

namespace TechSite.Admin
{
    public partial class Brands : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void AddBrand_Click(object sender, EventArgs e)
        {
            int mySort;
            // The name must be non-empty and the sort order must parse as an integer, so "abc"
            // fails here.
            if(BrandName.Text != null && BrandName.Text != String.Empty && int.TryParse(SortOrder.Text, out mySort))
            {
                // Negative values are clamped rather than refused: "-3" is stored as 0.
                if (mySort < 0)
                {
                    mySort = 0;
                }
                var me = new TechSite.Models.registrationEntities();
                var item = new TechSite.Models.Brands();

                item.BrandName = BrandName.Text;
                item.SortOrder = mySort;
                item.Enabled = true;

                me.Brands.Add(item);
                me.SaveChanges();

                BrandName.Text = String.Empty;
                SuccessMessage.Text = "Added Brand Successfully.";
            }
            else
            {
                ErrorMessage.Text = "You must specify Brand and a positive number.";
            }

            // Rebinds after both success and failure, so the grid shows the current rows.
            GridView1.DataBind();
        }

    }
}
