using Microsoft.AspNet.Identity;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TechSite.Models;

namespace TechSite.Admin
{
    public partial class UserEdit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void ChangePw_Click(object sender, EventArgs e)
        {
            ApplicationDbContext context = new ApplicationDbContext();
            ApplicationUserManager _userManager =
                                        new ApplicationUserManager(
                                            new ApplicationUserStore(context));
           
            string guid = Request.QueryString.Get("id");

            // Single throws when no user matches, so the null check below is not reached in that
            // case.
            ApplicationUser user = context.Users.Single(u => u.Id == guid);

            if (user == null)
            {
                DisplayMessage.Text = "Invalid User";
                DisplayMessage.Visible = true;
                DisplayMessage.ForeColor = System.Drawing.Color.Red;
                return;
            }

            // Blank or whitespace passwords are rejected here with the same mismatch message.
            if ((NewPass.Text != ConfirmPass.Text) ||
                (string.IsNullOrWhiteSpace(NewPass.Text)))

            {
                DisplayMessage.Text = "Passwords do not match.";
                DisplayMessage.Visible = true;
                DisplayMessage.ForeColor = System.Drawing.Color.Red;
                return;
            }

            // The hash is written directly, so the manager's password validators do not run and
            // the security stamp stays unchanged.
            user.PasswordHash = _userManager.PasswordHasher.HashPassword(NewPass.Text);
            context.SaveChanges();

            DisplayMessage.Text = "Passwords changed successfully.";
            DisplayMessage.Visible = true;
            DisplayMessage.ForeColor = System.Drawing.Color.Green;
                        
        }
    }
}
