/*
 * Runs SAML 2.0 single logout at the identity provider for one user's Saml2Session. Logout
 * receives an incoming LogoutRequest or LogoutResponse. ProcessRequest turns it into the next
 * message to send, and Logout wraps that message for HTTP GET delivery to the SAML2 logout
 * endpoint found in the relying party or claims provider trusts. The session's LogoutContext holds
 * the state shared across round trips. It is created when a participant starts logout and keeps
 * the initiator's realm and request Id, the participant currently being logged out, and whether
 * any participant failed. It is set to null when the final response is built. Each round trip
 * removes one participant from the session and sends it a LogoutRequest until none remain.
 */
namespace Solmeren.IdentityModel.Service.SingleLogoutService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.ServiceModel.Security;
    using System.Web;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Web;
    using Solmeren.IdentityModel.Web.Session;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Tokens.Saml2;

    internal class SingleLogoutService
    {
        /// <summary>
        /// Null when the user has no session; the process methods then answer with a Requester
        /// status.
        /// </summary>
        private readonly Saml2Session saml2Session;

        public SingleLogoutService(Saml2Session saml2Session)
        {
            this.saml2Session = saml2Session;
        }

        /// <summary>
        /// Returns the next outgoing message, ready for HTTP GET delivery. The relay state is
        /// copied onto it only when it is non-empty.
        /// </summary>
        internal HttpSaml2Message2 Logout(Saml2Message samlMessage, string relayState)
        {
            Contract.Requires<ArgumentNullException>(samlMessage != null);
            Contract.Requires(samlMessage is Saml2LogoutRequest || samlMessage is Saml2LogoutResponse);

            Contract.Assert(samlMessage.Issuer != null);
            // A LogoutResponse goes back to the issuer of an incoming request. A participant's
            // LogoutResponse continues a chain, whose final LogoutResponse goes to the initiator,
            // taken here because ProcessRequest clears the context when the chain ends. A
            // LogoutResponse outside a chain is answered to its issuer.
            Uri responseRealm = samlMessage is Saml2LogoutResponse && this.saml2Session != null && this.saml2Session.LogoutContext != null ? this.saml2Session.LogoutContext.InitialRealm : new Uri(samlMessage.Issuer.Value);
            Saml2Message response = this.ProcessRequest(samlMessage);

            HttpSaml2Message2 httpSamlMessage;
            // ProcessRequest yields either another participant's LogoutRequest, sent to that
            // participant's logout service, or the final LogoutResponse. Both are sent by HTTP GET.
            if (response is Saml2LogoutRequest)
            {
                // CurrentRealm was set by LogoutNextSessionParticipant in the same call, so it
                // names the participant this LogoutRequest goes to.
                httpSamlMessage = new HttpSaml2RequestMessage2(GetSamlLogoutEndpoint(this.saml2Session.LogoutContext.CurrentRealm).Location, response as Saml2LogoutRequest, HttpDeliveryMethods.GetRequest);
            }
            else
            {
                // Final responses, and the Requester or Success answers to a stray request, go to
                // responseRealm as chosen above.
                httpSamlMessage = new HttpSaml2ResponseMessage2(GetSamlLogoutEndpoint(responseRealm).Location, response as Saml2LogoutResponse, HttpDeliveryMethods.GetRequest);
            }

            if (!String.IsNullOrEmpty(relayState))
            {
                httpSamlMessage.RelayState = relayState;
            }

            return httpSamlMessage;
        }

        /// <summary>
        /// Dispatches on the message type. The result is the next message to send, never null under
        /// the contracts.
        /// </summary>
        internal Saml2Message ProcessRequest(Saml2Message samlMessage)
        {
            Contract.Requires<ArgumentNullException>(samlMessage != null);
            Contract.Requires(samlMessage is Saml2LogoutRequest || samlMessage is Saml2LogoutResponse);
            Contract.Ensures(Contract.Result<Saml2Message>() is Saml2LogoutRequest || Contract.Result<Saml2Message>() is Saml2LogoutResponse);

            Saml2Message result = null;
            Saml2LogoutRequest samlRequest = samlMessage as Saml2LogoutRequest;
            Saml2LogoutResponse samlResponse;
            if (samlRequest != null)
            {
                result = this.ProcessLogoutRequest(samlRequest);
            }
            else if ((samlResponse = samlMessage as Saml2LogoutResponse) != null)
            {
                result = this.ProcessLogoutResponse(samlResponse);
            }
            else
            {
                throw new NotSupportedException();
            }

            return result;
        }

        /// <summary>
        /// Relying party trusts are searched before claims provider trusts, and the first Saml2
        /// passive endpoint of the matching realm wins. The result is null when no trust has that
        /// realm or the trust has no Saml2 endpoint.
        /// </summary>
        private static LogoutServiceElement GetSamlLogoutEndpoint(Uri realm)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");

            TokenIssuerSection section = TokenIssuerSection.Current;
            TrustRelationshipElement relationship = section.RelyingPartyTrusts.GetItemByRealm(realm);
            if (relationship != null)
            {
                foreach (PassiveEndpointElement endpoint in relationship.PassiveEndpoints)
                {
                    if (endpoint.EndpointType == EndpointType.Saml2)
                    {
                        // A logout service without its own location falls back to the endpoint's
                        // sign-in location. The value is written into the configuration element,
                        // so later lookups see it already set. For example, an endpoint at
                        // Location X with an empty logout service returns a logout service located
                        // at X.
                        if (endpoint.LogoutService.Location == null)
                        {
                            endpoint.LogoutService.Location = endpoint.Location;
                        }

                        return endpoint.LogoutService;
                    }
                }
            }

            relationship = section.ClaimsProviderTrusts.GetItemByRealm(realm);
            if (relationship != null)
            {
                foreach (PassiveEndpointElement endpoint in relationship.PassiveEndpoints)
                {
                    if (endpoint.EndpointType == EndpointType.Saml2)
                    {
                        if (endpoint.LogoutService.Location == null)
                        {
                            endpoint.LogoutService.Location = endpoint.Location;
                        }

                        return endpoint.LogoutService;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handles three cases. With no session, the answer is Requester. During a chain, the
        /// request is accepted only from the participant currently being logged out. Outside a
        /// chain, the request starts a new chain when its issuer and name id match a session
        /// participant.
        /// </summary>
        private Saml2Message ProcessLogoutRequest(Saml2LogoutRequest logoutRequest)
        {
            Contract.Requires(logoutRequest != null);

            if (this.saml2Session == null)
            {
                // No session
                return this.CreateLogoutResponse(Saml2StatusCode.Requester, logoutRequest.Id);
            }

            if (this.saml2Session.LogoutContext != null)
            {
                // Client send request during session
                if (new Uri(logoutRequest.Issuer.Value) == this.saml2Session.LogoutContext.CurrentRealm)
                {
                    // Session indexes narrow the removal: Remove is called once per index. With
                    // none, Remove is called by realm and name id only. The chain state is left as
                    // it was, so the participant's own LogoutResponse still moves the chain on.
                    if (logoutRequest.SessionIndex.Count > 0)
                    {
                        foreach (string sessionIndex in logoutRequest.SessionIndex)
                        {
                            this.saml2Session.Remove(new Uri(logoutRequest.Issuer.Value), logoutRequest.NameId, sessionIndex);
                        }
                    }
                    else
                    {
                        this.saml2Session.Remove(new Uri(logoutRequest.Issuer.Value), logoutRequest.NameId);
                    }
                    
                    return this.CreateLogoutResponse(Saml2StatusCode.Success, logoutRequest.Id);
                }
                else
                {
                    // A request from any other issuer during a chain is refused and leaves the
                    // chain unchanged.
                    return this.CreateLogoutResponse(Saml2StatusCode.Requester, logoutRequest.Id);
                }
            }

            // Client initiate logout
            Saml2SessionParticipant sessionParticipant = this.saml2Session.Find(new Uri(logoutRequest.Issuer.Value), logoutRequest.NameId);
            // The initiator is removed before the chain starts so it is never sent a LogoutRequest
            // itself. Its request Id is kept for the final response. The identity provider's own
            // single sign-on ends with it.
            if (sessionParticipant != null)
            {
                PassiveAuthentication.DeleteSingleSignOnCookies();
                this.saml2Session.Remove(sessionParticipant.Realm, sessionParticipant.SubjectNameIdentifier);
                // The new context records the initiator's realm and request Id. Logout later reads
                // InitialRealm, and LogoutNextSessionParticipant reads InitialRequestId for the
                // final response.
                this.saml2Session.LogoutContext = new Saml2SessionLogoutContext(new Uri(logoutRequest.Issuer.Value), logoutRequest.Id);
                return this.LogoutNextSessionParticipant();
            }
            else
            {
                return this.CreateLogoutResponse(Saml2StatusCode.Requester, logoutRequest.Id);
            }
        }

        /// <summary>
        /// Each LogoutResponse inside a chain ends the current participant's step and moves to the
        /// next participant. Without a chain, the answer is Requester, in response to the
        /// response's own Id.
        /// </summary>
        private Saml2Message ProcessLogoutResponse(Saml2LogoutResponse logoutResponse)
        {
            Contract.Requires(logoutResponse != null);

            if (this.saml2Session == null || this.saml2Session.LogoutContext == null)
            {
                // No logout chain in progress
                return this.CreateLogoutResponse(Saml2StatusCode.Requester, logoutResponse.Id);
            }

            // A failed participant does not stop the chain. It only marks the outcome as partial
            // for the final response.
            if (logoutResponse.Status.StatusCode != Saml2StatusCode.Success)
            {
                this.saml2Session.LogoutContext.PartialLogout = true;
            }

            // Clearing the current step before moving on keeps the context's current request and
            // realm set only while a request is outstanding.
            this.saml2Session.LogoutContext.CurrentRequestId = null;
            this.saml2Session.LogoutContext.CurrentRealm = null;
            return this.LogoutNextSessionParticipant();
        }

        /// <summary>
        /// Takes participants in list order, always index 0, and removes each one before its
        /// request is built, so every call shrinks the list by one. For example, with participants
        /// A and B left, the first call sends to A. A's response leads to a request to B. B's
        /// response finds the list empty and produces the final response to the initiator.
        /// </summary>
        private Saml2Message LogoutNextSessionParticipant()
        {
            Contract.Assert(this.saml2Session != null);
            if (this.saml2Session.SessionParticipants.Count > 0)
            {
                Saml2SessionParticipant sessionParticipant = this.saml2Session.SessionParticipants[0];

                // Remove participant
                this.saml2Session.Remove(sessionParticipant.Realm, sessionParticipant.SubjectNameIdentifier);
                
                Saml2LogoutRequest logoutRequest = this.CreateLogoutRequest(
                    sessionParticipant.SubjectNameIdentifier, sessionParticipant.SessionIndexes);
                
                this.saml2Session.LogoutContext.CurrentRequestId = logoutRequest.Id;
                this.saml2Session.LogoutContext.CurrentRealm = sessionParticipant.Realm;
                return logoutRequest;
            }

            Contract.Assert(this.saml2Session.LogoutContext != null);
            // When any participant failed, the final status is Success with a nested PartialLogout
            // code; otherwise it is plain Success.
            var logoutStatusCode = this.saml2Session.LogoutContext.PartialLogout ?
                new Saml2StatusCode(Saml2Constants.StatusCodes.Success, new Saml2StatusCode(Saml2Constants.StatusCodes.PartialLogout)) 
                : Saml2StatusCode.Success;
            var logoutResponse = this.CreateLogoutResponse(logoutStatusCode, this.saml2Session.LogoutContext.InitialRequestId);
            // Setting the context to null ends the chain. Logout has already read InitialRealm
            // before calling ProcessRequest, so the final response can still be addressed.
            this.saml2Session.LogoutContext = null;
            return logoutResponse;
        }

        /// <summary>
        /// The issuer is the configured IssuerUri, and the request is signed with the issuer
        /// certificate using the Basic256 suite's default asymmetric signature and digest
        /// algorithms. A null index list leaves SessionIndex empty.
        /// </summary>
        private Saml2LogoutRequest CreateLogoutRequest(Saml2NameIdentifier subjectNameId, IEnumerable<string> sesionIndexes)
        {
            Contract.Requires(subjectNameId != null);

            var logoutRequest = new Saml2LogoutRequest(subjectNameId);
            logoutRequest.Issuer = new Saml2NameIdentifier(TokenIssuerSection.Current.IssuerUri.OriginalString);
            logoutRequest.SigningCredentials = new X509SigningCredentials(
                TokenIssuerSection.Current.IssuerCertificate,
                SecurityAlgorithmSuite.Basic256.DefaultAsymmetricSignatureAlgorithm,
                SecurityAlgorithmSuite.Basic256.DefaultDigestAlgorithm);

            if (sesionIndexes != null)
            {
                foreach (var sessionIndex in sesionIndexes)
                {
                    logoutRequest.SessionIndex.Add(sessionIndex);
                }
            }

            return logoutRequest;
        }

        /// <summary>
        /// Uses the same issuer and signing settings as CreateLogoutRequest. InResponseTo is the Id
        /// of the message being answered, or the initiator's stored request Id for a final
        /// response.
        /// </summary>
        private Saml2LogoutResponse CreateLogoutResponse(Saml2StatusCode status, Saml2Id inReponseTo)
        {
            Contract.Requires(status != null);

            var logoutResponse = new Saml2LogoutResponse(new Saml2Status(status))
                                     {
                                         InResponseTo = inReponseTo,
                                         Issuer = new Saml2NameIdentifier(TokenIssuerSection.Current.IssuerUri.OriginalString),
                                         SigningCredentials = new X509SigningCredentials(
                TokenIssuerSection.Current.IssuerCertificate,
                SecurityAlgorithmSuite.Basic256.DefaultAsymmetricSignatureAlgorithm,
                SecurityAlgorithmSuite.Basic256.DefaultDigestAlgorithm)
                                     };

            return logoutResponse;
        }
    }
}
