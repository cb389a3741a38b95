using System;
using Veldalin.Api.Models;

namespace Veldalin.Api.Auth
{
    /// <summary>
    /// Carries the session of a <see cref="IAuthRepository.SessionAuthenticated"/> event.
    /// </summary>
    public class SessionEventArgs : EventArgs
    {
        public SessionEventArgs(OAuthSession session)
        {
            Session = session;
        }

        public OAuthSession Session { get; }
    }
}
