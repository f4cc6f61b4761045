using System;
using System.IO;
using System.Web;
using System.Web.Routing;

namespace TechSite
{
    public class Global : HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {
            // The site root shows the public registration page, and every page also answers at
            // its extensionless URL (a folder's Default page at the folder's own URL too).
            RouteTable.Routes.MapPageRoute("Root", "", "~/Registration/Default.aspx");
            // A submit at the root redirects (relative URL) to /RegistrationComplete.aspx.
            RouteTable.Routes.MapPageRoute("RootComplete", "RegistrationComplete.aspx", "~/Registration/RegistrationComplete.aspx");
            string root = HttpRuntime.AppDomainAppPath;
            foreach (string file in Directory.GetFiles(root, "*.aspx", SearchOption.AllDirectories))
            {
                string page = file.Substring(root.Length).TrimStart('/').Replace('\\', '/');
                string url = page.Substring(0, page.Length - ".aspx".Length);
                RouteTable.Routes.MapPageRoute(url, url, "~/" + page);
                if (url.EndsWith("/Default"))
                {
                    string folder = url.Substring(0, url.Length - "/Default".Length);
                    RouteTable.Routes.MapPageRoute(folder, folder, "~/" + page);
                }
            }
        }
    }
}
