/*
 * Declares a session that reports whether it is empty and accepts added participants.
 */
using System;
using System.Web;

namespace Solmeren.IdentityModel.Web.Session
{

    public interface ISession
    {
        Boolean IsEmpty { get; }

        void Add(ISessionParticipant participant);
    }
}
