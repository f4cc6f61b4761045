/*
 * Serves the staff search page. Brand and product drop-downs cascade by postback, and the result
 * grid, bound through markup, gets coloured validity cells and signed detail links. The brand list
 * is bound once and includes every brand, whatever its enabled flag.
 */
using BLL;
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Microsoft.AspNet.Identity;
using TechSite.Models;
using System.Data.Entity.Validation;
using System.Linq.Expressions;

namespace TechSite.Tech
{
    public partial class Default : System.Web.UI.Page
    {   
        private registrationEntities dbEntity = new registrationEntities();
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                var query = dbEntity.Brands.Select(b => new { b.Id, b.BrandName, b.SortOrder });
                ddlBrand.DataSource = query.ToList();
                ddlBrand.DataValueField = "Id";
                ddlBrand.DataTextField = "BrandName";
                ddlBrand.DataBind();
                ddlBrand.Items.Insert(0, " ");

            }
        }

        protected void ddlBrand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(ddlBrand.SelectedValue != null)
            {
                try
                {
                    // The blank first brand cannot be parsed, so picking it lands in the catch,
                    // which clears and disables the product list.
                    int brandID = Convert.ToInt16(ddlBrand.SelectedValue);

                    // Unlike the registration form, disabled products are listed too and no order
                    // is applied.
                    var query = dbEntity.Products.Where(s => s.BrandId.Equals(brandID)).Select(s => new { s.Id, s.ProductName, s.SortOrder});

                    ddlProduct.DataSource = query.ToList();
                    ddlProduct.Enabled = true;
                    ddlProduct.DataValueField = "Id";
                    ddlProduct.DataTextField = "ProductName";
                    ddlProduct.DataBind();
                    ddlProduct.Items.Insert(0, " ");

                }
                catch(Exception)
                {
                    ddlProduct.Enabled = false;
                    ddlProduct.Items.Clear();
                }
            }
            else
            {
                ddlProduct.Enabled = false;
                ddlProduct.Items.Clear();
            }
        }

        protected void ddlProduct_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected string GetLink(object id)
        {
            // Builds the detail link through CL_URLTempering; RegistrationDetails turns the link
            // away unless its Digest value verifies.
            return CL_URLTempering.CreateTamperProofQryStringURL("RegistrationDetails?id=" + id.ToString());
        }
        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
                // Column 6 must be the validity column in the grid markup; any text other than
                // exactly "Valid" is shown in red.
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    //Change color of text for Validity cell
                    TableCell cell = e.Row.Cells[6];

                    cell.Font.Bold = true;
                    if (cell.Text == "Valid")
                    {
                        cell.ForeColor = System.Drawing.Color.Green;

                    }
                    else
                        cell.ForeColor = System.Drawing.Color.Red;
                }
            
        }

    }
}
