/*
 * Answers SAML 2.0 queries over a SOAP binding. Assertion-id requests are resolved asynchronously
 * by fetching each referenced id from the current artifact storage and adding every found token to
 * one shared success response. Attribute queries are answered synchronously by asking the
 * configured security token service to issue a bearer SAML 2.0 token. Any other request type gets
 * a Requester error response. Both request paths finish through a TypedAsyncResult that
 * EndProcessSamlRequest ends.
 */
namespace Solmeren.IdentityModel.Service.Saml2ProtocolService
{
    #region using directives
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.ServiceModel.Activation;
    using System.Security.Principal;
    using System.ServiceModel;
    using Solmeren.IdentityModel.Engine.ArtifactStorage;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Threading;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Tokens.Saml2;
    using Microsoft.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Web.Session;
    using Microsoft.IdentityModel.Threading;
    using Solmeren.IdentityModel.Configuration;
    #endregion

    /// <summary>
    /// Allowed means the service can be hosted with or without ASP.NET compatibility mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode= AspNetCompatibilityRequirementsMode.Allowed )]
    internal class Saml2RequestQueryService : SoapSamlService<Saml2Message, Saml2Request, Saml2Response>
    {
        public Saml2RequestQueryService(SoapSaml2BindingSerializer soapSamlBindingSerializer) : base(soapSamlBindingSerializer)
        {
            if (soapSamlBindingSerializer == null) throw new ArgumentNullException("soapSamlBindingSerializer");
        }

        /// <summary>
        /// The default serializer resolves issuer tokens through IssuerTokenResolver and passes
        /// null for its second resolver.
        /// </summary>
        public Saml2RequestQueryService() : base(new SoapSaml2BindingSerializer(new Saml2ProtocolSerializer(new IssuerTokenResolver(), (SecurityTokenResolver)null)))
        {
            
        }

        #region SoapSamlService<Saml2Message,Saml2Request,Saml2Respose> implementation

        public override IAsyncResult BeginProcessSamlRequest(Saml2Request request, AsyncCallback callback, object state)
        {
            if (request == null) throw new ArgumentNullException("request");
            
            // Only assertion-id requests take the asynchronous path. Every other request is
            // answered inline below.
            Saml2AssertionIdRequest assetionIdRequest = request as Saml2AssertionIdRequest;
            if(assetionIdRequest != null)
            {
                TypedAsyncResult<Saml2Response> result = new TypedAsyncResult<Saml2Response>(callback,state);
                AssertionIdLookup lookup = new AssertionIdLookup(result);
                IArtifactStorage artifactStorage = ArtifactStorage.Current;
                foreach(Saml2Id assertionId in assetionIdRequest.AssertionIdReferences)
                {
                    // The counter is raised before each BeginGet, so a lookup that finishes at
                    // once cannot bring Pending to zero while ids are still being queued.
                    System.Threading.Interlocked.Increment(ref lookup.Pending);
                    // The storage key is the UTF-8 bytes of the id text.
                    artifactStorage.BeginGet(System.Text.Encoding.UTF8.GetBytes(assertionId.Value),new AsyncCallback(OnArtifactStorageGetComplete),lookup);
                }
                // This drops the initial count of 1 that AssertionIdLookup starts with. With two
                // ids, Pending goes from 1 to 3, and the two callbacks plus this call bring it to
                // 0. With no ids, this call alone completes the result with an empty success
                // response.
                lookup.Release();
                return result;
            }
            TypedAsyncResult<Saml2Response> syncResult = new TypedAsyncResult<Saml2Response>(callback, state);
            // The second argument of Complete is true because the response already exists before
            // the method returns.
            syncResult.Complete(ProcessSamlRequest(request), true);
            return syncResult;
        }

        
        private void OnArtifactStorageGetComplete(IAsyncResult asyncResult)
        {
            AssertionIdLookup lookup = asyncResult.AsyncState as AssertionIdLookup;
            Contract.Assert(lookup != null);

            IArtifactStorage artifactStorage = ArtifactStorage.Current;
            ArtifactStorageData entry = null;
            try
            {
                // Not-found ids are swallowed so that one missing assertion does not fail the
                // whole request.
                entry = artifactStorage.EndGet(asyncResult);
            }
            catch (ArtifactNotFoundException)
            {
                // An id that names no stored assertion adds none.
            }

            // Stored data may be a SecurityTokenElement or a raw SecurityToken, and a raw token is
            // wrapped. Data of any other type, or no entry at all, adds nothing.
            SecurityTokenElement token = entry?.Data as SecurityTokenElement;
            if(token == null)
            {
                SecurityToken stdToken = entry?.Data as SecurityToken;
                if(stdToken != null)
                {
                    token = new SecurityTokenElement(stdToken);
                }
            }

            if(token != null)
            {
                // Callbacks for different ids can run concurrently, so additions to the shared
                // response are serialized on it.
                lock(lookup.Response)
                {
                    lookup.Response.Assertions.Add(token);
                }
            }
            lookup.Release();
            
        }

