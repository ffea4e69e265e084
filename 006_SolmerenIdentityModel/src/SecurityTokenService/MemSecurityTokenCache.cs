/*
 * Holds at most one security token per key in a Dictionary, with every read and write taken under
 * one private lock. Expiry is handled lazily: TryAddEntry and TryGetEntry both go through
 * TryGetValidEntry, which deletes an entry whose ValidTo is no longer after DateTime.UtcNow at the
 * moment it is looked at. No timer or sweep runs. TryReplaceEntry and the remove methods act on
 * whatever is stored, expired or not. The "All" variants behave like the single-entry ones because
 * a key never maps to more than one token.
 */
namespace Solmeren.IdentityModel.SecurityTokenService
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// Keeps tokens in memory, one per key, for the life of the instance. A token counts as gone
    /// once it is no longer valid.
    /// </summary>
    public class MemSecurityTokenCache : SecurityTokenCache
    {
        /// <summary>
        /// Keys match by the key object's Equals and GetHashCode; all access goes through syncRoot,
        /// because Dictionary is not safe for concurrent writers.
        /// </summary>
        private readonly Dictionary<object, SecurityToken> entries = new Dictionary<object, SecurityToken>();
        /// <summary>
        /// A private lock object, so code outside the class cannot take the same lock.
        /// </summary>
        private readonly object syncRoot = new object();

        public override bool TryAddEntry(object key, SecurityToken value)
        {
            // Null key or value gives false rather than an exception; a null key would otherwise
            // make the Dictionary throw.
            if (key == null || value == null)
            {
                return false;
            }

            lock (this.syncRoot)
            {
                SecurityToken existing;
                // An expired entry under the key is removed by this check, so the add then
                // succeeds over it; only a still-valid token makes the add fail.
                if (this.TryGetValidEntry(key, out existing))
                {
                    return false;
                }

                this.entries[key] = value;
                return true;
            }
        }

        public override bool TryGetEntry(object key, out SecurityToken value)
        {
            // Assigned before the early return, because an out parameter must be set on every
            // path.
            value = null;
            if (key == null)
            {
                return false;
            }

            lock (this.syncRoot)
            {
                // The lock is needed even for this read, since TryGetValidEntry may remove an
                // expired entry.
                return this.TryGetValidEntry(key, out value);
            }
        }

        public override bool TryGetAllEntries(object key, out IList<SecurityToken> tokens)
        {
            // The list is never null: empty when false is returned, one token when true.
            tokens = new List<SecurityToken>();
            SecurityToken token;
            // Reuses TryGetEntry for the null check, the lock and the expiry rule.
            if (this.TryGetEntry(key, out token))
            {
                tokens.Add(token);
                return true;
            }

            return false;
        }

        public override bool TryRemoveEntry(object key)
        {
            if (key == null)
            {
                return false;
            }

            lock (this.syncRoot)
            {
                // Removes an expired entry too; returns false only when the key is absent.
                return this.entries.Remove(key);
            }
        }

        public override bool TryRemoveAllEntries(object key)
        {
            return this.TryRemoveEntry(key);
        }

        public override bool TryReplaceEntry(object key, SecurityToken newValue)
        {
            if (key == null || newValue == null)
            {
                return false;
            }

            lock (this.syncRoot)
            {
                // Unlike TryAddEntry, this overwrites any existing token and adds the key if
                // absent, so it returns true for any non-null input.
                this.entries[key] = newValue;
                return true;
            }
        }

        public override void ClearEntries()
        {
            lock (this.syncRoot)
            {
                this.entries.Clear();
            }
        }

        /// <summary>
        /// Gets the entry if it is still valid; an expired one is dropped. Call under the lock.
        /// </summary>
        private bool TryGetValidEntry(object key, out SecurityToken value)
        {
            if (this.entries.TryGetValue(key, out value))
            {
                // Strict comparison with no clock skew: a token whose ValidTo is 10:00:00 UTC is
                // already treated as gone at exactly 10:00:00 UTC.
                if (value.ValidTo > DateTime.UtcNow)
                {
                    return true;
                }

                // This removal during a lookup is why callers must hold syncRoot.
                this.entries.Remove(key);
                value = null;
            }

            return false;
        }
    }
}
