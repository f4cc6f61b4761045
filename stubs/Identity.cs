// Stand-in for Microsoft.AspNet.Identity.Core and Microsoft.AspNet.Identity.EntityFramework,
// which NuGet does not serve here: the members TechSite calls, over the AspNet* tables.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult
    {
        public IdentityResult(params string[] errors)
        {
            Errors = errors;
            Succeeded = errors.Length == 0;
        }

        public bool Succeeded { get; private set; }
        public IEnumerable<string> Errors { get; private set; }
        public static IdentityResult Success { get { return new IdentityResult(); } }
        public static IdentityResult Failed(params string[] errors) { return new IdentityResult(errors); }
    }

    public class IdentityMessage
    {
        public string Destination { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        Task SendAsync(IdentityMessage message);
    }

    /// <summary>Salted PBKDF2 hashes: base64 of a 16-byte salt followed by a 32-byte key.</summary>
    public class PasswordHasher
    {
        /// <summary>
        /// Hashes here are 48 bytes from 10000 iterations, while ASP.NET Identity 2 puts a format
        /// byte before salt and key and uses 1000 iterations, so a hash made by one is refused by
        /// the other.
        /// </summary>
        private const int Iterations = 10000;

        public string HashPassword(string password)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, 16, Iterations))
            {
                return Convert.ToBase64String(kdf.Salt.Concat(kdf.GetBytes(32)).ToArray());
            }
        }

        public bool VerifyHashedPassword(string hashedPassword, string password)
        {
            byte[] stored = Convert.FromBase64String(hashedPassword);
            using (var kdf = new Rfc2898DeriveBytes(password, stored.Take(16).ToArray(), Iterations))
            {
                byte[] key = kdf.GetBytes(32);
                int diff = stored.Length ^ 48;
                for (int i = 0; i < key.Length && i + 16 < stored.Length; i++)
                    diff |= key[i] ^ stored[i + 16];
                return diff == 0;
            }
        }
    }

    public class UserManager<TUser> : IDisposable where TUser : IdentityUser
    {
        public UserManager(UserStore<TUser> store)
        {
            Store = store;
            PasswordHasher = new PasswordHasher();
        }

        protected UserStore<TUser> Store { get; private set; }
        public PasswordHasher PasswordHasher { get; set; }
        public IIdentityMessageService EmailService { get; set; }

        public TUser FindById(string userId) { return Store.FindById(userId); }
        public TUser FindByName(string userName) { return Store.FindByName(userName); }
        public bool IsEmailConfirmed(string userId) { return Existing(userId).EmailConfirmed; }

        public bool CheckPassword(TUser user, string password)
        {
            return user.PasswordHash != null && PasswordHasher.VerifyHashedPassword(user.PasswordHash, password);
        }

        public bool IsLockedOut(string userId)
        {
            TUser user = Existing(userId);
            return user.LockoutEnabled && user.LockoutEndDateUtc > DateTime.UtcNow;
        }

        public IList<string> GetRoles(string userId) { return Store.GetRoles(Existing(userId)); }
        public bool IsInRole(string userId, string role) { return GetRoles(userId).Contains(role); }

        public IdentityResult AddToRole(string userId, string role)
        {
            if (IsInRole(userId, role))
                return IdentityResult.Failed("User already in role.");
            Store.AddToRole(Existing(userId), role);
            return IdentityResult.Success;
        }

        public IdentityResult RemoveFromRole(string userId, string role)
        {
            if (!IsInRole(userId, role))
                return IdentityResult.Failed("User is not in role.");
            Store.RemoveFromRole(Existing(userId), role);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Tokens here are an HMAC with no lifetime, valid until the security stamp changes; the
        /// library's UserManager instead needs a UserTokenProvider set and throws
        /// NotSupportedException when none is.
        /// </summary>
        public string GeneratePasswordResetToken(string userId) { return MakeToken("ResetPassword", Existing(userId)); }
        public string GenerateEmailConfirmationToken(string userId) { return MakeToken("Confirmation", Existing(userId)); }

        public IdentityResult ConfirmEmail(string userId, string token)
        {
            TUser user = Existing(userId);
            if (!IsValidToken("Confirmation", user, token))
                return IdentityResult.Failed("Invalid token.");
            user.EmailConfirmed = true;
            Store.Update(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Checks the token and the password (at least 6 characters), then stores the new hash with
        /// a new security stamp, which ends the tokens issued before.
        /// </summary>
        public IdentityResult ResetPassword(string userId, string token, string newPassword)
        {
            TUser user = Existing(userId);
            if (!IsValidToken("ResetPassword", user, token))
                return IdentityResult.Failed("Invalid token.");
            if (newPassword == null || newPassword.Length < 6)
                return IdentityResult.Failed("Passwords must be at least 6 characters.");
            user.PasswordHash = PasswordHasher.HashPassword(newPassword);
            user.SecurityStamp = Guid.NewGuid().ToString();
            Store.Update(user);
            return IdentityResult.Success;
        }

        public void SendEmail(string userId, string subject, string body)
        {
            if (EmailService != null)
                EmailService.SendAsync(new IdentityMessage { Destination = Existing(userId).Email, Subject = subject, Body = body }).Wait();
        }

        public void Dispose() { Store.Dispose(); }

        private TUser Existing(string userId)
        {
            TUser user = FindById(userId);
            if (user == null)
                throw new InvalidOperationException("UserId not found.");
            return user;
        }

        // A token is the hex HMAC-SHA256, keyed with the site's IdentityTokenKey setting, of its
        // purpose, the user's id and the user's security stamp.
        private static string MakeToken(string purpose, TUser user)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["IdentityTokenKey"])))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(purpose + "|" + user.Id + "|" + user.SecurityStamp))).Replace("-", "");
            }
        }

        private static bool IsValidToken(string purpose, TUser user, string token)
        {
            return string.Equals(MakeToken(purpose, user), token, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class IdentityExtensions
    {
        public static string GetUserName(this IIdentity identity) { return identity.Name; }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    /// <summary>
    /// Only these columns are mapped, unlike the library's IdentityUser, which also carries phone,
    /// two-factor and failed-access fields and role, claim and login collections.
    /// </summary>
    public class IdentityUser
    {
        public IdentityUser() { Id = Guid.NewGuid().ToString(); }

        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
    }

    public class IdentityRole
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class IdentityUserRole
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public virtual IDbSet<TUser> Users { get; set; }
        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
            modelBuilder.Entity<IdentityUserRole>().ToTable("AspNetUserRoles").HasKey(r => new { r.UserId, r.RoleId });
        }
    }

    public class UserStore<TUser> : IDisposable where TUser : IdentityUser
    {
        public UserStore(DbContext context) { Context = context; }

        public DbContext Context { get; private set; }

        public TUser FindById(string userId) { return Context.Set<TUser>().FirstOrDefault(u => u.Id == userId); }
        public TUser FindByName(string userName) { return Context.Set<TUser>().FirstOrDefault(u => u.UserName == userName); }

        public IList<string> GetRoles(TUser user)
        {
            return (from userRole in Context.Set<IdentityUserRole>()
                    join role in Context.Set<IdentityRole>() on userRole.RoleId equals role.Id
                    where userRole.UserId == user.Id
                    select role.Name).ToList();
        }

        public void AddToRole(TUser user, string roleName)
        {
            IdentityRole role = Context.Set<IdentityRole>().Single(r => r.Name == roleName);
            Context.Set<IdentityUserRole>().Add(new IdentityUserRole { UserId = user.Id, RoleId = role.Id });
            Context.SaveChanges();
        }

        public void RemoveFromRole(TUser user, string roleName)
        {
            IdentityRole role = Context.Set<IdentityRole>().Single(r => r.Name == roleName);
            var userRoles = Context.Set<IdentityUserRole>();
            userRoles.Remove(userRoles.Single(r => r.UserId == user.Id && r.RoleId == role.Id));
            Context.SaveChanges();
        }

        public void Update(TUser user) { Context.SaveChanges(); }
        public void Dispose() { Context.Dispose(); }
    }
}
