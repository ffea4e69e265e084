/*
 * Records the progress of a SAML2 logout: the realm and request id that started it, the realm and
 * request id currently being handled, and a flag for partial logout. The initial values are fixed
 * at construction, while the current values and the flag are set as logout proceeds. GetObjectData
 * always writes the flag and writes the Uris as absolute strings and the ids as their values only
 * when they are non-null. The deserialization constructor rebuilds each reference member only when
 * its key is present.
 */
namespace Solmeren.IdentityModel.Web.Session
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Runtime.Serialization;
    using Microsoft.IdentityModel.Tokens.Saml2;

    [Serializable]
    [SessionSerizlizable("S2LC")]
    internal sealed class Saml2SessionLogoutContext : ISerializable
    {
        /// <summary>
        /// Short member names used in the serialized data; changing them breaks reading contexts
        /// that were already stored.
        /// </summary>
        private const string InitialRealmKey = "ir";
        private const string InitialRequestIdKey = "ii";
        private const string CurrentRealmKey = "cr";
        private const string CurrentRequestIdKey = "ci";
        private const string PartialLogoutKey = "pl";

        private Uri currentRealm;

        private Saml2Id currentRequestId;

        private Uri initialRealm;

        private Saml2Id initialRequestId;

        private bool partialLogout;

        /// <summary>
        /// Only the initial realm is required; the initial request id may be null, and
        /// GetObjectData then omits it.
        /// </summary>
        public Saml2SessionLogoutContext(Uri initialRealm, Saml2Id initialRequestId)
        {
            Contract.Requires<ArgumentNullException>(initialRealm != null, "initialRealm");

            this.initialRealm = initialRealm;
            this.initialRequestId = initialRequestId;
        }

        /// <summary>
        /// The flag is read with no presence check because GetObjectData always writes it; data
        /// without "pl" makes GetBoolean throw.
        /// </summary>
        public Saml2SessionLogoutContext(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info");

            // Collect the names of the members actually present in the serialized data.
            var l = new List<string>(info.MemberCount);
            var e = info.GetEnumerator();
            while (e.MoveNext())
            {
                l.Add(e.Name);
            }

            // Partial logout is a value type, so we can set it directly
            this.partialLogout = info.GetBoolean(PartialLogoutKey);

            // The four reference members are optional, since GetObjectData skips each one that is
            // null; a missing key leaves that field null.
            if (l.Contains(InitialRealmKey))
            {
                this.initialRealm = new Uri(info.GetString(InitialRealmKey));
            }

            if (l.Contains(InitialRequestIdKey))
            {
                this.initialRequestId = new Saml2Id(info.GetString(InitialRequestIdKey));
            }

            if (l.Contains(CurrentRealmKey))
            {
                this.currentRealm = new Uri(info.GetString(CurrentRealmKey));
            }

            if (l.Contains(CurrentRequestIdKey))
            {
                this.currentRequestId = new Saml2Id(info.GetString(CurrentRequestIdKey));
            }
        }

        public Uri InitialRealm
        {
            get { return this.initialRealm; }
        }

        public Saml2Id InitialRequestId
        {
            get { return this.initialRequestId; }
        }

        public Uri CurrentRealm
        {
            get
            {
                return this.currentRealm;
            }

            set
            {
                this.currentRealm = value;
            }
        }

        public Saml2Id CurrentRequestId
        {
            get
            {
                return this.currentRequestId;
            }

            set
            {
                this.currentRequestId = value;
            }
        }

        public bool PartialLogout
        {
            get
            {
                return this.partialLogout;
            }

            set
            {
                this.partialLogout = value;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null);
            // Written unconditionally, which the deserialization constructor relies on.
            info.AddValue(PartialLogoutKey, this.partialLogout);
            if (this.initialRealm != null)
            {
                // AbsoluteUri throws for a relative Uri, so both realms must be absolute before a
                // context can be serialized.
                info.AddValue(InitialRealmKey, this.initialRealm.AbsoluteUri);
            }

            if (this.initialRequestId != null)
            {
                // Only the string value of the Saml2Id is stored; reading rebuilds a new Saml2Id
                // from it.
                info.AddValue(InitialRequestIdKey, this.initialRequestId.Value);
            }

            if (this.currentRealm != null)
            {
                info.AddValue(CurrentRealmKey, this.currentRealm.AbsoluteUri);
            }

            if (this.currentRequestId != null)
            {
                info.AddValue(CurrentRequestIdKey, this.currentRequestId.Value);
            }
        }
    }
    
}
