using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;


namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// WCF contract for the Http-REST reference profile for WS-Federation.
    /// </summary>
    [ServiceContract]
    public interface IWsFedReferenceContract
    {
        /// <summary>
        /// Retrieves an resource from HTTP using an artifact value.
        /// </summary>
        /// <param name="artifact">Encoded artifact parameter</param>
        /// <param name="realm">Encoded wtrealm parameter</param>
        /// <param name="signature">Encoded wsign parameter</param>
        /// <returns>XML content stream</returns>
        [WebGet(UriTemplate = "?art={artifact}&wtrealm={realm}&wsign={signature}", ResponseFormat = WebMessageFormat.Xml),
        OperationContract()]
        Stream GetReference(string artifact, Uri realm, byte[] signature);
    }
}
