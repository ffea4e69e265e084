/*
 * Builds the HTML page for JavaScript Notify responses. Reading an HTTP request yields no message.
 * Writing serializes the response's Graph to JSON and embeds it in a script that hands it to
 * window.external.notify, or shows an alert if that call fails.
 */
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using Solmeren.IdentityModel;
using Solmeren.IdentityModel.Common;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Http;
using System.Security.Cryptography;

namespace Solmeren.IdentityModel.Protocols.JavaScriptNotify
{
    /// <summary>
    /// A <see cref="HttpMessageSerializer"/> for serializing and deserializing
    /// security messages for the JavaScript Notify protocol.
    /// </summary>
    internal class HttpJavaScriptNotifySerializer
        : HttpMessageSerializer
    {
        /// <summary>
        /// Response and request types passed to the base serializer, which gets an empty binding
        /// array.
        /// </summary>
        private static readonly Type[] MessageTypes =
        {
            typeof(HttpJavaScriptNotifyResponse),
            typeof(HttpJavaScriptNotifyRequest)
        };

        public HttpJavaScriptNotifySerializer()
            : base(MessageTypes, new IHttpBinding[0])
        {
        }

        protected override IHttpProtocolMessage ReadMessageCore(
            System.Web.HttpRequestBase httpRequest)
        {
            Contract.Requires<ArgumentNullException>(
                httpRequest != null,
                "request");

            // Stays null, so every request read by this serializer produces no message.
            IHttpProtocolMessage result = null;

            return result;
        }

        protected override string WriteFormPost(IHttpProtocolMessage message)
        {
            Contract.Requires<ArgumentNullException>(
                message != null);

            // The as-cast leaves null for any other message type, so only
            // HttpJavaScriptNotifyResponse has a Graph to serialize.
            var response_message = message as HttpJavaScriptNotifyResponse;
            string encoding;
            using (var ms = new MemoryStream())
            {
                var ser = new DataContractJsonSerializer(response_message.Graph.GetType());
                ser.WriteObject(ms, response_message.Graph);
                // GetBuffer can return more bytes than were written, so decoding stops at
                // ms.Length.
                encoding = System.Text.Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
            }

            var text_builder = new StringBuilder();

            text_builder.AppendFormat(
                CultureInfo.InvariantCulture,
                "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>{0}</title>",
                "Loading...");
            text_builder.Append("<script type=\"text/javascript\">");
            // Doubled braces become literal braces in the script. JavaScriptStringEncode escapes
            // quotes so the JSON fits inside the single-quoted literal: {"a":"b"} becomes
            // {\"a\":\"b\"}.
            text_builder.AppendFormat(
                "try {{ window.external.notify('{0}'); }} catch (err) {{ alert(\"{1}\"); }}",
                HttpUtility.JavaScriptStringEncode(encoding),
                "Error: windows.external.Notify is not registered.");

            text_builder.Append("</script>");

            text_builder.Append("<head><body></body></html>");

            var response = text_builder.ToString();

            return response;
        }
    }
}
