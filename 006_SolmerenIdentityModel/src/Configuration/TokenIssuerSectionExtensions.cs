/*
 * Adds runtime helpers to the tokenIssuer configuration section: a loader-based accessor for the
 * section, certificate accessors, a lazily created protocol collection, and construction of
 * absolute service addresses. The instance GetAbsoluteUri overloads forward to the static ones,
 * and the mode overload first maps the mode to a URI scheme, then calls the scheme overload. That
 * overload takes host and ports from the current HTTP request when one exists, and otherwise from
 * the given host name or the Host element. A port is written into the result only when it differs
 * from the conventional default for its scheme.
 */
namespace Solmeren.IdentityModel.Configuration
{
	using System;
	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;
	using System.Security.Cryptography.X509Certificates;
	using System.Web;

	using Solmeren.IdentityModel.Protocols;

	using Diagnostic;

	public partial class TokenIssuerSection:ConfigurationSection
	{
		//ByConvention
		const int DefaultHttpPort = 80;
		/// <summary>
		/// Conventional ports; a port equal to its scheme's default is left out of the built URI.
		/// </summary>
		const int DefaultHttpsPort = 443;
		const int DefaultNetTcpPort = 808;
		

		#region Constants and Fields

		/// <summary>
		/// Unlike TokenIssuerSectionSectionName, which Instance uses, this path includes the
		/// enclosing section group.
		/// </summary>
		private const string TokenIssuerSectionName = "solmeren.identityModel/tokenIssuer";

		private static ConfigurationSectionLoader<TokenIssuerSection> loader =
			new ConfigurationSectionLoader<TokenIssuerSection>(TokenIssuerSectionName);

		/// <summary>
		/// Backing field for Protocols; it stays null until the first read.
		/// </summary>
		private ProtocolProviderCollection protocols;

		#endregion

		#region Public Properties
		public static TokenIssuerSection Current
		{
			get
			{
				var section = loader.GetSection(false);

				return section;
			}
		}

		public X509Certificate2 IssuerCertificate 
		{
			get 
			{
				try
				{
					// A null certificate is returned as is, without the private key check.
					var result = SigningCertificate.Certificate;

					if (result != null)
					{
						// Called only for its check; the returned key is discarded.
						CertificateUtil.EnsureAndGetPrivateRSAKey(result);
					}

					return result;
				}
				catch (ArgumentException argumentException)
				{
					// An ArgumentException from either step is rethrown as a configuration error
					// that names the signingCertificate property.
					throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(this, SigningCertificatePropertyName, argumentException);
				}
			}
		}

		public X509Certificate2 SslCertificate
		{
			get
			{
				return ServiceCertificate.Certificate;
			}
		}

		public ProtocolProviderCollection Protocols
		{
			get
			{
				
				if (this.protocols == null)
				{
					// Built once per section instance; later reads return the same collection.
					this.protocols = ProtocolProviderCollection.CreateDefaultProtocolProviderCollection();
				}

				var result = this.protocols;

				return result;
			}
		}

		#endregion

