/*
 * Describes one service provider's part of a user's SAML2 session: its realm, the subject's full
 * name identifier, and the set of session indexes issued for it. GetObjectData always writes the
 * realm, the identifier value and the index array, and writes the other identifier fields only
 * when they are set. The deserialization constructor reads the required members directly, reads
 * the optional ones when present, and keeps the indexes in idx. OnDeserializedMethod then turns
 * idx into the HashSet. A format string that is not an absolute Uri is logged and dropped instead
 * of failing the load.
 */
namespace Solmeren.IdentityModel.Web.Session
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Runtime.Serialization;
    using static Diagnostic.DiagnosticTools;
    using Microsoft.IdentityModel.Tokens.Saml2;

    [Serializable]
    [SessionSerizlizable("S2P")]
    internal sealed class Saml2SessionParticipant : ISerializable, ISessionParticipant
    {
        private const string RealmKey = "r";
        private const string SubjectNameIdentifierValueKey = "s1";
        private const string SubjectNameIdentifierFormatKey = "s2";
        private const string SubjectNameIdentifierNameQualifierKey = "s3";
        private const string SubjectNameIdentifierSPNameQualifierKey = "s4";
        private const string SubjectNameIdentifierSPProvidedIdKey = "s5";
        private const string SessionIndexKey = "i";

        /// <summary>
        /// The realm and subject name identifier together are what Saml2Session matches
        /// participants on.
        /// </summary>
        private readonly Uri realm;
        
        /// <summary>
        /// Exposed directly through SessionIndexes, so Saml2Session adds and removes indexes on
        /// this set in place.
        /// </summary>
        private HashSet<string> sessionIndexes;

        private Saml2NameIdentifier subjectNameIdentifier;

        /// <summary>
        /// Helper variable used for deserialization
        /// </summary>
        private string[] idx;

        /// <summary>
        /// Chains with a null session index, so the participant starts with an empty index set.
        /// </summary>
        public Saml2SessionParticipant(Uri realm, Saml2NameIdentifier subjectNameIdentifier) 
            : this(realm, subjectNameIdentifier, null)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");
        }

        public Saml2SessionParticipant(Uri realm, Saml2NameIdentifier subjectNameIdentifier, string sessionIndex)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");

            this.realm = realm;
            this.subjectNameIdentifier = subjectNameIdentifier;
            this.sessionIndexes = new HashSet<string>();
            // A null or empty index is not stored, so a participant can exist with no session
            // indexes.
            if (!string.IsNullOrEmpty(sessionIndex))
            {
                this.sessionIndexes.Add(sessionIndex);
            }
        }

        /// <summary>
        /// The realm, identifier value and index array are required; GetString and GetValue throw
        /// SerializationException if any of them is missing.
        /// </summary>
        public Saml2SessionParticipant(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info");

            // Collect the names of the members actually present in the serialized data.
            var l = new List<string>(info.MemberCount);
            var e = info.GetEnumerator();
            while (e.MoveNext())
            {
                l.Add(e.Name);
            }

            this.realm = new Uri(info.GetString(RealmKey));

            // The only required member set
            this.subjectNameIdentifier = new Saml2NameIdentifier(info.GetString(SubjectNameIdentifierValueKey));
            // The format is optional because GetObjectData writes it only when it is non-null.
            if (l.Contains(SubjectNameIdentifierFormatKey))
            {
                var fmt = info.GetString(SubjectNameIdentifierFormatKey);
                if (fmt != null)
                {
                    Uri f;
                    // GetObjectData writes Format as AbsoluteUri, so only absolute strings are
                    // accepted here. Anything else is logged and Format stays unset, which means
                    // Find will compare this participant with a null format.
                    if (Uri.TryCreate(fmt, UriKind.Absolute, out f))
                    {
                        this.subjectNameIdentifier.Format = f;
                    }
                    else
                    {
                        LogUtil.Write(string.Format("Ignoring Invalid SubjectNameIdentifierFormat Uri '{0}' in SAML2 session cookie.", fmt));
                    }
                }
            }

            // Each qualifier is written only when non-empty, so an empty value is not restored
            // from stored data.
            if (l.Contains(SubjectNameIdentifierNameQualifierKey))
            {
                this.subjectNameIdentifier.NameQualifier = info.GetString(SubjectNameIdentifierNameQualifierKey);
            }

            if (l.Contains(SubjectNameIdentifierSPNameQualifierKey))
            {
                this.subjectNameIdentifier.SPNameQualifier = info.GetString(SubjectNameIdentifierSPNameQualifierKey);
            }
            
            if (l.Contains(SubjectNameIdentifierSPProvidedIdKey))
            {
                this.subjectNameIdentifier.SPProvidedId = info.GetString(SubjectNameIdentifierSPProvidedIdKey);
            }

            // The array is held in idx until OnDeserializedMethod builds the HashSet from it.
            this.idx = (string[])info.GetValue(SessionIndexKey, typeof(string[]));
        }

        public Uri Realm
        {
            get
            {
                Contract.Ensures(Contract.Result<Uri>() != null);
                return this.realm;
            }
        }

        public HashSet<string> SessionIndexes
        {
            get
            {
                return this.sessionIndexes;
            }
        }

        public Saml2NameIdentifier SubjectNameIdentifier
        {
            get
            {
                return this.subjectNameIdentifier;
            }
        }

        public override int GetHashCode()
        {
            // Only the realm feeds the hash, so participants with the same realm and different
            // subjects share a hash code; Equals is not overridden, so equality stays by
            // reference.
            return this.realm.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null);

            // Written with ToString and read back with the Uri string constructor.
            info.AddValue(RealmKey, this.realm.ToString());
           
            // Required, so there is no if around that
            info.AddValue(SubjectNameIdentifierValueKey, this.subjectNameIdentifier.Value);

            // Written as AbsoluteUri, which matches the absolute-only TryCreate used when reading.
            if (this.subjectNameIdentifier.Format != null)
            {
                info.AddValue(SubjectNameIdentifierFormatKey, this.subjectNameIdentifier.Format.AbsoluteUri);
            }

            if (!string.IsNullOrEmpty(this.subjectNameIdentifier.NameQualifier))
            {
                info.AddValue(SubjectNameIdentifierNameQualifierKey, this.subjectNameIdentifier.NameQualifier);
            }
            
            if (!string.IsNullOrEmpty(this.subjectNameIdentifier.SPNameQualifier))
            {
                info.AddValue(SubjectNameIdentifierSPNameQualifierKey, this.subjectNameIdentifier.SPNameQualifier);
            }

            if (!string.IsNullOrEmpty(this.subjectNameIdentifier.SPProvidedId))
            {
                info.AddValue(SubjectNameIdentifierSPProvidedIdKey, this.subjectNameIdentifier.SPProvidedId);
            }

            // Always written, even when empty, because the deserialization constructor reads "i"
            // with no presence check and OnDeserializedMethod asserts the result is non-null.
            info.AddValue(SessionIndexKey, this.sessionIndexes.ToArray());
        }

        /// <summary>
        /// Restores deserialized objects.
        /// </summary>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> instance.</param>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // idx comes from the required "i" member read in the deserialization constructor.
            Contract.Assert(this.idx != null);
            this.sessionIndexes = new HashSet<string>(this.idx);
        }
    }
}
