/*
 * Stores security tokens in the process-wide ASP.NET cache, keyed by the string form of the key,
 * with each entry expiring at its token's ValidTo time. One lock object serializes add, get,
 * remove and replace on an instance, so the check-then-insert in TryAddEntry and the
 * remove-then-add in TryReplaceEntry are not interleaved with other calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.Web;
using System.Web.Caching;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.WSTrust.Caching
{
    public class WebSecurityTokenCache : SecurityTokenCache
    {
        private object syncRoot = new object();

        public WebSecurityTokenCache()
        {
        }

        public override bool TryAddEntry(object key, SecurityToken value)
        {
            if (key == null)
            {
                return false;
            }

            lock (syncRoot)
            {
                SecurityToken token;
                // An existing entry is kept, and the call returns false rather than overwriting
                // it.
                bool exists = TryGetEntry(key, out token);

                if (!exists)
                {
                    // Expiration is absolute with no sliding window. A token valid for ten more
                    // minutes drops out after ten minutes, however often it is read.
                    HttpRuntime.Cache.Insert(GetCacheKey(key), value, null, value.ValidTo, Cache.NoSlidingExpiration);
                }

                return !exists;
            }
        }

        public override bool TryGetEntry(object key, out SecurityToken value)
        {
            value = null;

            if (key == null)
            {
                return false;
            }

            lock (syncRoot)
            {
                // Expired or evicted entries come back as null, which counts as a miss.
                value = (SecurityToken)HttpRuntime.Cache.Get(GetCacheKey(key));

                return value != null;
            }
        }

        public override bool TryRemoveEntry(object key)
        {
            if (key == null)
            {
                return false;
            }

            lock (syncRoot)
            {
                return HttpRuntime.Cache.Remove(GetCacheKey(key)) != null;
            }
        }

        public override bool TryReplaceEntry(object key, SecurityToken newValue)
        {
            // Monitor locks are re-entrant, so the nested locks below succeed on this thread. A
            // null key makes both calls return false.
            lock (syncRoot)
            {
                TryRemoveEntry(key);
                return TryAddEntry(key, newValue);
            }
        }

        public override void ClearEntries()
        {
            throw new System.NotImplementedException();
        }

        public override bool TryGetAllEntries(object key, out IList<SecurityToken> tokens)
        {
            throw new System.NotImplementedException();
        }

        public override bool TryRemoveAllEntries(object key)
        {
            throw new System.NotImplementedException();
        }

        protected virtual string GetCacheKey(object key)
        {
            Contract.Requires<ArgumentNullException>(key != null);
            // Keys with equal ToString results share one cache slot.
            string cacheKey = key.ToString();
            return cacheKey;
        }
    }
}
