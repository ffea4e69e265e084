namespace Solmeren.IdentityModel.Extensions
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using Microsoft.IdentityModel.Claims;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// Small extension methods used across the assembly.
    /// </summary>
    internal static class CommonExtensions
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static Uri GetBaseUrl(this Uri url)
        {
            return HttpUtil.GetBaseUrl(url);
        }

        public static string HtmlEncode(this string value)
        {
            return HttpUtil.HtmlEncode(value);
        }

        public static string HtmlDecode(this string value)
        {
            return HttpUtil.HtmlDecode(value);
        }

        /// <summary>
        /// Gets the whole seconds since 1970-01-01 UTC; a local time is turned to UTC first.
        /// </summary>
        public static ulong ToEpochTime(this DateTime value)
        {
            DateTime utc = value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime();
            return (ulong)Math.Max(0L, (long)(utc - Epoch).TotalSeconds);
        }

        /// <summary>
        /// Gets the UTC time that lies the given seconds after 1970-01-01 UTC.
        /// </summary>
        public static DateTime ToDateTimeFromEpoch(this ulong seconds)
        {
            return Epoch.AddSeconds(seconds);
        }

        /// <summary>
        /// Gets the issuer of the identity's claims, or the local authority when it has none.
        /// </summary>
        public static string GetIssuerName(this IClaimsIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            Claim claim = identity.Claims.FirstOrDefault(c => !string.IsNullOrEmpty(c.Issuer));
            return claim != null ? claim.Issuer : ClaimsIdentity.DefaultIssuer;
        }

        /// <summary>
        /// Tells whether the type, or one of its base types, is built from the generic type
        /// definition; if so gives its type arguments.
        /// </summary>
        public static bool IsGenericTypeOf(this Type type, Type genericTypeDefinition, out Type[] genericArguments)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericTypeDefinition)
                {
                    genericArguments = t.GetGenericArguments();
                    return true;
                }
            }

            genericArguments = null;
            return false;
        }

        /// <summary>
        /// Gets the end-entity certificate of the identity, which comes first in its chain.
        /// </summary>
        public static X509Certificate2 GetEndCertificate(this X509CertificateEndpointIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            return identity.Certificates.Count > 0 ? identity.Certificates[0] : null;
        }

        public static bool IsCertificateRawDataEqual(this X509Certificate2 certificate, X509Certificate2 other)
        {
            return CertificateUtil.IsCertificateRawDataEqual(certificate, other);
        }
    }
}
