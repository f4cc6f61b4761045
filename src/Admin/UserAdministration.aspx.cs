/*
 * Lists users in a grid whose rows have buttons to toggle the Admin and Tech roles. GetCaption
 * labels each button from the user's current role. Each click reads the user id from the row's
 * hidden field and adds or removes that role. The grid is then rebound so the captions update.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TechSite.Models;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;

namespace TechSite.Admin
{
    public partial class UserAdministration : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// ToString is called on id, so it must not be null; any entityType other than "Admin" or
        /// "Tech" gets "Button".
        /// </summary>
        protected string GetCaption(Object id, string entityType)
        {
            var userId = id.ToString();
            // A new manager and context are created for every row that binds, each with its own
            // database work, and released when the caption is known.
            using (var context = new ApplicationDbContext())
            using (var manager = new Microsoft.AspNet.Identity.UserManager<ApplicationUser>(new UserStore<ApplicationUser>(context)))
            {
                //returning result for dataField
                if (entityType == "Admin")
                    return manager.IsInRole(userId, "Admin") ? "Remove Admin" : "Add Admin";

                if (entityType == "Tech")
                    return manager.IsInRole(userId, "Tech") ? "Remove Tech" : "Add Tech";
            }

            return "Button";
        }

        protected void btnAdminClick(object sender, EventArgs e)
        {
            // The user id comes from a hidden field named "Id" in the clicked button's row; the
            // casts assume the button sits inside a GridView row.
            string userId = (((sender as Button).NamingContainer as GridViewRow).FindControl("Id") as HiddenField).Value;
            using (var context = new ApplicationDbContext())
            using (var manager = new Microsoft.AspNet.Identity.UserManager<ApplicationUser>(new UserStore<ApplicationUser>(context)))
            {
                // Toggles membership: a current Admin is removed from the role, anyone else is
                // added.
                if (manager.IsInRole(userId, "Admin"))
                    manager.RemoveFromRole(userId, "Admin");
                else
                    manager.AddToRole(userId, "Admin");
            }


            // Rebinding runs GetCaption again for each row, so the captions reflect the change.
            GridView1.DataBind();

        }

        /// <summary>
        /// Same toggle as the Admin button, applied to the Tech role.
        /// </summary>
        protected void btnTechClick(object sender, EventArgs e)
        {
            string userId = (((sender as Button).NamingContainer as GridViewRow).FindControl("Id") as HiddenField).Value;
            using (var context = new ApplicationDbContext())
            using (var manager = new Microsoft.AspNet.Identity.UserManager<ApplicationUser>(new UserStore<ApplicationUser>(context)))
            {
                if (manager.IsInRole(userId, "Tech"))
                    manager.RemoveFromRole(userId, "Tech");
                else
                    manager.AddToRole(userId, "Tech");
            }

            GridView1.DataBind();

        }
    }
}
