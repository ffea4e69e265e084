/*
 * Base class for the cookie managers in this namespace: it turns strings into bytes and back and
 * hands them to a chunked cookie handler from Microsoft.IdentityModel.Web, which can spread one
 * value across several cookies. Subclasses fix the cookie names and the format of the stored text.
 * Save and Load are paired: Save writes the text through a StreamWriter (UTF-8 by default) and
 * Load reads the bytes back with a StreamReader.
 */
using System;
using System.IO;
using System.Web;
using Microsoft.IdentityModel.Web;

namespace Solmeren.IdentityModel.Web
{
    internal class CookieManager
    {
        /// <summary>
        /// Each manager instance has its own handler, configured once in the constructor.
        /// </summary>
        private readonly CookieHandler handler = new ChunkedCookieHandler();

        public CookieManager()
        {
            // Cookies are scoped to the application's virtual path, or to the site root when the
            // runtime gives no path. HideFromClientScript and RequireSsl make them HttpOnly and
            // Secure.
            handler.Path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            handler.Domain = null;
            handler.HideFromClientScript = true;
            handler.RequireSsl = true;
        }

        public void Delete(string cookieName)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");

            this.handler.Delete(cookieName);
        }

        public string Load(string cookieName)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");

            byte[] buffer = this.Read(cookieName);
            if (buffer != null)
            {
                using (var stream = new MemoryStream(buffer, false))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            // A missing cookie gives null, while a present but empty cookie gives an empty string.
            return null;
        }

        public byte[] Read(string cookieName)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");

            var buffer = this.handler.Read(cookieName);
            return buffer;
        }

        public void Save(string cookieName, string cookieContent)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");
            if (string.IsNullOrEmpty(cookieContent)) throw new ArgumentNullException("cookieContent");
            Save(cookieName, cookieContent, DateTime.MinValue);
        }

        public void Save(string cookieName, string cookieContent, DateTime expiryTime)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");
            if (string.IsNullOrEmpty(cookieContent)) throw new ArgumentNullException("cookieContent");

            byte[] buffer;
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(cookieContent);
                    writer.Flush();
                    // ToArray is taken after Flush so that characters still buffered in the writer
                    // are in the stream.
                    buffer = stream.ToArray();
                }
            }

            Write(cookieName, buffer, expiryTime);
        }

        public void Write(string cookieName, byte[] buffer, DateTime expiryTime)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");
            if (buffer == null) throw new ArgumentNullException("buffer");

            this.handler.Write(buffer, cookieName, expiryTime);
        }
    }
}
