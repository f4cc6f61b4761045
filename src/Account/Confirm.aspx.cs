/*
 * Confirms an account's email from a link. The code and user id in the request go to the OWIN user
 * manager. A successful result shows the success panel; anything else shows the error panel.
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
    public partial class Confirm : System.Web.UI.Page
    {
        protected string StatusMessage
        {
            get;
            private set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string code = IdentityHelper.GetCodeFromRequest(Request);
            string userId = IdentityHelper.GetUserIdFromRequest(Request);
            // If either value is null, no confirmation is tried and the error panel is shown.
            if (code != null && userId != null)
            {
                try
                {
                    var manager = Context.GetOwinContext().GetUserManager<ApplicationUserManager>();
                    var result = manager.ConfirmEmail(userId, code);
                    // Returning here keeps the error panel hidden; every other path falls through
                    // to it.
                    if (result.Succeeded)
                    {
                        successPanel.Visible = true;
                        return;
                    }
                }
                catch (Exception)
                {
                    successPanel.Visible = false;
                    errorPanel.Visible = true;
                }
            }
            // Didn't confirm or error encountered
            successPanel.Visible = false;
            errorPanel.Visible = true;
        }
    }
}
