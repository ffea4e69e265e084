// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the WS-Federation passive messages (sign-in request
// and response) with their query-string and form-post forms, WSFederationSerializer, and WSFederationMessageException.
namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Web;
    using System.Xml;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    public abstract class WSFederationMessage
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.Ordinal);

        protected WSFederationMessage(Uri baseUrl, string action)
        {
            if (baseUrl == null) throw new ArgumentNullException("baseUrl");
            this.BaseUri = baseUrl;
            this.SetParameter("wa", action);
        }

        public Uri BaseUri { get; set; }

        public IDictionary<string, string> Parameters { get { return this.parameters; } }

        /// <summary>wctx: the context the requestor gets back unchanged.</summary>
        public string Context
        {
            get { return this.GetParameter("wctx"); }
            set { this.SetParameter("wctx", value); }
        }

        public string GetParameter(string parameter)
        {
            string value;
            return this.parameters.TryGetValue(parameter, out value) ? value : null;
        }

        /// <summary>Sets the parameter; null or empty removes it.</summary>
        public void SetParameter(string parameter, string value)
        {
            if (string.IsNullOrEmpty(value)) this.parameters.Remove(parameter);
            else this.parameters[parameter] = value;
        }

        /// <summary>The base URL with the parameters as its query string.</summary>
        public string WriteQueryString()
        {
            var text = new StringBuilder(this.BaseUri.AbsoluteUri);
            char separator = this.BaseUri.AbsoluteUri.IndexOf('?') < 0 ? '?' : '&';
            foreach (var p in this.parameters)
            {
                text.Append(separator).Append(HttpUtility.UrlEncode(p.Key)).Append('=').Append(HttpUtility.UrlEncode(p.Value));
                separator = '&';
            }
            return text.ToString();
        }

        /// <summary>An HTML page that posts the parameters to the base URL as soon as it loads.</summary>
        public string WriteFormPost()
        {
            var text = new StringBuilder();
            text.Append("<html><head><title>Working...</title></head><body><form method=\"POST\" name=\"hiddenform\" action=\"")
                .Append(HttpUtility.HtmlAttributeEncode(this.BaseUri.AbsoluteUri)).Append("\">");
            foreach (var p in this.parameters)
            {
                text.Append("<input type=\"hidden\" name=\"").Append(HttpUtility.HtmlAttributeEncode(p.Key))
                    .Append("\" value=\"").Append(HttpUtility.HtmlAttributeEncode(p.Value)).Append("\" />");
            }
            text.Append("<noscript><p>Script is disabled. Click Submit to continue.</p><input type=\"submit\" value=\"Submit\" /></noscript></form>")
                .Append("<script language=\"javascript\">window.setTimeout('document.forms[0].submit()', 0);</script></body></html>");
            return text.ToString();
        }

        /// <summary>The URL without its query string and fragment.</summary>
        public static Uri GetBaseUrl(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            return new Uri(uri.GetLeftPart(UriPartial.Path));
        }
    }

    /// <summary>wa=wsignin1.0 towards the identity provider.</summary>
    public class SignInRequestMessage : WSFederationMessage
    {
        public SignInRequestMessage(Uri baseUrl, string realm, string reply)
            : base(baseUrl, "wsignin1.0")
        {
            if (string.IsNullOrEmpty(realm) && string.IsNullOrEmpty(reply)) throw new ArgumentException("A realm or a reply address is required.");
            this.Realm = realm;
            this.Reply = reply;
        }

        public string AuthenticationType { get { return this.GetParameter("wauth"); } set { this.SetParameter("wauth", value); } }
        public string CurrentTime { get { return this.GetParameter("wct"); } set { this.SetParameter("wct", value); } }
        public string Freshness { get { return this.GetParameter("wfresh"); } set { this.SetParameter("wfresh", value); } }
        public string HomeRealm { get { return this.GetParameter("whr"); } set { this.SetParameter("whr", value); } }
        public string Policy { get { return this.GetParameter("wp"); } set { this.SetParameter("wp", value); } }
        public string Realm { get { return this.GetParameter("wtrealm"); } set { this.SetParameter("wtrealm", value); } }
        public string Reply { get { return this.GetParameter("wreply"); } set { this.SetParameter("wreply", value); } }
        public string Request { get { return this.GetParameter("wreq"); } set { this.SetParameter("wreq", value); } }
        public string RequestPtr { get { return this.GetParameter("wreqptr"); } set { this.SetParameter("wreqptr", value); } }
        public string Resource { get { return this.GetParameter("wres"); } set { this.SetParameter("wres", value); } }
    }

    /// <summary>wa=wsignin1.0 with wresult, the serialized token response.</summary>
    public class SignInResponseMessage : WSFederationMessage
    {
        public SignInResponseMessage(Uri baseUrl, string result)
            : base(baseUrl, "wsignin1.0")
        {
            if (string.IsNullOrEmpty(result)) throw new ArgumentNullException("result");
            this.Result = result;
        }

        public SignInResponseMessage(Uri baseUrl, RequestSecurityTokenResponse response, WSFederationSerializer federationSerializer, WSTrustSerializationContext context)
            : this(baseUrl, (federationSerializer ?? throw new ArgumentNullException("federationSerializer")).GetResponseAsString(response, context))
        {
        }

        public string Result { get { return this.GetParameter("wresult"); } set { this.SetParameter("wresult", value); } }
    }

    /// <summary>Reads and writes the WS-Trust response carried in wresult (the request serializer is taken for the pair's version only).</summary>
    public class WSFederationSerializer
    {
        private readonly WSTrustResponseSerializer responseSerializer;

        public WSFederationSerializer(WSTrustRequestSerializer requestSerializer, WSTrustResponseSerializer responseSerializer)
        {
            if (requestSerializer == null) throw new ArgumentNullException("requestSerializer");
            if (responseSerializer == null) throw new ArgumentNullException("responseSerializer");
            // The request serializer is null-checked but never stored, whereas the WIF
            // WSFederationSerializer keeps it to read and write the WS-Trust request carried in
            // wreq.
            this.responseSerializer = responseSerializer;
        }

        public RequestSecurityTokenResponse CreateResponse(WSFederationMessage message, WSTrustSerializationContext context)
        {
            var response = message as SignInResponseMessage;
            if (response == null) throw new WSFederationMessageException("The message is not a sign-in response.");
            using (XmlReader reader = XmlReader.Create(new StringReader(response.Result), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
            {
                reader.MoveToContent();
                if (!this.responseSerializer.CanRead(reader)) throw new WSFederationMessageException("wresult holds no token response the serializer reads: " + reader.Name + ".");
                return this.responseSerializer.ReadXml(reader, context);
            }
        }

        public string GetResponseAsString(RequestSecurityTokenResponse response, WSTrustSerializationContext context)
        {
            if (response == null) throw new ArgumentNullException("response");
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                this.responseSerializer.WriteXml(response, writer, context);
            }
            return text.ToString();
        }
    }

    [Serializable]
    public class WSFederationMessageException : Exception
    {
        public WSFederationMessageException() { }
        public WSFederationMessageException(string message) : base(message) { }
        public WSFederationMessageException(string message, Exception innerException) : base(message, innerException) { }
        protected WSFederationMessageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
