/*
 * Handles a password-reset request. After validation it looks up the user, taking the typed email
 * as the user name, and refuses unknown or unconfirmed accounts. Otherwise it emails a link
 * carrying a fresh reset token and swaps the form for a confirmation message.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Owin;
using TechSite.Models;

namespace TechSite.Account
{
    public partial class ForgotPassword : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Forgot(object sender, EventArgs e)
        {
            if (IsValid)
            {
                // Validate the user's email address
                var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
                ApplicationUser user = manager.FindByName(Email.Text);
                // An unconfirmed email is treated the same as a missing user, so both get one
                // message.
                if (user == null || !manager.IsEmailConfirmed(user.Id))
                {
                    FailureText.Text = "The user either does not exist or is not confirmed.";
                    ErrorMessage.Visible = true;
                    return;
                }

                // Send email with the code and the redirect to reset password page
                string code = manager.GeneratePasswordResetToken(user.Id);
                string callbackUrl = IdentityHelper.GetResetPasswordRedirectUrl(code, Request);
                manager.SendEmail(user.Id, "Reset Password", "Please reset your password by clicking <a href=\"" + callbackUrl + "\">here</a>.");
                // Reached only after the email is sent; hiding the form lets the confirmation
                // placeholder take its place.
                loginForm.Visible = false;
                DisplayEmail.Visible = true;
            }
        }
    }
}
