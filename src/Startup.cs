using Microsoft.Owin;
using Microsoft.Owin.Security.Cookies;
using Owin;
using TechSite.Models;

[assembly: OwinStartup(typeof(TechSite.Startup))]
namespace TechSite
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // One database context, user manager and sign-in manager per request.
            app.CreatePerOwinContext<ApplicationDbContext>((options, context) => ApplicationDbContext.Create());
            app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            app.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);

            // The sign-in cookie; refused requests go to the login page.
            app.UseCookieAuthentication(new CookieAuthenticationOptions { LoginPath = "/Account/Login" });
        }
    }
}
