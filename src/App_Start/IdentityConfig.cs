/*
 * Connects ASP.NET Identity to the site. Account mails are sent synchronously over SMTP. The two
 * Create factories use the OWIN context to build a user manager over the ApplicationDbContext it
 * holds, and a sign-in manager over that user manager. Each factory reads what an earlier one put
 * on the context, so the database context must be there before the user manager is made, and the
 * user manager must be there before the sign-in manager.
 */
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using TechSite.Models;

namespace TechSite
{
    /// <summary>Sends the account e-mails through the SMTP server of Web.config's mail settings.</summary>
    public class EmailService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            // The sender is the "from" of the mail settings.
            using (var client = new SmtpClient())
            using (var mail = new MailMessage { Subject = message.Subject, Body = message.Body, IsBodyHtml = true })
            {
                // A null or malformed destination throws here, before any connection to the server
                // is opened.
                mail.To.Add(message.Destination);
                // Send blocks until the server takes the message, so the returned task is always
                // already complete and SMTP errors surface as exceptions thrown by SendAsync
                // itself, not through the task.
                client.Send(mail);
            }
            return Task.FromResult(0);
        }
    }

    public class ApplicationUserStore : UserStore<ApplicationUser>
    {
        public ApplicationUserStore(ApplicationDbContext context) : base(context)
        {
        }
    }

    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(ApplicationUserStore store) : base(store)
        {
        }

        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            // The store wraps the ApplicationDbContext already on the OWIN context, so the manager
            // and other code using that context share one change tracker; if none was set, the
            // store receives null.
            return new ApplicationUserManager(new ApplicationUserStore(context.Get<ApplicationDbContext>())) { EmailService = new EmailService() };
        }
    }

    public class ApplicationSignInManager : SignInManager<ApplicationUser, string>
    {
        public ApplicationSignInManager(ApplicationUserManager userManager, Microsoft.Owin.Security.IAuthenticationManager authenticationManager)
            : base(userManager, authenticationManager)
        {
        }

        public static ApplicationSignInManager Create(IdentityFactoryOptions<ApplicationSignInManager> options, IOwinContext context)
        {
            // Needs an ApplicationUserManager already set on the context; otherwise the sign-in
            // manager is built over null.
            return new ApplicationSignInManager(context.GetUserManager<ApplicationUserManager>(), context.Authentication);
        }
    }
}
