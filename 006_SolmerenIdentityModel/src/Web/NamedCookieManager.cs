/*
 * Binds the base cookie operations to one cookie name fixed at construction, so callers load, save
 * and delete without repeating it. The name must be non-empty. Save rejects empty content before
 * delegating, and the expiry overload passes its time straight through to the base Save.
 */
namespace Solmeren.IdentityModel.Web
{
    using System;

    internal class NamedCookieManager : CookieManager
    {
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private string cookieName;

        public NamedCookieManager(string cookieName)
        {
            if (string.IsNullOrEmpty(cookieName)) throw new ArgumentNullException("cookieName");

            this.cookieName = cookieName;
        }

        public string CookieName
        {
            get
            {
                return this.cookieName;
            }
        }

        public void Delete()
        {
            Delete(this.cookieName);
        }

        public string Load()
        {
            return Load(this.cookieName);
        }

        public void Save(string cookieContent)
        {
            if (string.IsNullOrEmpty(cookieContent)) throw new ArgumentNullException("cookieContent");
            Save(this.cookieName, cookieContent);
        }

        public void Save(string cookieContent, DateTime expiryTime)
        {
            if (string.IsNullOrEmpty(cookieContent)) throw new ArgumentNullException("cookieContent");
            Save(this.cookieName, cookieContent, expiryTime);
        }
    }
}
