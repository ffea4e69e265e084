using System;
using System.Security.Cryptography.X509Certificates;

namespace Solmeren.Edk.WcfBinding.ClientCredentials
{
    /// <summary>
    /// Autentifikācijai ar sertifikātu nepieciešamie parametri.
    /// </summary>
    public sealed class CertificateClientCredentials
    {
        /// <summary>
        /// Inicializē autentifikācijas parametrus, sertifikātu atrodot pēc subjekta nosaukuma.
        /// </summary>
        /// <param name="subjectName">Sertifikāta subjekta nosaukums.</param>
        /// <param name="storeLocation">Sertifikāta glabātuve.</param>
        /// <param name="storeName">Sertifikātu veikala nosaukums.</param>
        internal CertificateClientCredentials(string subjectName, StoreLocation storeLocation, StoreName storeName)
        {
            // Subject name is required here; FindType and FindValue stay at their defaults in this
            // form.
            SubjectName = subjectName ?? throw new ArgumentNullException(nameof(subjectName));
            StoreLocation = storeLocation;
            StoreName = storeName;
        }

        /// <summary>
        /// Inicializē autentifikācijas parametrus, sertifikātu atrodot necaur <see cref="SubjectName"/>.
        /// </summary>
        /// <param name="storeLocation">Sertifikāta glabātuve.</param>
        /// <param name="storeName">Sertifikātu veikala nosaukums.</param>
        /// <param name="findType">Pēc kādiem nosacijumiem atrast sertifikātu.</param>
        /// <param name="findValue">Vērtība pēc kādas atrast sertifikātu.</param>
        internal CertificateClientCredentials(StoreLocation storeLocation, StoreName storeName,
            X509FindType findType, object findValue)
        {
            // FindValue is required; SubjectName stays null, so the search relies on FindType and
            // FindValue only.
            FindValue = findValue ?? throw new ArgumentNullException(nameof(findValue));
            StoreLocation = storeLocation;
            StoreName = storeName;
            // FindValue must suit FindType, for example a thumbprint string for a thumbprint
            // search.
            FindType = findType;
        }

        /// <summary>
        /// Sertifikāta subjekta nosaukums.
        /// </summary>
        public string SubjectName { get; }

        /// <summary>
        ///  Sertifikāta glabātuve.
        /// </summary>
        public StoreLocation StoreLocation { get; }

        /// <summary>
        /// Sertifikātu veikala nosaukums.
        /// </summary>
        public StoreName StoreName { get; }

        /// <summary>
        /// Atrašanas tips pēc kādiem nosacijumiem atrast sertifikātu.
        /// </summary>
        public X509FindType FindType { get; }

        /// <summary>
        /// Vērtība pēc kādas atrast sertifikātu.
        /// </summary>
        public object FindValue { get; }
    }
}
