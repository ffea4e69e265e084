/*
 * Describes one relying party in a WS-Federation session: its realm, an optional name, an absolute
 * sign-out cleanup Uri, and an optional return Uri. The realm and cleanup Uri are always
 * serialized; the name is written only when non-empty and the return Uri only when non-null. The
 * deserialization constructor reads those two optional members only when their keys are present,
 * and the contract invariant requires a non-null realm and an absolute cleanup Uri.
 */
namespace Solmeren.IdentityModel.Web.Session
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Runtime.Serialization;

    [Serializable]
    [SessionSerizlizable("WFP")]
    sealed internal class WSFederationSessionParticipant : ISerializable, ISessionParticipant
    {
        private const string RealmKey = "r";
        private const string NameKey = "n";
        private const string SignOutCleanupKey = "o";
        private const string ReturnKey = "t";

        private Uri realm;
        private string name;
        private Uri signOutCleanup;
        private Uri returnUrl;

        /// <summary>
        /// The name and return Uri may be null; only the realm and an absolute cleanup Uri are
        /// required.
        /// </summary>
        public WSFederationSessionParticipant(Uri realm, string name, Uri signOutCleanup, Uri returnUrl)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(signOutCleanup != null, "signOutCleanup");
            Contract.Requires<ArgumentException>(signOutCleanup.IsAbsoluteUri, "signOutCleanup");
           
            this.realm = realm;
            this.name = name;
            this.signOutCleanup = signOutCleanup;
            this.returnUrl = returnUrl;
        }

        public WSFederationSessionParticipant(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info");
            
            // Collect the names of the members actually present in the serialized data.
            var l = new System.Collections.Generic.List<string>(info.MemberCount);
            var e = info.GetEnumerator();
            while (e.MoveNext())
            {
                l.Add(e.Name);
            }

            // Required member; a missing "r" makes GetString throw SerializationException.
            this.realm = new Uri(info.GetString(RealmKey));
            // Only add those members if present - null check
            if (l.Contains(NameKey))
            {
                this.name = info.GetString(NameKey);
            }

            // The Uri string constructor accepts only absolute text, so a stored cleanup value
            // that is relative makes deserialization throw instead of breaking the invariant.
            this.signOutCleanup = new Uri(info.GetString(SignOutCleanupKey));

            // Only add those members if present - null check
            if (l.Contains(ReturnKey))
            {
                this.returnUrl = new Uri(info.GetString(ReturnKey));
            }
        }

        #region Properties

        public Uri Realm
        {
            get { return this.realm; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public Uri SignOutCleanup
        {
            get { return this.signOutCleanup; }
        }

        public Uri ReturnUrl
        {
            get { return this.returnUrl; }
        }
        
        #endregion

        #region ISerializable methods

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null);

            // The realm is stored with ToString and parsed back with the Uri string constructor.
            info.AddValue(RealmKey, this.realm.ToString());

            // Only add those members if present - null check
            if (!string.IsNullOrEmpty(this.name))
            {
                // An empty name is not written, so after a round trip it comes back as null,
                // because the field is left unassigned.
                info.AddValue(NameKey, this.name);
            }

            info.AddValue(SignOutCleanupKey, this.signOutCleanup.OriginalString);

            // Only add those members if present - null check
            if (this.returnUrl != null)
            {
                info.AddValue(ReturnKey, this.returnUrl.OriginalString);
            }
        }

        #endregion

        /// <summary>
        /// Code Contracts checks these conditions when public members of this type exit.
        /// </summary>
        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
            Contract.Invariant(this.realm != null);
            Contract.Invariant(this.signOutCleanup != null);
            Contract.Invariant(this.signOutCleanup.IsAbsoluteUri);
        }
    }
}
