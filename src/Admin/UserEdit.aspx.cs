/*
 * Lets an admin set a new password for the user named by the "id" query value. The user is looked
 * up directly in the context, and both boxes must match and must not be blank. The change goes
 * through a freshly generated reset token. The manager's errors are joined into the label, which
 * turns red on any failure and green on success.
 */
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
            using (ApplicationDbContext context = new ApplicationDbContext())
            using (ApplicationUserManager _userManager =
                                        new ApplicationUserManager(
                                            new ApplicationUserStore(context)))
            {
                // A missing id gives null, which finds no user and leads to the "Invalid User"
                // branch.
                string guid = Request.QueryString.Get("id");

                ApplicationUser user = context.Users.SingleOrDefault(u => u.Id == guid);

                if (user == null)
                {
                    DisplayMessage.Text = "Invalid User";
                    DisplayMessage.Visible = true;
                    DisplayMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Mismatched entries and blank or whitespace-only entries both get the mismatch
                // message.
                if ((NewPass.Text != ConfirmPass.Text) ||
                    (string.IsNullOrWhiteSpace(NewPass.Text)))

                {
                    DisplayMessage.Text = "Passwords do not match.";
                    DisplayMessage.Visible = true;
                    DisplayMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                // Through the manager, so its password validator runs and the security stamp changes.
                IdentityResult result = _userManager.ResetPassword(user.Id, _userManager.GeneratePasswordResetToken(user.Id), NewPass.Text);
                if (!result.Succeeded)
                {
                    // The manager's error strings are joined with single spaces into one line.
                    DisplayMessage.Text = string.Join(" ", result.Errors);
                    DisplayMessage.Visible = true;
                    DisplayMessage.ForeColor = System.Drawing.Color.Red;
                    return;
                }

                DisplayMessage.Text = "Passwords changed successfully.";
                DisplayMessage.Visible = true;
                DisplayMessage.ForeColor = System.Drawing.Color.Green;
            }
        }
    }
}
