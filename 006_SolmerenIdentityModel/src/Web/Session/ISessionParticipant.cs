/*
 * Declares a session participant that exposes a single member, its realm as a Uri.
 */
using System;
using System.Web;

namespace Solmeren.IdentityModel.Web.Session
{
    public interface ISessionParticipant
    {
        Uri Realm { get; }
    }
}
