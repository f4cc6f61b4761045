/*
 * Runs one copy of the site for every test class in the 'site' collection and gives them the means
 * to use it. Sql and Insert reach its SQLite database through the sqlite3 tool, Mails reads the
 * mail the site sent, and SignIn returns a Browser after posting the login form. Browser drives
 * WebForms pages by posting each page's form back with its hidden fields, so every Post works from
 * the page the previous request left. Site's constructor copies the source, starts the server and
 * waits until it answers; Dispose stops it and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace TechSite.Tests
{
    /// <summary>
    /// Classes marked [Collection("site")] share one Site, which is made before the first of them
    /// runs and disposed after the last; xUnit runs them one after another.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>
    /// The site as start.sh serves it, from a copy of src/ with a fresh database, its own port,
    /// SMTP port and mail folder.
    /// </summary>
    public class Site : IDisposable
    {
        public const string Admin = "admin@techsite.example", AdminPassword = "TechSite#Admin1";
        /// <summary>
        /// This is the temp folder holding the site copy; Mails reads run/mail/new inside it.
        /// </summary>
        private readonly string run;
        private readonly Process server;
        public string Url { get; private set; }
        public string Folder { get { return Path.Combine(run, "site"); } }

        public Site()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds start.sh; that folder is taken
            // as the repository root.
            while (!File.Exists(Path.Combine(repo, "start.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            run = Path.Combine(Path.GetTempPath(), "techsite-test-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(run, "site");
            int port = FreePort(), smtp = FreePort();
            Directory.CreateDirectory(run);
            // Copies src, deletes obj and any .db in App_Data so the database starts fresh, and
            // points port 2525 in Web.config at this run's SMTP port.
            Shell("cp", "-r '" + repo + "/src' '" + site + "' && rm -rf '" + site + "/obj' '" + site + "'/App_Data/*.db && sed -i 's/port=\"2525\"/port=\"" + smtp + "\"/' '" + site + "/Web.config'");
            var start = new ProcessStartInfo("bash", "'" + repo + "/start.sh'") { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["SITE"] = site;
            start.EnvironmentVariables["RUN"] = run;
            // start.sh gets NO_BUILD=1 along with the port and the folders.
            start.EnvironmentVariables["NO_BUILD"] = "1";
            server = Process.Start(start);
            Url = "http://127.0.0.1:" + port + "/";
            using (var http = new HttpClient())
            {
                // Polls the login page once a second until it answers 200 OK.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        // A connection failure surfaces from .Result as an AggregateException; it
                        // is swallowed for the first 180 tries and after that thrown out of the
                        // constructor.
                        if (http.GetAsync(Url + "Account/Login").Result.StatusCode == HttpStatusCode.OK)
                            break;
                    }
                    catch (AggregateException) when (i < 180)
                    {
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>Runs SQL on the site's database and gives sqlite3's output, trimmed.</summary>
        public string Sql(string sql)
        {
            // Double quotes in sql are escaped for the quoted argument; sqlite3 prints each row
            // with its columns joined by '|', one row per line, and prints nothing when no row is
            // found.
            return Shell("sqlite3", "'" + run + "/site/App_Data/TechSite.db' \"" + sql.Replace("\"", "\\\"") + "\"");
        }

        /// <summary>Runs an INSERT on the site's database and gives the new row's Id.</summary>
        public string Insert(string sql)
        {
            // The SELECT runs in the same sqlite3 session, so last_insert_rowid() is this insert's
            // row.
            return Sql(sql + "; SELECT last_insert_rowid();");
        }

        /// <summary>Adds a confirmed user, named by the e-mail, who signs in with the admin's password.</summary>
        public void AddUser(string id, string email)
        {
            // Copies the admin's PasswordHash so the admin password works for the new user, and
            // sets SecurityStamp to the fixed 's'; if there is no admin row, nothing is inserted.
            Sql("INSERT INTO AspNetUsers (Id, UserName, Email, EmailConfirmed, PasswordHash, SecurityStamp) SELECT '" + id + "', '" + email
                + "', '" + email + "', 1, PasswordHash, 's' FROM AspNetUsers WHERE UserName = '" + Admin + "'");
        }

        /// <summary>The messages the SMTP stand-in received, oldest first, as raw text.</summary>
        public List<string> Mails()
        {
            string folder = Path.Combine(run, "mail", "new");
            // Files are ordered by last write time; if the folder doesn't exist yet, the list is
            // empty.
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).ToList()
                : new List<string>();
        }

        /// <summary>A browser signed in as the given user.</summary>
        public Browser SignIn(string email = Admin, string password = AdminPassword)
        {
            var browser = new Browser(Url);
            browser.Get("Account/Login");
            // A failed sign-in leaves the browser on the login page, which tests detect through
            // Url.
            browser.Post("Email=" + email, "Password=" + password, "LogInButton=Log in");
            return browser;
        }

        private static string Shell(string command, string args)
        {
            // The whole command line goes inside bash -c "..."; backslashes are doubled before
            // quotes are escaped, so the escapes just added are not doubled again. Only standard
            // output is read and returned, trimmed.
            var info = new ProcessStartInfo("bash", "-c \"" + command + " " + args.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, which is read back and released
            // for the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Sends kill -TERM to the started bash process, waits up to 30 seconds, then deletes
            // the whole run folder.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(30000);
            Directory.Delete(run, true);
        }
    }

    public class Upload
    {
        /// <summary>
        /// Field is the control's name inside MainContent; Post adds the ctl00$MainContent$ prefix.
        /// </summary>
        public string Field, FileName, ContentType;
        public byte[] Data;
    }

    /// <summary>
    /// Keeps cookies, follows redirects and posts the current page's form back with its hidden
    /// fields, as a browser does. A field name without '$' is a control of MainContent.
    /// </summary>
    public class Browser
    {
        private readonly HttpClient http;
        public Uri Url { get; private set; }
        public HttpResponseMessage Response { get; private set; }
        public byte[] Body { get; private set; }
        public string Html { get { return Encoding.UTF8.GetString(Body); } }

        public Browser(string baseUrl)
        {
            // The handler does not follow redirects, so Send follows them itself and Url tracks
            // the final page; the cookie container keeps the sign-in between requests.
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
            Url = new Uri(baseUrl);
        }

        public string Get(string url)
        {
            // url is resolved against the current Url, so 'Registrations' stays in the current
            // folder and a leading '/' starts from the root.
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url, url)));
        }

        public string Post(params string[] fields)
        {
            return Post(null, fields);
        }

        public string Post(Upload upload, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            // Resends the current page's hidden inputs, matched with name, id and value in that
            // order and HTML-decoded; a field the caller gives with the same name replaces one, as
            // __EVENTTARGET does for postbacks.
            foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                if (!fields.Any(f => f.StartsWith(hidden.Groups[1].Value + "=")))
                    form.Add(new StringContent(HttpUtility.HtmlDecode(hidden.Groups[2].Value)), hidden.Groups[1].Value);
            }
            foreach (string field in fields)
            {
                // Each field must contain '='; the value is everything after the first one, so
                // values may themselves contain '='.
                string name = field.Substring(0, field.IndexOf('='));
                // Names starting with '__' or containing '$' are sent as given, and all others get
                // the MainContent prefix.
                form.Add(new StringContent(field.Substring(name.Length + 1)), name.StartsWith("__") || name.Contains("$") ? name : "ctl00$MainContent$" + name);
            }
            if (upload != null)
            {
                var file = new ByteArrayContent(upload.Data);
                file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(upload.ContentType);
                form.Add(file, "ctl00$MainContent$" + upload.Field, upload.FileName);
            }
            // The post goes to the current page's form action, decoded and resolved against Url.
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
            return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action)) { Content = form });
        }

        private string Send(HttpRequestMessage request)
        {
            // Url is updated before sending, so after a chain of redirects it holds the last
            // request's address.
            Url = request.RequestUri;
            Response = http.SendAsync(request).Result;
            Body = Response.Content.ReadAsByteArrayAsync().Result;
            // Any 3xx response is followed with a GET to its Location, resolved against the
            // request just made.
            if ((int)Response.StatusCode / 100 == 3)
                return Get(Response.Headers.Location.OriginalString);
            return Html;
        }
    }
}
