namespace Solmeren.IdentityModel.Selectors
{
    using System;
    using System.Globalization;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Accepts a certificate while it is within its validity period (NotBefore to NotAfter) and
    /// checks nothing else: neither its chain nor its revocation.
    /// </summary>
    public class UsageTimeX509CertificateValidator : X509CertificateValidator
    {
        private static readonly UsageTimeX509CertificateValidator instance = new UsageTimeX509CertificateValidator();

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        public static UsageTimeX509CertificateValidator Instance
        {
            get { return instance; }
        }

        public override void Validate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            // NotBefore and NotAfter are local times.
            DateTime now = DateTime.Now;
            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                throw new SecurityTokenValidationException(string.Format(
                    CultureInfo.InvariantCulture,
                    "The certificate '{0}' is valid only from {1} to {2}.",
                    certificate.Subject,
                    certificate.NotBefore,
                    certificate.NotAfter));
            }
        }
    }
}
