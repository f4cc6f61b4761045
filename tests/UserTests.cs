/*
 * Tests admin user management: finding users on UserAdministration, giving and taking away the
 * tech role, and setting a user's password on UserEdit. NewUser adds a user straight to the
 * database who signs in with the admin's password. TechPageAs tells, by where a visit to /Tech/
 * lands, whether a user may use the tech area.
 */
using System;
using Xunit;

namespace TechSite.Tests
{
    [Collection("site")]
    public class UserTests
    {
        /// <summary>
        /// This is the Tech button of grid row ctl02; every press follows a search narrowed to one
        /// user name, so that row is the new user.
        /// </summary>
        private const string TechButton = "ctl00$MainContent$GridView1$ctl02$btnTech";
        private readonly Site site;

        public UserTests(Site site)
        {
            this.site = site;
        }

        // A user who signs in with the admin's password; gives their id, name is their e-mail.
        private string NewUser(out string name)
        {
            string id = Guid.NewGuid().ToString("N");
            // The name is the first 12 characters of the id, inside an e-mail address.
            name = "u" + id.Substring(0, 12) + "@users.example";
            site.AddUser(id, name);
            return id;
        }

        private string Hash(string id)
        {
            return site.Sql("SELECT PasswordHash FROM AspNetUsers WHERE Id = '" + id + "'");
        }

        private static string Cell(string name)
        {
            return "<td>" + name + "</td>";
        }

        private string TechPageAs(string name)
        {
            var user = site.SignIn(name, Site.AdminPassword);
            user.Get("/Tech/");
            // Returns '/Account/Login' when the user was refused /Tech/ or could not sign in.
            return user.Url.AbsolutePath;
        }

        [Fact]
        public void AdminFindsAUserAndGivesAndTakesTheTechRole()
        {
            NewUser(out string name);
            var admin = site.SignIn();
            admin.Get("Admin/UserAdministration");
            Assert.Contains(Cell(name), admin.Post("fSearchName=" + name, "ddlRoles=", "btnSearch=Search"));
            Assert.Contains("value=\"Add Tech\"", admin.Html);
            // The user has no role yet, so the Tech filter leaves them out.
            Assert.DoesNotContain(Cell(name), admin.Post("fSearchName=", "ddlRoles=Tech", "btnSearch=Search"));

            // Searching again by name makes the user the grid's first row before the button is
            // pressed.
            admin.Post("fSearchName=" + name, "ddlRoles=", "btnSearch=Search");
            // Adding the role turns the button into Remove Tech.
            Assert.Contains("value=\"Remove Tech\"", admin.Post("fSearchName=" + name, "ddlRoles=", TechButton + "=Add Tech"));
            Assert.Contains(Cell(name), admin.Post("fSearchName=", "ddlRoles=Tech", "btnSearch=Search"));
            // The Admin filter must still leave the new tech out.
            Assert.DoesNotContain(Cell(name), admin.Post("fSearchName=" + name, "ddlRoles=Admin", "btnSearch=Search"));
            Assert.Equal("/Tech/", TechPageAs(name));

            admin.Post("fSearchName=" + name, "ddlRoles=Tech", "btnSearch=Search");
            // Removing the role turns the button back into Add Tech, and the user is then refused
            // /Tech/.
            Assert.Contains("value=\"Add Tech\"", admin.Post("fSearchName=" + name, "ddlRoles=", TechButton + "=Remove Tech"));
            Assert.Equal("/Account/Login", TechPageAs(name));
        }

        [Fact]
        public void AdminSetsAUsersPasswordAndTheUserSignsInWithIt()
        {
            string id = NewUser(out string name);
            var admin = site.SignIn();
            Assert.Contains(name, admin.Get("Admin/UserEdit?id=" + id));
            admin.Post("NewPass=Fresh#Pass7", "ConfirmPass=Fresh#Pass7", "ChangePw=Change password");
            Assert.Contains("Passwords changed successfully.", admin.Html);
            // The new password signs the user in and moves them off the login page, and the old
            // one no longer does.
            Assert.NotEqual("/Account/Login", site.SignIn(name, "Fresh#Pass7").Url.AbsolutePath);
            Assert.Equal("/Account/Login", site.SignIn(name, Site.AdminPassword).Url.AbsolutePath);
            // The password change replaced the 's' SecurityStamp that AddUser set.
            Assert.NotEqual("s", site.Sql("SELECT SecurityStamp FROM AspNetUsers WHERE Id = '" + id + "'"));
        }

        [Fact]
        public void DifferentBlankOrShortPasswordsAreRefused()
        {
            string id = NewUser(out string name), hash = Hash(id);
            var admin = site.SignIn();
            admin.Get("Admin/UserEdit?id=" + id);
            Assert.Contains("Passwords do not match.", admin.Post("NewPass=Fresh#Pass7", "ConfirmPass=Fresh#Pass8", "ChangePw=Change password"));
            // Blank passwords get the mismatch message, not the length message.
            Assert.Contains("Passwords do not match.", admin.Post("NewPass=", "ConfirmPass=", "ChangePw=Change password"));
            // Four characters are refused as shorter than six.
            Assert.Contains("Passwords must be at least 6 characters.", admin.Post("NewPass=Ab#1", "ConfirmPass=Ab#1", "ChangePw=Change password"));
            // None of the refused changes touched the stored hash.
            Assert.Equal(hash, Hash(id));
        }
    }
}
