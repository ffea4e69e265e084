/*
 * Stores a string in a cookie under a fresh Guid-based name and returns that Guid, which callers
 * then pass to Load or Delete; each Save creates a separate cookie.
 */
using System;

namespace Solmeren.IdentityModel.Web
{
	internal sealed class ContextCookieManager : CookieManager
	{
		private const string CookieName = "ABCSTSCtx";

		public void Delete(Guid contextGuid)
		{
			Delete(GetName(contextGuid));
        }

		public string Load(Guid contextGuid)
		{
			return Load(GetName(contextGuid));
		}

		public Guid Save(string context)
		{
            if (string.IsNullOrEmpty(context)) throw new ArgumentNullException("context");

            Guid contextGuid = Guid.NewGuid();
            this.Save(this.GetName(contextGuid), context);
            return contextGuid;
		}

        private string GetName(Guid contextGuid)
        {
            // The Guid is appended after the fixed prefix in its default hyphenated form.
            return CookieName + contextGuid;
        }
	}
}
