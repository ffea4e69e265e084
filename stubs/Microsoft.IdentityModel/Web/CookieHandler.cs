// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): CookieHandler and ChunkedCookieHandler, reading and writing
// binary values as cookies of the current HTTP request/response.
namespace Microsoft.IdentityModel.Web
{
    using System;
    using System.Text;
    using System.Web;

    public abstract class CookieHandler
    {
        protected CookieHandler()
        {
            this.Path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            this.HideFromClientScript = true;
            this.RequireSsl = true;
        }

        public string Domain { get; set; }
        public bool HideFromClientScript { get; set; }
        public string Path { get; set; }
        public bool RequireSsl { get; set; }

        public void Delete(string name)
        {
            this.Delete(name, CurrentContext());
        }

        public void Delete(string name, HttpContext context)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (context == null) throw new ArgumentNullException("context");
            this.DeleteCore(name, this.Path, this.Domain, context);
        }

        public byte[] Read(string name)
        {
            return this.Read(name, CurrentContext());
        }

        public byte[] Read(string name, HttpContext context)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (context == null) throw new ArgumentNullException("context");
            return this.ReadCore(name, context);
        }

        public void Write(byte[] value, string name, DateTime expirationTime)
        {
            this.Write(value, name, expirationTime, CurrentContext());
        }

        public void Write(byte[] value, string name, DateTime expirationTime, HttpContext context)
        {
            if (value == null) throw new ArgumentNullException("value");
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (context == null) throw new ArgumentNullException("context");
            this.WriteCore(value, name, this.Path, this.Domain, expirationTime, this.RequireSsl, this.HideFromClientScript, context);
        }

        protected abstract void DeleteCore(string name, string path, string domain, HttpContext context);

        protected abstract byte[] ReadCore(string name, HttpContext context);

        protected abstract void WriteCore(byte[] value, string name, string path, string domain, DateTime expirationTime, bool secure, bool httpOnly, HttpContext context);

        /// <summary>Cookie-safe text for bytes: base64 with '-', '_' and no padding.</summary>
        protected static string Encode(byte[] value)
        {
            // Cookies here hold base64 with '-' and '_' and no padding, unlike WIF's
            // ChunkedCookieHandler, which stores plain base64. A value written by this stub
            // therefore does not decode in WIF, while Decode here still accepts plain base64.
            return Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        protected static byte[] Decode(string value)
        {
            string s = value.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }

        private static HttpContext CurrentContext()
        {
            var context = HttpContext.Current;
            if (context == null) throw new InvalidOperationException("There is no current HTTP context.");
            return context;
        }
    }

    /// <summary>Splits a value over cookies name, name1, name2, ... of at most ChunkSize characters each.</summary>
    public class ChunkedCookieHandler : CookieHandler
    {
        public const int DefaultChunkSize = 2000;
        public const int MinimumChunkSize = 1000;

        private int chunkSize;

        public ChunkedCookieHandler()
            : this(DefaultChunkSize)
        {
        }

        public ChunkedCookieHandler(int chunkSize)
        {
            if (chunkSize < MinimumChunkSize) throw new ArgumentOutOfRangeException("chunkSize");
            this.chunkSize = chunkSize;
        }

        private static string ChunkName(string name, int index)
        {
            return index == 0 ? name : name + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override void DeleteCore(string name, string path, string domain, HttpContext context)
        {
            for (int i = 0; ; i++)
            {
                string chunkName = ChunkName(name, i);
                if (context.Request.Cookies[chunkName] == null) break;
                var cookie = new HttpCookie(chunkName, string.Empty) { Path = path, Expires = DateTime.UtcNow.AddDays(-1) };
                if (!string.IsNullOrEmpty(domain)) cookie.Domain = domain;
                context.Response.Cookies.Set(cookie);
            }
        }

        protected override byte[] ReadCore(string name, HttpContext context)
        {
            var text = new StringBuilder();
            for (int i = 0; ; i++)
            {
                HttpCookie cookie = context.Request.Cookies[ChunkName(name, i)];
                if (cookie == null || string.IsNullOrEmpty(cookie.Value)) break;
                text.Append(cookie.Value);
            }
            return text.Length == 0 ? null : Decode(text.ToString());
        }

        protected override void WriteCore(byte[] value, string name, string path, string domain, DateTime expirationTime, bool secure, bool httpOnly, HttpContext context)
        {
            string text = Encode(value);
            int count = 0;
            for (int offset = 0; offset < text.Length; offset += this.chunkSize, count++)
            {
                var cookie = new HttpCookie(ChunkName(name, count), text.Substring(offset, Math.Min(this.chunkSize, text.Length - offset)))
                {
                    Path = path,
                    Secure = secure,
                    HttpOnly = httpOnly,
                };
                if (!string.IsNullOrEmpty(domain)) cookie.Domain = domain;
                if (expirationTime != DateTime.MinValue) cookie.Expires = expirationTime;
                context.Response.Cookies.Set(cookie);
            }
            // Chunks left over from a longer earlier value are removed.
            for (int i = count; context.Request.Cookies[ChunkName(name, i)] != null; i++)
            {
                var stale = new HttpCookie(ChunkName(name, i), string.Empty) { Path = path, Expires = DateTime.UtcNow.AddDays(-1) };
                if (!string.IsNullOrEmpty(domain)) stale.Domain = domain;
                context.Response.Cookies.Set(stale);
            }
        }
    }
}
