/*
 * Defines the site's Identity user and its database context, plus helpers for the account pages.
 * The helpers read the userId and code query values, build the absolute reset-password link that
 * goes in mails, and redirect after sign-in only to paths on this site.
 */
using System;
using System.Data.Entity;
using System.Web;
using Microsoft.AspNet.Identity.EntityFramework;

namespace TechSite.Models
{
    public class ApplicationUser : IdentityUser
    {
    }

    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        static ApplicationDbContext()
        {
            // The Identity tables ship in App_Data/schema.sql; nothing is created here.
            Database.SetInitializer<ApplicationDbContext>(null);
        }

        /// <summary>
        /// EF looks DefaultConnection up as a connection-string name in config and, if no such
        /// entry exists, uses it as a database name.
        /// </summary>
        public ApplicationDbContext() : base("DefaultConnection")
        {
        }

        public static ApplicationDbContext Create()
        {
            return new ApplicationDbContext();
        }
    }
}

namespace TechSite
{
    public static class IdentityHelper
    {
        public const string CodeKey = "code";
        public const string UserIdKey = "userId";

        public static string GetCodeFromRequest(HttpRequest request)
        {
            // Returns null when the query string has no code value.
            return request.QueryString[CodeKey];
        }

        public static string GetUserIdFromRequest(HttpRequest request)
        {
            return request.QueryString[UserIdKey];
        }

        public static string GetResetPasswordRedirectUrl(string code, HttpRequest request)
        {
            var absoluteUri = "/Account/ResetPassword?" + CodeKey + "=" + HttpUtility.UrlEncode(code);
            return new Uri(request.Url, absoluteUri).AbsoluteUri;
        }

        private static bool IsLocalUrl(string url)
        {
            // Accepts "/", a path such as "/Admin/" and an app-relative "~/Admin". Rejects null,
            // empty, absolute URLs, and "//host" or "/\host", which browsers read as another host.
            return !string.IsNullOrEmpty(url) && ((url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'))) || (url.Length > 1 && url[0] == '~' && url[1] == '/'));
        }

        /// <summary>Redirects to a local return URL, else to the site root.</summary>
        public static void RedirectToReturnUrl(string returnUrl, HttpResponse response)
        {
            if (IsLocalUrl(returnUrl))
            {
                response.Redirect(returnUrl);
            }
            else
            {
                response.Redirect("~/");
            }
        }
    }
}
