using System;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Solmeren.IdentityModel.Configuration;

namespace Solmeren.IdentityModel
{
    /// <summary>
    /// This class only has static members, and the private constructor prevents instances.
    /// </summary>
    internal sealed class CertificateUtil
    {
        private CertificateUtil()
        {
        }
        /// <summary>
        /// Retrieve a Certificate by subject distinguished name from the certificate store.
        /// </summary>
        /// <param name="subjectName">Subject distinguished name to look for.</param>
        /// <param name="location">Indicates the StoreLocation for the center to look in.</param>
        /// <param name="name">Indicates the StoreName for the cert center to open.</param>
        /// <returns>X509Certificate2 instance that represents the certificate.</returns>
        public static X509Certificate2 GetCertificate(string subjectName, StoreLocation location, StoreName name)
        {
            Contract.Requires(subjectName != null, "subjectName != null");
            var result = GetCertificate(location, name, X509FindType.FindBySubjectDistinguishedName, subjectName);
            Contract.Ensures(result != null, "Contract.Result<X509Certificate2>() != null");
            return result;
        }

        /// <summary>
        /// Retrieve a Certificate from the certificate store.
        /// </summary>
        /// <param name="location">Indicates the StoreLocation for the center to look in.</param>
        /// <param name="name">Indicates the StoreName for the cert center to open.</param>
        /// <param name="findType">Find criteria for use in accessing X509Certificate2Collection.</param>
        /// <param name="findValue">Value for search criteria for X509Certificate2Collection.</param>
        /// <returns>X509Certificate2 instance that represents the certificate.</returns>
        public static X509Certificate2 GetCertificate(StoreLocation location, StoreName name, X509FindType findType, object findValue)
        {
            Contract.Requires(findValue != null, "findValue != null");
            X509Store store = new X509Store(name, location);
            X509Certificate2Collection certCollection = null;

            // The store is opened before the try block, so if Open throws, the finally block and
            // its Close call never run.
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2 result = null;
            try
            {
                // Get a reference to the collection in the store, and
                // change the collection retrieved to match the find
                // constraint (type of search, by what criteria).
                certCollection = store.Certificates;

                // Passing false for validOnly means expired or untrusted certificates still match;
                // only the find criteria decide.
                var resultCollection = certCollection.Find(findType, findValue, /* validOnly */ false);

                // Exactly one match is required. Zero or several matches throw, so callers never
                // receive an ambiguous or null certificate.
                if (resultCollection.Count == 1)
                { // 1 match
                    result = resultCollection[0];
                }
                else if (resultCollection.Count > 1)
                { // multiple matches
                    throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgument(ConfigSR.CertMultipleCertificatesInStoreFormat(findValue));
                }
                else
                {
                    throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgument(ConfigSR.CertNoCertificateInStoreFormat(findValue));
                }
            }
            finally
            {
                if (certCollection != null)
                {
                    for (int i = 0; i < certCollection.Count; i++)
                    {
                        X509Certificate2 cert = certCollection[i];
                        // reset all certificates in the collection if it's not the returned cert.
                        if ((null != result) && !ReferenceEquals(cert, result))
                        {
                            cert.Reset();
                        }
                    }
                }

                // Close runs on both the success and the throwing paths.
                store.Close();
            }

            return result;
        }

        internal static RSA EnsureAndGetPrivateRSAKey(X509Certificate2 certificate)
        {
            Contract.Requires<ArgumentNullException>(certificate != null, "certificate != null");
            // Checking HasPrivateKey first gives a clear error naming the thumbprint when the
            // certificate carries no key at all.
            if (!certificate.HasPrivateKey)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgument(ConfigSR.CertNoPrivateKeyFormat(certificate.Thumbprint));
            }

            AsymmetricAlgorithm privateKey;
            // Reading PrivateKey can throw CryptographicException when the process has no right to
            // the key. It is rethrown as an ArgumentException that keeps the original as its inner
            // exception.
            try
            {
                privateKey = certificate.PrivateKey;
            }
            catch (CryptographicException e)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new ArgumentException(ConfigSR.CertNoRightToPrivateKeyFormat(certificate.Thumbprint), e));
            }

            // A key of another algorithm yields null here and is rejected, so callers always get a
            // usable RSA key.
            RSA rsaKey = privateKey as RSA;
            if (rsaKey == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgument(ConfigSR.CertPrivateKeyIsNotRSAFormat(certificate.Thumbprint));
            }

            return rsaKey;
        }

        /// <summary>
        /// Compare that two certificates are equal by doing a binary comparision between the RawData of the
        /// certificate.  This is useful for two instances of X509Certificate2 containing same certificate data,
        /// for which object comparision returns false
        /// </summary>
        /// <returns>true if the certs are the same, false otherwise.</returns>
        internal static bool IsCertificateRawDataEqual(X509Certificate2 cert1, X509Certificate2 cert2)
        {
            // Two null certificates count as equal; one null against one non-null counts as
            // unequal.
            if ((cert1 == null) && (cert2 == null))
            {
                return true;
            }

            if ((cert1 == null) || (cert2 == null))
            {
                return false;
            }

            byte[] cert1RawData = cert1.RawData;
            byte[] cert2RawData = cert2.RawData;
            // Comparing lengths first keeps the byte loop inside both arrays. For example, lengths
            // of 900 and 901 return false without reading any bytes.
            if (cert1RawData.Length != cert2RawData.Length)
            {
                return false;
            }

            // The comparison stops at the first differing byte.
            for (int i = 0; i < cert1RawData.Length; i++)
            {
                if (cert1RawData[i] != cert2RawData[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
