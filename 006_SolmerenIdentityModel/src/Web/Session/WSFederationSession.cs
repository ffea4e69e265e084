/*
 * Tracks the WS-Federation relying parties a user signed into, at most one per realm, plus an
 * optional sign-out target. GetObjectData always writes the participant array and writes the
 * target only when set. The deserialization constructor uses the member count to tell whether a
 * target was stored, and OnDeserializedMethod rebuilds the working collection from the array.
 */
namespace Solmeren.IdentityModel.Web.Session
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the internal model used to support WS-Federation.
    /// </summary>
    [Serializable]
    [SessionSerizlizable("WF")]
    internal sealed class WSFederationSession : ISerializable, ISession
    {
        public const string Key = "WF";
        
        private const string ParticipantsKey = "p";
        
        private const string SignOutTargetKey = "t";

        /// <summary>
        /// Because the class implements ISerializable, only what GetObjectData writes is stored;
        /// this collection is rebuilt from participants after deserialization.
        /// </summary>
        private Collection<WSFederationSessionParticipant> sessionParticipants;

        private Uri signOutTarget;

        private WSFederationSessionParticipant[] participants;

        public WSFederationSession() 
        {
            this.sessionParticipants = new Collection<WSFederationSessionParticipant>();
        }

        public WSFederationSession(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires<ArgumentNullException>(info != null, "info");

            this.participants = (WSFederationSessionParticipant[])info.GetValue(ParticipantsKey, typeof(WSFederationSessionParticipant[]));
            // "p" is always written, so a count of two means "t" is present as well. Example:
            // participants plus a target gives 2 and the target is read; participants alone gives
            // 1 and the target stays null.
            if (info.MemberCount == 2)
            {
                var t = info.GetString(SignOutTargetKey);
                this.signOutTarget = new Uri(t);
            }
        }

        public Uri SignOutTarget
        {
            get
            {
                return this.signOutTarget;
            }

            set
            {
                this.signOutTarget = value;
            }
        }

        public ReadOnlyCollection<WSFederationSessionParticipant> SessionParticipants
        {
            get
            {
                return new ReadOnlyCollection<WSFederationSessionParticipant>(this.sessionParticipants);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null);
            
            info.AddValue(ParticipantsKey, this.sessionParticipants.ToArray());
            if (this.signOutTarget != null)
            {
                // OriginalString keeps the target's exact text, which the Uri string constructor
                // parses back on load.
                info.AddValue(SignOutTargetKey, this.signOutTarget.OriginalString);
            }
        }

        /// <summary>
        /// The first participant added for a realm wins; later ones with an equal realm are
        /// dropped, even if their name or Uris differ.
        /// </summary>
        public void Add(WSFederationSessionParticipant participant)
        {
            Contract.Requires<ArgumentNullException>(participant != null, "participant");
            
            // no wreq:fed check if we already have the realm in our session
            foreach(var p in this.sessionParticipants)
            {
                if (p.Realm == participant.Realm)
                {
                    return;
                }
            }

            this.sessionParticipants.Add(participant);
        }

        public bool IsEmpty
        {
            get
            {
                // True when there are no participants and no sign-out target.
                return this.sessionParticipants.Count == 0 && this.signOutTarget == null;
            }
        }

        /// <summary>
        /// Participants of any other type are ignored without error.
        /// </summary>
        public void Add(ISessionParticipant participant)
        {
            var wfedPart = participant as WSFederationSessionParticipant;
            if (wfedPart != null)
            {
                this.Add(wfedPart);
            }
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            Contract.Assert(this.participants != null);
            // participants cannot be null here, because "p" is always written and its read is not
            // guarded.
            this.sessionParticipants = new Collection<WSFederationSessionParticipant>(this.participants.ToList());
        }
    }
}
