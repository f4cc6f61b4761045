/*
 * Code-behind for the admin default page; the load handler is empty, so all content comes from the
 * markup.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using TechSite.Models;
using System.Web.ModelBinding;
using Microsoft.AspNet.Identity;

namespace TechSite.Admin
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}                       
