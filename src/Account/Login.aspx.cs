/*
 * Signs a user in with email and password through the OWIN sign-in manager, then routes by the
 * returned status. Success returns to the requested URL and lockout goes to the lockout page. A
 * required second factor goes to the two-factor page with the return URL and the remember-me
 * choice carried along. Anything else shows an error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using TechSite.Models;

namespace TechSite.Account
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The forgot-password link gets a relative address on every load.
            ForgotPasswordHyperLink.NavigateUrl = "Forgot";
        }

        protected void LogIn(object sender, EventArgs e)
        {
            // When the page's validators fail, no sign-in is tried and nothing is shown here.
            if (IsValid)
            {
                // Validate the user password
                var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
                var signinManager = Context.GetOwinContext().GetUserManager<ApplicationSignInManager>();

                // This doen't count login failures towards account lockout
                // To enable password failures to trigger lockout, change to shouldLockout: true
                var result = signinManager.PasswordSignIn(Email.Text, Password.Text, RememberMe.Checked, shouldLockout: false);
               
                switch (result)
                {
                    case SignInStatus.Success:
                        // The return URL comes straight from the query string and may be null; it
                        // is passed unchanged to the helper.
                        IdentityHelper.RedirectToReturnUrl(Request.QueryString["ReturnUrl"], Response);
                        break;
                    case SignInStatus.LockedOut:
                        Response.Redirect("/Account/Lockout");
                        break;
                    case SignInStatus.RequiresVerification:
                        // ReturnUrl is encoded, so its own query characters stay in the one parameter.
                        Response.Redirect(string.Format("/Account/TwoFactorAuthenticationSignIn?ReturnUrl={0}&RememberMe={1}", 
                                                        HttpUtility.UrlEncode(Request.QueryString["ReturnUrl"]),
                                                        RememberMe.Checked),
                                          true);
                        // Redirect with true ends the response by aborting the request, so control
                        // does not come back here.
                        break;
                    case SignInStatus.Failure:
                    // Failure and any unlisted status share one message, so the reply does not say
                    // whether the email or the password was wrong.
                    default:
                        FailureText.Text = "Invalid login attempt";
                        ErrorMessage.Visible = true;
                        break;
                }
            }
        }
    }
}
