// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): TokenReplayCache (in-memory, expiring) and SecurityTokenCache.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;

    public class TokenReplayCache
    {
        private readonly Dictionary<string, KeyValuePair<SecurityToken, DateTime>> entries = new Dictionary<string, KeyValuePair<SecurityToken, DateTime>>();

        public bool TryAdd(string key, SecurityToken securityToken, DateTime expirationTime)
        {
            lock (this.entries)
            {
                this.Purge();
                if (this.entries.ContainsKey(key)) return false;
                this.entries.Add(key, new KeyValuePair<SecurityToken, DateTime>(securityToken, expirationTime.ToUniversalTime()));
                return true;
            }
        }

        public bool TryFind(string key)
        {
            lock (this.entries)
            {
                this.Purge();
                return this.entries.ContainsKey(key);
            }
        }

        private void Purge()
        {
            var now = DateTime.UtcNow;
            var expired = new List<string>();
            foreach (var e in this.entries) if (e.Value.Value <= now) expired.Add(e.Key);
            foreach (var k in expired) this.entries.Remove(k);
        }
    }

    public abstract class SecurityTokenCache
    {
        public abstract void ClearEntries();
        public abstract bool TryAddEntry(object key, SecurityToken value);
        public abstract bool TryGetAllEntries(object key, out IList<SecurityToken> tokens);
        public abstract bool TryGetEntry(object key, out SecurityToken value);
        public abstract bool TryRemoveAllEntries(object key);
        public abstract bool TryRemoveEntry(object key);
        public abstract bool TryReplaceEntry(object key, SecurityToken newValue);
    }
}
