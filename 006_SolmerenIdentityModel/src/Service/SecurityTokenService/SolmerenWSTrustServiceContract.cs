using System;

using Diagnostic;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Threading;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
      

    /// <summary>
    /// WS-Trust service contract implementation that supports asynchronous processing of RST messages.
    /// </summary>
    /// <remarks>
    /// Subclasses of <see cref="SecurityTokenService"/> that take advantage of the Begin and End methods in their 
    /// implementation of <see cref="M:SecurityTokenService.Issue"/>, <see cref="M:SecurityTokenService.Cancel"/>, 
    /// <see cref="M:SecurityTokenService.Renew"/>, or <see cref="M:SecurityTokenService.Validate"/> must use 
    /// <see cref="SolmerenWSTrustServiceContract"/>, or implement a custom 
    /// <see cref="WSTrustServiceContract"/> subclass that overrides 
    /// <see cref="M:WSTrustServiceContract.BeginDispatchRequest"/> and 
    /// and <see cref="M:WSTrustServiceContract.EndDispatchRequest"/>.
    /// </remarks>
    /// <see href="WSTrustServiceContract.htm">WSTrustServiceContract</see>
    public class SolmerenWSTrustServiceContract : WSTrustServiceContract
    {
        /// <summary>
        /// Initializes a new instance of the SolmerenWSTrustServiceContract class.
        /// </summary>
        /// <param name="securityTokenServiceConfiguration">The token service configuration to use. If null, 
        /// InvalidOperationException will be thrown when this object is used.</param>
        public SolmerenWSTrustServiceContract(SecurityTokenServiceConfiguration securityTokenServiceConfiguration)
            : base(securityTokenServiceConfiguration)
        {
        }

        /// <summary>
        /// Called to begin asynchronous processing of a WS-Trust request message.
        /// </summary>
        /// <param name="dispatchContext">The dispatch context representing the incoming request.</param>
        /// <param name="asyncCallback">The <see cref="AsyncCallback"/> to be invoked when asynchronous processing is
        /// finished.</param>
        /// <param name="asyncState">The user state associated with the request.</param>
        /// <returns>The <see cref="IAsyncResult"/> which represents this invocation.</returns>
        protected override IAsyncResult BeginDispatchRequest(DispatchContext dispatchContext, AsyncCallback asyncCallback, object asyncState)
        {
            // The async result's constructor starts the work, so the operation may already be
            // complete when this returns.
            return new SolmerenDispatchRequestAsyncResult(dispatchContext, asyncCallback, asyncState);
        }

        /// <summary>
        /// Called to synchronously process a WS-Trust request message.
        /// </summary>
        /// <param name="dispatchContext">The dispatch context representing the incoming request.</param>
        protected override void DispatchRequest(DispatchContext dispatchContext)
        {
            // A RequestSecurityTokenResponse here is the client's reply in a challenge exchange;
            // it goes to ChallengeResponse, and every other message goes to the base dispatcher.
            // The cast requires the configured token service to be a SolmerenSecurityTokenService.
            if (dispatchContext.RequestMessage as RequestSecurityTokenResponse != null)
            {
                IClaimsPrincipal principal = dispatchContext.Principal;
                dispatchContext.ResponseMessage = ((SolmerenSecurityTokenService)dispatchContext.SecurityTokenService).ChallengeResponse(principal, (RequestSecurityTokenResponse)dispatchContext.RequestMessage);
            }
            else
                base.DispatchRequest(dispatchContext);            
        }

        /// <summary>
        /// Called to finish asynchronous processing of a WS-Trust request message.
        /// </summary>
        /// <param name="ar">The <see cref="IAsyncResult"/> previously returned from a call to <see cref="M:WSTrustServiceContract.BeginDispatchRequest"/> identifying
        /// the asynchronous operation to complete.</param>
        /// <returns>The dispatch context representing the incoming message and outgoing response (if the request was successfull).</returns>
        protected override DispatchContext EndDispatchRequest(IAsyncResult ar)
        {
            // Failures stored by Complete(false, e) or Complete(true, e) surface from this call,
            // not from BeginDispatchRequest.
            return SolmerenDispatchRequestAsyncResult.End(ar);
        }

        /// <summary>
        /// Tracks one asynchronous dispatch. Each Begin call creates its own instance, and that
        /// instance owns the dispatch context until End returns it.
        /// </summary>
        internal class SolmerenDispatchRequestAsyncResult : AsyncResult
        {
            private readonly DispatchContext dispatchContext;

            public SolmerenDispatchRequestAsyncResult(DispatchContext dispatchContext, AsyncCallback asyncCallback, object asyncState)
                : base(asyncCallback, asyncState)
            {
                this.dispatchContext = dispatchContext;

                IClaimsPrincipal principal = dispatchContext.Principal;
                RequestSecurityToken request = dispatchContext.RequestMessage as RequestSecurityToken;
                var response = dispatchContext.RequestMessage as RequestSecurityTokenResponse;

                // If the configured service is not a SolmerenSecurityTokenService, this cast
                // throws from the constructor, so BeginDispatchRequest throws directly instead of
                // failing through End.
                SolmerenSecurityTokenService stsImpl = (SolmerenSecurityTokenService)dispatchContext.SecurityTokenService;
                // The response test comes first, so challenge replies never reach the RequestType
                // switch.
                if (response != null)
                {
                    // No state object is passed because the callbacks are instance methods that
                    // already reach this result and its context.
                    stsImpl.BeginChallengeResponse(principal, response, OnChallengeResponseComplete, null);
                }
                else if (request != null)
                {
                    // Request types are matched by exact, case-sensitive string comparison; any
                    // other value, including null, takes the default branch.
                    switch (request.RequestType)
                    {
                        case "http://schemas.microsoft.com/idfx/requesttype/issue":
                            stsImpl.BeginIssue(principal, request, this.OnIssueComplete, null);
                            break;
                        case "http://schemas.microsoft.com/idfx/requesttype/renew":
                            stsImpl.BeginRenew(principal, request, this.OnRenewComplete, null);
                            break;
                        case "http://schemas.microsoft.com/idfx/requesttype/cancel":
                            stsImpl.BeginCancel(principal, request, this.OnCancelComplete, null);
                            break;
                        case "http://schemas.microsoft.com/idfx/requesttype/validate":
                            stsImpl.BeginValidate(principal, request, this.OnValidateComplete, null);
                            break;
                        default:
                            // ThrowHelperInvalidOperation returns the exception rather than
                            // throwing it. It is stored with completedSynchronously true, because
                            // nothing asynchronous was started, and End rethrows it.
                            this.Complete(true, DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(string.Format("Unrecognized RequestType '{0}' specified in the incoming request.", request.RequestType)));
                            break;
                    }
                }
                else
                    this.Complete(true, DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("The SolmerenWSTrustServiceContract only supports receiving RequestSecurityToken messages asynchronously. If you need to support more message types, override the WSTrustServiceContract.BeginDispatchRequest and EndDispatchRequest."));
            }

            public DispatchContext DispatchContext { get { return dispatchContext; } }

            public static DispatchContext End(IAsyncResult iar)
            {
                // Waits for completion and rethrows any stored failure before the type check and
                // context read.
                AsyncResult.End(iar);

                SolmerenDispatchRequestAsyncResult ctx = iar as SolmerenDispatchRequestAsyncResult;
                if (ctx == null)
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(String.Format("IAsyncResult must be the AsyncResult instance returned from the Begin call. The runtime is expecting '{0}', and the actual type is '{1}'", typeof(SolmerenDispatchRequestAsyncResult), iar.GetType()));

                return ctx.DispatchContext;
            }

            /// <summary>
            /// The four completion callbacks share one pattern. The End call's result becomes the
            /// response, and CompletedSynchronously is passed through so the caller's callback sees
            /// how the operation finished. Any exception is stored, not thrown, so it reaches the
            /// caller through End.
            /// </summary>
            private void OnIssueComplete(IAsyncResult ar)
            {
                try
                {
                    this.dispatchContext.ResponseMessage = this.dispatchContext.SecurityTokenService.EndIssue(ar);
                    this.Complete(ar.CompletedSynchronously);
                }
                catch (Exception e)
                {
                    this.Complete(false, e);
                }
            }

            private void OnRenewComplete(IAsyncResult ar)
            {
                try
                {
                    this.dispatchContext.ResponseMessage = this.dispatchContext.SecurityTokenService.EndRenew(ar);
                    this.Complete(ar.CompletedSynchronously);
                }
                catch (Exception e)
                {
                    this.Complete(false, e);
                }
            }

            private void OnCancelComplete(IAsyncResult ar)
            {
                try
                {
                    this.dispatchContext.ResponseMessage = this.dispatchContext.SecurityTokenService.EndCancel(ar);
                    this.Complete(ar.CompletedSynchronously);
                }
                catch (Exception e)
                {
                    this.Complete(false, e);
                }
            }

            private void OnValidateComplete(IAsyncResult ar)
            {
                try
                {
                    this.dispatchContext.ResponseMessage = this.dispatchContext.SecurityTokenService.EndValidate(ar);
                    this.Complete(ar.CompletedSynchronously);
                }
                catch (Exception e)
                {
                    this.Complete(false, e);
                }
            }

            private void OnChallengeResponseComplete(IAsyncResult ar)
            {
                try
                {
                    this.dispatchContext.ResponseMessage = ((SolmerenSecurityTokenService)dispatchContext.SecurityTokenService).EndChallengeResponse(ar);
                    // Under WS-Trust 1.3 only, a non-final challenge reply is sent with the
                    // RSTR/Issue action. Other trust namespaces, and final replies, keep the
                    // default action.
                    if (dispatchContext.TrustNamespace == WSTrust13Constants.NamespaceURI && !dispatchContext.ResponseMessage.IsFinal)
                        dispatchContext.ResponseAction = "http://docs.oasis-open.org/ws-sx/ws-trust/200512/RSTR/Issue";
                    this.Complete(ar.CompletedSynchronously);
                }
                catch (Exception e)
                {
                    this.Complete(false, e);
                }
            }
        }
    }
}
