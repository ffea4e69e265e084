/*
 * Converts WS-Federation message text to and from base64url, but only when the delivery methods
 * include GetRequest and the encoding algorithm is "base64url", compared without regard to case.
 * In every other case the text passes through unchanged. Encoding turns the text into UTF-8 bytes
 * before base64url, and decoding reverses those steps. Malformed base64url input becomes an
 * HttpMessageException.
 */
using System;
using System.Diagnostics.Contracts;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Bindings;
using Solmeren.IdentityModel.Http.Converters;

namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    internal class HttpWsFedEncodingBinding : HttpEncodingBinding
    {
        protected override string EncodeMessage(String data, String encodingAlgorithm, HttpDeliveryMethods methods)
        {
            Contract.Requires<ArgumentNullException>(data != null, "data");
            Contract.Ensures(Contract.Result<String>() != null);

            String encodedMessage;

            // ws-federation specific
            if ((methods & HttpDeliveryMethods.GetRequest) == HttpDeliveryMethods.GetRequest &&
                String.Equals(encodingAlgorithm, "base64url", StringComparison.OrdinalIgnoreCase))
            {
                encodedMessage = Base64UrlConverter.Encode(System.Text.Encoding.UTF8.GetBytes(data));
            }
            else
            {
                encodedMessage = data;
            }

            return encodedMessage;
        }

        protected override string DecodeMessage(String data, String encodingAlgorithm, HttpDeliveryMethods methods)
        {
            Contract.Requires<ArgumentNullException>(data != null, "data");
            Contract.Ensures(Contract.Result<String > () != null);

            String decodedMessage;

            if ((methods & HttpDeliveryMethods.GetRequest) == HttpDeliveryMethods.GetRequest &&
                String.Equals(encodingAlgorithm, "base64url", StringComparison.OrdinalIgnoreCase))
            {
                Byte[] result = null;

                // A FormatException from Decode is swallowed and leaves result null, so a thrown
                // failure and a null return both reach the same HttpMessageException.
                try
                {
                    result = Base64UrlConverter.Decode(data);
                }
                catch (FormatException)
                {
                }

                if (result == null)
                {
                    throw new HttpMessageException("WS-Federation message 'wresult' or 'wreq' parameter incorrectly coded.");
                }

                // Bytes that are not valid UTF-8 do not throw here.
                decodedMessage = System.Text.Encoding.UTF8.GetString(result);
            }
            else
            {
                decodedMessage = data;
            }

            return decodedMessage;
        }
    }
}
