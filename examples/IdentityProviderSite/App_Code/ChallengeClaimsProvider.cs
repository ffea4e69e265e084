using System;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Service.SecurityTokenService;

/// <summary>
/// The site's claims provider: the user's claims as AspNetClaimsProvider gives them. A sign-in for the relying party
/// whose realm ends in "/Challenge.aspx" first asks the user a choice (a WS-Trust 1.4 choice challenge); the token service
/// asks no more once the request carries the answer.
/// </summary>
public class ChallengeClaimsProvider : AspNetClaimsProvider
{
    public override InteractiveChallenge GetInteraciveChallenge(IClaimsPrincipal principal, RequestSecurityToken request)
    {
        if (request.AppliesTo == null || !request.AppliesTo.Uri.AbsolutePath.EndsWith("/Challenge.aspx", StringComparison.Ordinal))
        {
            return null;
        }

        var challenge = new InteractiveChallenge { Title = "Sign in as" };
        challenge.ChoiseChallenge.Add(new ChoiseChallenge("urn:solmeren:example:role", "Role", new[] { new ChoiseItem("reader", "Reader"), new ChoiseItem("editor", "Editor") }, true));
        return challenge;
    }
}