		#region Methods
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "Runtime failure method.")]
		internal static Uri GetAbsoluteUri(TokenIssuerSection serviceState, string mode, Uri relativeAddress)
		{
			RuntimeFailureMethods.Requires<ArgumentNullException>(serviceState != null, "serviceState", "serviceState != null");
			RuntimeFailureMethods.Requires<ArgumentNullException>(!string.IsNullOrEmpty(mode), "mode", "!string.IsNullOrEmpty(mode)");

			string scheme;
			// A mode missing from ExpectedAddressSchemes is reported as a configuration error
			// against the mode argument.
			if (!ConfigurationConstants.ExpectedAddressSchemes.TryGetValue(mode, out scheme))
			{
				throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(serviceState, "mode", new ArgumentException("Don't resolve scheme"));
			}

			// Only LocalWindows forces a host; other modes pass null, so the host comes from the
			// request or the Host element.
			var hostName = mode == "LocalWindows" ? "localhost" : null;

			var result = serviceState.GetAbsoluteUri(scheme, hostName, relativeAddress);

			return result;
		}

		[SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "Runtime failure method")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "Runtime failure method.")]
		[SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Used by string.Format")]
		internal static Uri GetAbsoluteUri(TokenIssuerSection serviceState, string scheme, string hostName, Uri relativeAddress)
		{
			RuntimeFailureMethods.Requires<ArgumentNullException>(serviceState != null, "serviceState", "serviceState != null");
			RuntimeFailureMethods.Requires<ArgumentNullException>(scheme != null, "scheme", "scheme != null");

			// A null relativeAddress is allowed and yields a URI with no path.
			if (relativeAddress != null && relativeAddress.IsAbsoluteUri)
			{
				throw DiagnosticTools.ExceptionUtil.ThrowHelperArgument("!relativeAddress.IsAbsoluteUri", "relativeAddress");
			}

			var httpPort = DefaultHttpPort;
			var httpsPort = DefaultHttpsPort;
			var netTcpPort = DefaultNetTcpPort;

			var httpContext = HttpContext.Current;
			if (httpContext == null)
			{
				// Outside a request, an explicit host name wins; the Host element is the fallback,
				// and if neither is set the call fails.
				if (string.IsNullOrEmpty(hostName))
				{
					if (serviceState.Host != null && !string.IsNullOrEmpty(serviceState.Host.Name))
					{
						hostName = serviceState.Host.Name;
					}
					else
					{
						throw new ConfigurationErrorsException("Host name not Configured.");
					}
				}

				if (serviceState.Host != null)
				{
					httpPort = serviceState.Host.HttpPort;
					httpsPort = serviceState.Host.HttpsPort;
					netTcpPort = serviceState.Host.NetTcpPort;
				}
			}
			else
			{
				// Inside a request the request host always replaces hostName, even the localhost
				// chosen for LocalWindows.
				hostName = httpContext.Request.Url.Host;
        
				// Only the port of the request's own scheme is taken; the net.tcp port stays at
				// 808.
				if (httpContext.Request.Url.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.Ordinal) )
				{
					httpPort = httpContext.Request.Url.Port;
				}

				if (httpContext.Request.Url.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.Ordinal) )
				{
					httpsPort = httpContext.Request.Url.Port;
				}
        
				string s = null;
				// Prefixes the application path: with ApplicationPath "/app" and "/sts/trust", s
				// becomes "/sts/trust" and the path "/app/sts/trust"; with ApplicationPath "/",
				// the path is "/sts/trust". With a null address the path is the application path
				// alone.
				if (relativeAddress != null)
				{
					s = relativeAddress.OriginalString;
					if (s.Length > 0 && s[0] == '/')
					{
						s = s.TrimStart('/');
					}
				  
					if (!httpContext.Request.ApplicationPath.EndsWith("/"))
					{
						s = "/" + s;
					}
				}

				//Workaround: config service uses hardcorded wsdl uri (does not correspond to request uri)
				//We need to combine request application path to make uri working in IIS application.
				relativeAddress = new Uri(httpContext.Request.ApplicationPath + s, UriKind.Relative);
			}

			// Zero leaves the builder's default port, so an https request on 443 gives no explicit
			// port while one on 44300 gives :44300.
			var port = 0;

			if (scheme.Equals(Uri.UriSchemeHttp, StringComparison.Ordinal) && httpPort != DefaultHttpPort)
			{
				port = httpPort;
			}
			else if (scheme.Equals(Uri.UriSchemeHttps, StringComparison.Ordinal) && httpsPort != DefaultHttpsPort)
			{
				port = httpsPort;
			}
			else if (scheme.Equals(Uri.UriSchemeNetTcp, StringComparison.Ordinal) && netTcpPort != DefaultNetTcpPort)
			{
				port = netTcpPort;
			}

			var uriBuilder = new UriBuilder(scheme, hostName);
			if (relativeAddress != null)
			{
				uriBuilder.Path = relativeAddress.OriginalString;
			}

			// Ports outside 1 to 65535 are ignored rather than passed to UriBuilder.
			if (port > 0 && port <= UInt16.MaxValue)
			{
				uriBuilder.Port = port;
			}

			var result = uriBuilder.Uri;

			return result;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "Runtime failure method.")]
		internal Uri GetAbsoluteUri(string mode, Uri relativeAddress)
		{
			RuntimeFailureMethods.Requires<ArgumentNullException>(!string.IsNullOrEmpty(mode), "mode", "!string.IsNullOrEmpty(mode)");

			// Passes this section as the source of host and port settings.
			var result = GetAbsoluteUri(this, mode, relativeAddress);

			return result;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#", Justification = "Runtime failure method.")]
		[SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Used by string.Format")]
		internal Uri GetAbsoluteUri(string scheme, string hostName, Uri relativeAddress)
		{
			RuntimeFailureMethods.Requires<ArgumentNullException>(scheme != null, "scheme", "scheme != null");

			var result = GetAbsoluteUri(this, scheme, hostName, relativeAddress);

			return result;
		}
		#endregion
	}
	}