        /// <summary>
        /// Shared state for one assertion-id request: the async result to complete, the response
        /// being filled, and the number of outstanding storage lookups plus the issuing call's own
        /// hold.
        /// </summary>
        private sealed class AssertionIdLookup
        {
            public readonly TypedAsyncResult<Saml2Response> Result;
            public readonly Saml2Response Response = new Saml2Response(new Saml2Status(Saml2StatusCode.Success));
            public int Pending = 1;

            public AssertionIdLookup(TypedAsyncResult<Saml2Response> result)
            {
                Result = result;
            }

            public void Release()
            {
                // Only the decrement that reaches zero completes the result, so it completes
                // exactly once. Completion is reported as asynchronous.
                if (System.Threading.Interlocked.Decrement(ref Pending) == 0)
                {
                    Result.Complete(Response, false);
                }
            }
        }

        private void OnAttributeStoreExecuteQueryComplete(IAsyncResult asyncResult)
        {

        }

        public override Saml2Response EndProcessSamlRequest(IAsyncResult result)
        {
            if (result == null) throw new ArgumentNullException("result");
            Contract.Ensures(Contract.Result<Saml2Response>() != null);

            // Ending also disposes the TypedAsyncResult created by BeginProcessSamlRequest.
            return result.EndWithDispose<Saml2Response, TypedAsyncResult<Saml2Response>>();
        }

        public override Saml2Response ProcessSamlRequest(Saml2Request request)
        {
            if (request == null) throw new ArgumentNullException("request");
            Contract.Ensures(Contract.Result<Saml2Response>() != null);
            string issuerName = request.Issuer.Value;
            Saml2Session session = null;

            //process AttributeQuery
            Saml2AttributeQuery attributeQuery = request as Saml2AttributeQuery;
            if (attributeQuery != null)
            {
                SecurityTokenService sts = TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration.CreateSecurityTokenService();

                // A bearer key type means the issued assertion carries no proof key, so entropy
                // and key size are left unset.
                RequestSecurityToken rst = new RequestSecurityToken(RequestTypes.Issue, KeyTypes.Bearer);
                rst.AppliesTo = new EndpointAddress(attributeQuery.Issuer.Value);
                rst.Entropy = null;
                rst.KeySizeInBits =null;
                rst.TokenType = "urn:oasis:names:tc:SAML:2.0:assertion";
                rst.SignatureAlgorithm = System.Security.Cryptography.Xml.SignedXml.XmlDsigRSASHA1Url;
                // The query id travels as the RST context so it can be echoed back as
                // InResponseTo.
                rst.Context = attributeQuery.Id.Value;

                foreach(Saml2Attribute attribute in attributeQuery.Attributes)
                {
                    // Each requested attribute name becomes a claim request. The false argument
                    // marks the claim as not optional.
                    rst.Claims.Add(new RequestClaim(attribute.Name, false));
                }

                // The caller is represented by a principal whose only identity is the query
                // issuer's name.
                GenericIdentity identity = new GenericIdentity(attributeQuery.Issuer.Value);
                IClaimsPrincipal principal = ClaimsPrincipal.CreateFromIdentity(identity);

                RequestSecurityTokenResponse rstr = sts.Issue(principal, rst);

                SecurityTokenElement saml2Token;
                // The token element is built from the token XML with the service's token handlers
                // when XML is returned. Otherwise it is built from the token object.
                if (rstr.RequestedSecurityToken.SecurityTokenXml != null)
                {
                    saml2Token = new SecurityTokenElement(rstr.RequestedSecurityToken.SecurityTokenXml, sts.SecurityTokenServiceConfiguration.SecurityTokenHandlers);
                }
                else
                {
                    saml2Token = new SecurityTokenElement(rstr.RequestedSecurityToken.SecurityToken);
                }

                Saml2Response response = new Saml2Response(new Saml2Status(Saml2StatusCode.Success));
                // The response issuer is taken from the RST's AppliesTo address, which was set to
                // the query issuer.
                response.Issuer = new Saml2NameIdentifier(rstr.AppliesTo.Uri.AbsoluteUri);
                response.InResponseTo = new Saml2Id(rstr.Context);
                response.Assertions.Add(saml2Token);
                return response;
            }

            return this.CreateErrorResponse(request);
        }

        #endregion

        protected override Saml2Response CreateErrorResponse(Saml2Request request)
        {
            // The Requester status marks the request as one this service does not handle.
            // InResponseTo is set only when a request is given.
            Saml2Response response = new Saml2Response(new Saml2Status(Saml2StatusCode.Requester));
            if (request != null)
            {
                response.InResponseTo = request.Id;
            }

            return response;
        }
    }
}
