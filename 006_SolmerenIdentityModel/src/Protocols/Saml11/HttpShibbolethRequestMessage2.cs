using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Converters;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	/// <summary>
	///     HTTP message specific for Shibboleth like sign-on request.
	/// </summary>
	internal class HttpShibbolethRequestMessage2 : HttpSamlMessage2, IHttpMessageWithEvents
	{
		#region Fields

		Uri providerId;
		Uri shire;

		#endregion Fields

		#region Constructors

		/// <summary>
		///     Initializes a new instance of <see cref="HttpShibbolethRequestMessage2"/> using the provided parameters.
		///     </summary>
		/// <param name="baseUrl">
		///     The base URL value of this HTTP message. This URL represents an endpoint to which this message would be sent
		///     (for example with an HTML form) or where the message was received from. It is represented as an absolute URI which
		///     always begins with the scheme, e.g., HTTP or HTTPS.
		///     </param>
		/// <param name="target">The target location for this request as a String.</param>
		/// <param name="providerId">A Uri of the principal requesting a signon.</param>
		/// <param name="shire">A Uri resource to which the IP must post the sign-on response.</param>
		/// <exception cref="ArgumentNullException">
		///     <para>
		///         <paramref name="baseUrl"/> is <see langword="null"/>.
		///         </para>
		///     <para>-or-</para>
		///     <para>
		///         <paramref name="target"/> is <see langword="null"/> or empty.
		///         </para>
		///     <para>-or-</para>
		///     <para>
		///         <paramref name="shire"/> is <see langword="null"/>.
		///         </para>
		///     </exception>
		/// <exception cref="ArgumentException">
		///     <para>
		///         <paramref name="shire"/> is not a valid URI.
		///         </para>
		///     </exception>
		public HttpShibbolethRequestMessage2(Uri baseUrl, string target, Uri providerId, Uri shire)
			: base(baseUrl, HttpDeliveryMethods.GetRequest, target)
		{
			Contract.Requires<ArgumentNullException>(baseUrl != null);
			Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(target));
			Contract.Requires<ArgumentNullException>(shire != null);
			// A relative shire is rejected because the identity provider must post the response to
			// it from outside this site.
			Contract.Requires<ArgumentException>(shire.IsAbsoluteUri);

			this.providerId = providerId;
			this.shire = shire;
		}

		/// <summary>
		/// Used when a message is built for reading rather than sending; the placeholder target
		/// only satisfies the base constructor and is expected to be replaced by the "target"
		/// message part.
		/// </summary>
		internal HttpShibbolethRequestMessage2(Uri baseUrl, HttpDeliveryMethods method)
			: base(baseUrl, method, "bogus")
		{
			Contract.Requires(baseUrl != null);
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets or sets the provider id.
		/// </summary>
		/// <value>The provider id.</value>
		[MessagePart("providerId", IsRequired = true)]
		public Uri ProviderId
		{
			// May return null until set, since the public constructor accepts a null providerId
			// even though the message part is required.
			get { return providerId; }
			set
			{
				Contract.Requires<ArgumentNullException>(value != null, "value");

				providerId = value;
			}
		}

		/// <summary>
		///     Gets or sets the Shire of this instance instance.
		///     </summary>
		[TypeConverter(typeof(UrlConverter))]
		[MessagePart("shire", IsRequired = true)]
		public Uri Shire
		{
			get { return shire; }
			set
			{
				Contract.Requires<ArgumentNullException>(value != null, "value");
				Contract.Requires<ArgumentException>(value.IsAbsoluteUri, "value");

				shire = value;
			}
		}

		/// <summary>
		///     Gets or sets the Target of this instance instance.
		///     </summary>
		[MessagePart("target", IsRequired = true)]
		public override string Target { get; set; }

		/// <summary>
		///     Gets or sets Time applied in SAML message.
		///     </summary>
		[TypeConverter(typeof(EpochTimeConverter))]
		[MessagePart("time", AllowEmpty = false)]
		public DateTime? CurrentTime { get; set; }

		/// <summary>
		///     Gets the HTTP methods (Get and/or Post) supported by this message.
		///     </summary>
		public override HttpDeliveryMethods HttpMethods
		{
			// Only GET is advertised, whatever delivery method the internal constructor received.
			get { return HttpDeliveryMethods.GetRequest; }
		}

		#endregion Properties

		#region Methods

		void IHttpMessageWithEvents.OnReceiving()
		{
		}

		/// <summary>
		/// Stamps the send time only when none was set, so a caller-supplied time is kept; the
		/// value is local time, not UTC.
		/// </summary>
		void IHttpMessageWithEvents.OnSending()
		{
			if (!CurrentTime.HasValue)
			{
				CurrentTime = DateTime.Now;
			}
		}

		#endregion Methods
	}
}
