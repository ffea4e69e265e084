/*
 * Keeps one user's SAML2 session: the participants it signed into, each identified by realm and
 * full name identifier with its own set of session indexes, plus an optional logout context. Add
 * merges session indexes into a participant that already matches, and Find and both Remove
 * overloads use the same field-by-field match. Serialization writes only non-empty members under
 * short keys. The deserialization constructor copies what is present into the participants array,
 * and OnDeserialized then builds the working collection from that array, because the constructor
 * never sets sessionParticipants.
 */
namespace Solmeren.IdentityModel.Web.Session
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Runtime.Serialization;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// This class is an internal implementation of the ISession and used to persist the <see cref="Saml2SessionParticipant"/>
    /// </summary>
    [Serializable]
    [SessionSerizlizable("S2")]
    internal sealed class Saml2Session : ISerializable, ISession
    {
        /// <summary>
        /// Same value as the SessionSerizlizable attribute on the class.
        /// </summary>
        public const string Key = "S2";
        
        /// <summary>
        /// These short names are the member names in the serialized data, so renaming them stops
        /// older stored sessions from loading their participants or logout context.
        /// </summary>
        private const string ParticipantsKey = "p";
        
        private const string LogoutContextKey = "l";

        /// <summary>
        /// Helper variable used for deserialization.
        /// </summary>
        private readonly Saml2SessionParticipant[] participants;

        /// <summary>
        /// Used to hold the <see cref="Saml2SessionParticipant"/>s
        /// </summary>
        [NonSerialized]
        private Collection<Saml2SessionParticipant> sessionParticipants;

        /// <summary>
        /// Null when no logout is in progress; IsEmpty and GetObjectData both check it.
        /// </summary>
        private Saml2SessionLogoutContext logoutContext;

        /// <summary>
        /// Deserialization does not run this constructor, so OnDeserializedMethod has to create the
        /// collection on that path.
        /// </summary>
        public Saml2Session() : base()
        {
            this.sessionParticipants = new Collection<Saml2SessionParticipant>();
        }

        /// <summary>
        /// Both members are optional because GetObjectData leaves out an empty participant list and
        /// a null logout context. Reading a missing name with GetValue throws
        /// SerializationException, so the present names are gathered first and each read is
        /// guarded.
        /// </summary>
        public Saml2Session(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info");

            // Collect the names of the members actually present in the serialized data.
            var l = new List<string>(info.MemberCount);
            var e = info.GetEnumerator();
            while (e.MoveNext())
            {
                l.Add(e.Name);
            }

            if (l.Contains(ParticipantsKey))
            {
                this.participants = (Saml2SessionParticipant[])info.GetValue(ParticipantsKey, typeof(Saml2SessionParticipant[]));
            }

            if (l.Contains(LogoutContextKey))
            {
                this.logoutContext = (Saml2SessionLogoutContext)info.GetValue(LogoutContextKey, typeof(Saml2SessionLogoutContext));
            }
        }

        public Saml2SessionLogoutContext LogoutContext
        {
            get 
            { 
                return this.logoutContext; 
            }

            set
            {
                this.logoutContext = value;
            }
        }
        
        public ReadOnlyCollection<Saml2SessionParticipant> SessionParticipants
        {
            get
            {
                // The wrapper is a read-only view of the live collection: callers see later
                // changes but cannot add or remove through it, and must use Add and Remove
                // instead.
                return new ReadOnlyCollection<Saml2SessionParticipant>(this.sessionParticipants);
            }
        }

        /// <summary>
        /// Looks for a participant with the same realm and name identifier. Example: the session
        /// holds realm R and subject X with indexes {a}; adding R and X with {b, c} keeps one
        /// participant with {a, b, c}. In that merge case the object passed in is not stored.
        /// </summary>
        public void Add(Saml2SessionParticipant participant)
        {
            Contract.Requires<ArgumentNullException>(participant != null, "participant");
            
            var p = this.Find(participant.Realm, participant.SubjectNameIdentifier);
            if (p == null)
            {
                this.sessionParticipants.Add(participant);
            }
            else
            {
                // add the session index
                foreach (var si in participant.SessionIndexes)
                {
                    // SessionIndexes is a HashSet, so an index already present is ignored rather
                    // than duplicated.
                    p.SessionIndexes.Add(si);
                }
            }
        }

        /// <summary>
        /// Returns the participant only if it matches on realm and name identifier and also holds
        /// this exact session index; otherwise it returns null.
        /// </summary>
        public Saml2SessionParticipant Find(Uri realm, Saml2NameIdentifier subjectNameIdentifier, string sessionIndex)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(sessionIndex), "sessionIndex");

            var p = this.Find(realm, subjectNameIdentifier);
            if (p == null)
            {
                return null;
            }

            if (!p.SessionIndexes.Contains(sessionIndex))
            {
                return null;
            }

            return p;
        }

        /// <summary>
        /// A linear scan that returns the first match. The realm and Format are compared with the
        /// Uri equality operator, and the value, both qualifiers and SPProvidedId are compared
        /// ordinally, so letter case matters and two nulls count as equal.
        /// </summary>
        public Saml2SessionParticipant Find(Uri realm, Saml2NameIdentifier subjectNameIdentifier)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");
            
            foreach(var p in this.sessionParticipants)
            {
                if (p.Realm == realm && 
                    string.Equals(p.SubjectNameIdentifier.Value, subjectNameIdentifier.Value, StringComparison.Ordinal) &&
                    p.SubjectNameIdentifier.Format == subjectNameIdentifier.Format &&
                    string.Equals(p.SubjectNameIdentifier.NameQualifier, subjectNameIdentifier.NameQualifier, StringComparison.Ordinal) &&
                    string.Equals(p.SubjectNameIdentifier.SPNameQualifier, subjectNameIdentifier.SPNameQualifier, StringComparison.Ordinal) &&
                    string.Equals(p.SubjectNameIdentifier.SPProvidedId, subjectNameIdentifier.SPProvidedId, StringComparison.Ordinal))
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Drops the matching participant together with all its session indexes; it does nothing
        /// when there is no match.
        /// </summary>
        public void Remove(Uri realm, Saml2NameIdentifier subjectNameIdentifier)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");
            
            var p = this.Find(realm, subjectNameIdentifier);
            if (p != null)
            {
                this.sessionParticipants.Remove(p);
            }
        }

        /// <summary>
        /// Removes one session index and drops the participant once its set is empty. Example: with
        /// {a, b}, removing a leaves {b}, and then removing b removes the participant. An unknown
        /// index leaves the set as it was, but a participant that already had no indexes is dropped
        /// anyway.
        /// </summary>
        public void Remove(Uri realm, Saml2NameIdentifier subjectNameIdentifier, string sessionIndex)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentNullException>(subjectNameIdentifier != null, "subjectNameIdentifier");
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(sessionIndex), "sessionIndex");

            var p = this.Find(realm, subjectNameIdentifier);
            if (p != null)
            {
                p.SessionIndexes.Remove(sessionIndex);
                if (p.SessionIndexes.Count == 0)
                {
                    this.sessionParticipants.Remove(p);
                }
            }
        }

        /// <summary>
        /// Skipping an empty list and a null context means an empty session writes no members at
        /// all, which the deserialization constructor must handle.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null);
            if (this.sessionParticipants.Count > 0)
            {
                info.AddValue(ParticipantsKey, this.sessionParticipants.ToArray());
            }

            if (this.logoutContext != null)
            {
                info.AddValue(LogoutContextKey, this.logoutContext);
            }
        }

        public bool IsEmpty
        {
            get 
            { 
                // True exactly when GetObjectData would write nothing.
                return this.sessionParticipants.Count == 0 && this.logoutContext == null; 
            }
        }

        #region ISession Members

        /// <summary>
        /// Participants of any other type are ignored without error.
        /// </summary>
        public void Add(ISessionParticipant participant)
        {
            var s2p = participant as Saml2SessionParticipant;
            if (s2p != null)
            {
                this.Add(s2p);
            }
        }

        #endregion

        /// <summary>
        /// Restores deserialized objects.
        /// </summary>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> instance.</param>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // The participants array stays null when the "p" member was absent, so an empty
            // collection is created to keep Add, Find and Remove working.
            if (this.participants != null)
            {
                this.sessionParticipants = new Collection<Saml2SessionParticipant>(this.participants.ToList());
            }
            else
            {
                this.sessionParticipants = new Collection<Saml2SessionParticipant>();
            }
        }
    }
}
