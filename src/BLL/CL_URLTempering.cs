using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace BLL
{
    /// <summary>
    /// Tamper-proof query strings: a keyed hash (HMAC-SHA256, key from the UrlDigestKey setting) of
    /// the URL travels with it as Digest.
    /// </summary>
    public static class CL_URLTempering
    {
        public static string CreateTamperProofQryStringURL(string url)
        {
            return url + "&Digest=" + Digest(url);
        }

        public static bool EnsureURLNotTampereding(string url, string digest)
        {
            return string.Equals(Digest(url), digest, StringComparison.OrdinalIgnoreCase);
        }

        private static string Digest(string url)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["UrlDigestKey"])))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
            }
        }
    }
}
