using System;
using System.Diagnostics.Contracts;
using Solmeren.IdentityModel.Http;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	/// <summary>
	/// Base of the SAML 1.1 browser profile messages; every one carries the target (relay
	/// state) of the sign-in.
	/// </summary>
	internal abstract class HttpSamlMessage2 : HttpMessageBase
	{
		protected HttpSamlMessage2(Uri baseUrl, HttpDeliveryMethods method, string target)
			: base(baseUrl, method)
		{
			this.Target = target;
		}

		public abstract string Target { get; set; }
	}

	/// <summary>
	/// Browser/POST profile response: SAMLResponse (base64 XML) and TARGET.
	/// </summary>
	internal class HttpSamlResponseMessage2 : HttpSamlMessage2, IHttpPayloadMessage<SamlMessage>
	{
		public HttpSamlResponseMessage2(Uri baseUrl, string target, SamlResponse samlResponse)
			: base(baseUrl, HttpDeliveryMethods.PostRequest, target)
		{
			Contract.Requires<ArgumentNullException>(samlResponse != null, "samlResponse");
			this.SamlResponse = samlResponse;
		}

		/// <summary>
		/// Used by the serializer to create an empty message whose parts are then filled.
		/// </summary>
		internal HttpSamlResponseMessage2(Uri baseUrl, HttpDeliveryMethods method)
			: base(baseUrl, method, null)
		{
		}

		[MessagePart("TARGET", AllowEmpty = true)]
		public override string Target { get; set; }

		[MessagePart("SAMLResponse", IsRequired = true)]
		public string Data { get; set; }

		public SamlResponse SamlResponse { get; private set; }

		public override HttpDeliveryMethods HttpMethods
		{
			get { return HttpDeliveryMethods.PostRequest; }
		}

		SamlMessage IHttpPayloadMessage<SamlMessage>.Payload
		{
			get { return this.SamlResponse; }
			set { this.SamlResponse = (SamlResponse)value; }
		}
	}

	/// <summary>
	/// Browser/Artifact profile message: SAMLart and TARGET.
	/// </summary>
	internal class HttpSamlArtifactMessage2 : HttpSamlMessage2
	{
		public HttpSamlArtifactMessage2(Uri baseUrl, string target, SamlArtifact1 artifact)
			: base(baseUrl, HttpDeliveryMethods.GetRequest, target)
		{
			Contract.Requires<ArgumentNullException>(artifact != null, "artifact");
			this.Artifact = artifact.ToString();
		}

		/// <summary>
		/// Used by the serializer to create an empty message whose parts are then filled.
		/// </summary>
		internal HttpSamlArtifactMessage2(Uri baseUrl, HttpDeliveryMethods method)
			: base(baseUrl, method, null)
		{
		}

		[MessagePart("TARGET", AllowEmpty = true)]
		public override string Target { get; set; }

		[MessagePart("SAMLart", IsRequired = true)]
		public string Artifact { get; set; }
	}
}
