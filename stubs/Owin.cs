// Stand-in for Owin, Microsoft.Owin, Microsoft.Owin.Security(.Cookies), Microsoft.Owin.Host.SystemWeb
// and Microsoft.AspNet.Identity.Owin, which NuGet does not serve here. OwinHttpModule (registered
// in Web.config) runs the site's [assembly: OwinStartup] class once, gives each request its
// IOwinContext with the objects Startup registered, signs requests in from the sign-in cookie
// (a forms-authentication ticket) and sends the refused ones to the login page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Compilation;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class AppBuilderExtensions
    {
        /// <summary>Makes one T for each request, available through IOwinContext.Get.</summary>
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable
        {
            return app.Use(new Action<IOwinContext>(context => context.Set(createCallback(new IdentityFactoryOptions<T>(), context))));
        }

        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            return app.Use(options);
        }
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) { StartupType = startupType; }
        public Type StartupType { get; private set; }
    }

    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
        T Get<T>();
        IOwinContext Set<T>(T value);
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        /// <summary>Issues the sign-in cookie for the user and the roles it carries.</summary>
        void SignIn(bool isPersistent, string userName, IEnumerable<string> roles);
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        public const string CookieName = ".AspNet.ApplicationCookie";
        public string LoginPath { get; set; }
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public enum SignInStatus { Success, LockedOut, RequiresVerification, Failure }

    public class IdentityFactoryOptions<T> where T : IDisposable
    {
    }

    public static class OwinContextExtensions
    {
        public static T GetUserManager<T>(this IOwinContext context) { return context.Get<T>(); }
    }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : IdentityUser
    {
        public SignInManager(UserManager<TUser> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
        }

        public UserManager<TUser> UserManager { get; private set; }
        public IAuthenticationManager AuthenticationManager { get; private set; }

        /// <summary>
        /// Checks the lockout end date and the password, then signs in. Counting failures
        /// (shouldLockout: true) is not part of this stand-in; the site never asks for it.
        /// </summary>
        public SignInStatus PasswordSignIn(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            TUser user = UserManager.FindByName(userName);
            if (user == null)
                return SignInStatus.Failure;
            if (UserManager.IsLockedOut(user.Id))
                return SignInStatus.LockedOut;
            if (!UserManager.CheckPassword(user, password))
                return SignInStatus.Failure;
            AuthenticationManager.SignIn(isPersistent, user.UserName, UserManager.GetRoles(user.Id));
            return SignInStatus.Success;
        }

        public void Dispose() { }
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    public class OwinHttpModule : IHttpModule
    {
        private static readonly object Gate = new object();
        internal static readonly List<Action<IOwinContext>> PerRequest = new List<Action<IOwinContext>>();
        internal static CookieAuthenticationOptions Cookie;
        private static bool started;

        public void Init(HttpApplication application)
        {
            lock (Gate)
            {
                if (!started)
                {
                    // Single throws unless exactly one referenced assembly carries OwinStartup;
                    // the real host can also find the startup class through the owin:AppStartup
                    // setting or a class named Startup.
                    Type startup = BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                        .SelectMany(a => a.GetCustomAttributes(typeof(OwinStartupAttribute), false))
                        .Cast<OwinStartupAttribute>().Single().StartupType;
                    startup.GetMethod("Configuration").Invoke(Activator.CreateInstance(startup), new object[] { new AppBuilder() });
                    started = true;
                }
            }
            application.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
            application.EndRequest += (sender, e) => EndRequest(((HttpApplication)sender).Context);
        }

        public void Dispose() { }

        private static void Authenticate(HttpContext context)
        {
            HttpCookie cookie = context.Request.Cookies[CookieAuthenticationOptions.CookieName];
            FormsAuthenticationTicket ticket = null;
            try
            {
                ticket = cookie == null ? null : FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception)
            {
                // A cookie that does not decrypt signs nobody in.
            }
            context.User = ticket != null && !ticket.Expired
                ? new GenericPrincipal(new GenericIdentity(ticket.Name, "ApplicationCookie"), ticket.UserData.Split(','))
                : new GenericPrincipal(new GenericIdentity(""), new string[0]);
        }

        private static void EndRequest(HttpContext context)
        {
            var owin = context.Items[typeof(OwinContext)] as OwinContext;
            if (owin != null)
                owin.Dispose();
            if (context.Response.StatusCode == 401 && Cookie != null && Cookie.LoginPath != null)
            {
                context.Response.ClearContent();
                context.Response.StatusCode = 302;
                context.Response.RedirectLocation = Cookie.LoginPath + "?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.RawUrl);
            }
        }

        private class AppBuilder : global::Owin.IAppBuilder
        {
            public global::Owin.IAppBuilder Use(object middleware, params object[] args)
            {
                if (middleware is CookieAuthenticationOptions)
                    Cookie = (CookieAuthenticationOptions)middleware;
                else
                    PerRequest.Add((Action<IOwinContext>)middleware);
                return this;
            }
        }
    }

    internal class OwinContext : IOwinContext, IAuthenticationManager, IDisposable
    {
        private readonly Dictionary<Type, object> values = new Dictionary<Type, object>();
        private readonly HttpContext http;

        public OwinContext(HttpContext http) { this.http = http; }

        public IAuthenticationManager Authentication { get { return this; } }
        public T Get<T>() { object value; return values.TryGetValue(typeof(T), out value) ? (T)value : default(T); }
        public IOwinContext Set<T>(T value) { values[typeof(T)] = value; return this; }

        public void SignIn(bool isPersistent, string userName, IEnumerable<string> roles)
        {
            // The ticket lasts a fixed 14 days and is never renewed, whereas the cookie middleware
            // by default slides its 14-day expiry as the cookie is used.
            var ticket = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddDays(14), isPersistent, string.Join(",", roles));
            var cookie = new HttpCookie(CookieAuthenticationOptions.CookieName, FormsAuthentication.Encrypt(ticket)) { HttpOnly = true, Path = "/" };
            if (isPersistent)
                cookie.Expires = ticket.Expiration;
            http.Response.Cookies.Add(cookie);
        }

        public void Dispose()
        {
            foreach (IDisposable value in values.Values.OfType<IDisposable>())
                value.Dispose();
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            var owin = context.Items[typeof(OwinContext)] as OwinContext;
            if (owin == null)
            {
                owin = new OwinContext(context);
                context.Items[typeof(OwinContext)] = owin;
                // Per-context objects are made on the first call in a request and disposed at
                // EndRequest; the OWIN middleware instead makes them for every request before
                // later middleware runs.
                foreach (Action<IOwinContext> create in OwinHttpModule.PerRequest)
                    create(owin);
            }
            return owin;
        }
    }
}
