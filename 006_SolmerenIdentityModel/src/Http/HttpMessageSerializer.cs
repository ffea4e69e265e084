namespace Solmeren.IdentityModel.Http
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using Diagnostic;

    /// <summary>
    /// Reads and writes the HTTP messages of a protocol: maps the message parts to query string or
    /// form fields and runs the bindings (in order for incoming messages, in reverse order for
    /// outgoing ones).
    /// </summary>
    public class HttpMessageSerializer
    {
        /// <summary>
        /// URLs up to this length are sent by redirect when a message allows both GET and POST.
        /// </summary>
        const int MaximumRedirectUrlLength = 2048;

        readonly HttpMessageFactory messageFactory;
        readonly ReadOnlyCollection<IHttpBinding> bindings;

        /// <summary>
        /// The fields each read message came with, so that <see cref="EncodeContext"/> can hand on
        /// the message as it was received.
        /// </summary>
        readonly ConditionalWeakTable<IHttpProtocolMessage, ReceivedMessage> received = new ConditionalWeakTable<IHttpProtocolMessage, ReceivedMessage>();

        protected HttpMessageSerializer(Type[] messageTypes, IHttpBinding[] bindings)
        {
            if (messageTypes == null)
            {
                throw new ArgumentNullException("messageTypes");
            }

            this.messageFactory = new HttpMessageFactory(messageTypes);
            this.bindings = new ReadOnlyCollection<IHttpBinding>((bindings ?? new IHttpBinding[0]).ToArray());
        }

        internal HttpMessageFactory MessageFactory
        {
            get { return this.messageFactory; }
        }

        /// <summary>
        /// Gets the bindings of this serializer.
        /// </summary>
        public IEnumerable<IHttpBinding> IncomingBidnings
        {
            get { return this.bindings; }
        }

        /// <summary>
        /// Reads the protocol message of the request, or null when the request holds none this
        /// serializer knows.
        /// </summary>
        public IHttpProtocolMessage ReadMessage(HttpRequestBase httpRequest)
        {
            if (httpRequest == null)
            {
                throw new ArgumentNullException("httpRequest");
            }

            return this.ReadMessageCore(httpRequest);
        }

        /// <summary>
        /// Reads a message of the given type from the query string of a URL.
        /// </summary>
        public T ReadMessage<T>(Uri url) where T : class, IHttpProtocolMessage
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            var fields = HttpUtil.ToDictionary(HttpUtility.ParseQueryString(url.Query));
            var message = this.ReadMessage(HttpUtil.GetBaseUrl(url), HttpDeliveryMethods.GetRequest, fields, typeof(T)) as T;
            if (message == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException(string.Format(CultureInfo.InvariantCulture, "The URL holds no message of type '{0}'.", typeof(T).Name)));
            }

            return message;
        }

        /// <summary>
        /// Tries to read a message of the given type from the request.
        /// </summary>
        public bool TryReadMessage<T>(HttpRequestBase httpRequest, out T message) where T : class, IHttpProtocolMessage
        {
            message = null;
            try
            {
                message = this.ReadMessage(httpRequest) as T;
            }
            catch (Exception exception)
            {
                if (ExceptionUtility.IsFatal(exception))
                {
                    throw;
                }

                DiagnosticTools.ExceptionUtil.TraceHandledException(exception, System.Diagnostics.TraceEventType.Information);
            }

            return message != null;
        }

        /// <summary>
        /// Sends the message on the current HTTP response.
        /// </summary>
        public void SendMessage(IHttpProtocolMessage message)
        {
            this.SendMessage(new HttpResponseWrapper(HttpContext.Current.Response), message);
        }

        /// <summary>
        /// Sends the message: by redirect when it goes by GET, else as a form that posts itself.
        /// The response ends afterwards.
        /// </summary>
        public virtual void SendMessage(HttpResponseBase httpResponse, IHttpProtocolMessage message)
        {
            if (httpResponse == null)
            {
                throw new ArgumentNullException("httpResponse");
            }

            var fields = this.PrepareOutgoingMessage(message);
            string url = null;
            if ((message.HttpMethods & HttpDeliveryMethods.GetRequest) == HttpDeliveryMethods.GetRequest)
            {
                url = BuildUrl(message.BaseUri, fields);
                if ((message.HttpMethods & HttpDeliveryMethods.PostRequest) == HttpDeliveryMethods.PostRequest && url.Length > MaximumRedirectUrlLength)
                {
                    url = null;
                }
            }

            if (url != null)
            {
                httpResponse.Redirect(url, true);
                return;
            }

            string html = this.WriteFormPost(message);
            httpResponse.Clear();
            httpResponse.ContentType = "text/html";
            httpResponse.Cache.SetCacheability(HttpCacheability.NoCache);
            httpResponse.Cache.SetNoStore();
            httpResponse.Write(html);
            httpResponse.End();
        }

        /// <summary>
        /// Gets the URL that carries the message as a GET request.
        /// </summary>
        public string GetRequestUrl(IHttpProtocolMessage message)
        {
            var fields = this.PrepareOutgoingMessage(message);
            return BuildUrl(message.BaseUri, fields);
        }

        /// <summary>
        /// Adds the fields of a query string to the extra data of the message, so that they are
        /// sent with it.
        /// </summary>
        public void AddExtraData(IHttpProtocolMessage message, string query)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            NameValueCollection values = HttpUtility.ParseQueryString(query);
            foreach (string key in values.AllKeys)
            {
                if (key != null)
                {
                    message.ExtraData[key] = values[key];
                }
            }
        }

        /// <summary>
        /// Encodes the message into a string from which <see cref="DecodeContext"/> reads it again.
        /// A message that was read is encoded as received; a built one with its current parts.
        /// The string holds no '|'.
        /// </summary>
        public string EncodeContext(IHttpProtocolMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            ReceivedMessage receivedMessage;
            IDictionary<string, string> fields;
            HttpDeliveryMethods method;
            if (this.received.TryGetValue(message, out receivedMessage))
            {
                fields = receivedMessage.Fields;
                method = receivedMessage.Method;
            }
            else
            {
                var description = this.messageFactory.GetMessageDescription(message.GetType());
                if (description == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("Not supported message type.");
                }

                fields = GetFields(description, message);
                method = message.HttpMethods;
            }

            return string.Concat(
                ((int)method).ToString(CultureInfo.InvariantCulture),
                ":",
                Uri.EscapeDataString(message.BaseUri.AbsoluteUri),
                ":",
                BuildQuery(fields));
        }

        /// <summary>
        /// Reads a message encoded by <see cref="EncodeContext"/>; returns null when the string
        /// holds no message this serializer knows.
        /// </summary>
        public IHttpProtocolMessage DecodeContext(string encodedValue)
        {
            if (string.IsNullOrEmpty(encodedValue))
            {
                return null;
            }

            string[] values = encodedValue.Split(new char[] { ':' }, 3);
            int method;
            Uri baseUrl;
            if (values.Length != 3 ||
                !int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out method) ||
                !Uri.TryCreate(Uri.UnescapeDataString(values[1]), UriKind.Absolute, out baseUrl))
            {
                return null;
            }

            var fields = HttpUtil.ToDictionary(HttpUtility.ParseQueryString(values[2]));
            return this.ReadMessage(baseUrl, (HttpDeliveryMethods)method, fields, null);
        }

        /// <summary>
        /// Reads the message from the form of a POST or the query string of a GET request.
        /// </summary>
        protected virtual IHttpProtocolMessage ReadMessageCore(HttpRequestBase httpRequest)
        {
            HttpDeliveryMethods method;
            NameValueCollection values;
            if (string.Equals(httpRequest.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
            {
                method = HttpDeliveryMethods.PostRequest;
                values = httpRequest.Form;
            }
            else if (string.Equals(httpRequest.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
            {
                method = HttpDeliveryMethods.GetRequest;
                values = httpRequest.QueryString;
            }
            else
            {
                return null;
            }

            return this.ReadMessage(HttpUtil.GetBaseUrl(httpRequest.Url), method, HttpUtil.ToDictionary(values), null);
        }

        /// <summary>
        /// Writes the HTML page that posts the message; called after the outgoing bindings ran.
        /// </summary>
        protected virtual string WriteFormPost(IHttpProtocolMessage message)
        {
            var description = this.messageFactory.GetMessageDescription(message.GetType());
            return HttpUtil.CreatePostForm(message.BaseUri, description != null ? GetFields(description, message) : message.ExtraData);
        }

        /// <summary>
        /// Creates the best fitting message from the fields (only of <paramref name="messageType"/>
        /// when given), then runs the incoming bindings and validates it.
        /// </summary>
        IHttpProtocolMessage ReadMessage(Uri baseUrl, HttpDeliveryMethods method, IDictionary<string, string> fields, Type messageType)
        {
            MessageDescription description;
            if (messageType != null)
            {
                int score;
                description = this.messageFactory.GetMessageDescription(messageType);
                if (description == null || !description.Matches(fields, out score))
                {
                    return null;
                }
            }
            else
            {
                description = this.messageFactory.FindMessageDescription(fields);
                if (description == null)
                {
                    return null;
                }
            }

            var message = HttpMessageFactory.CreateMessage(description, baseUrl, method, fields);
            this.received.Add(message, new ReceivedMessage(method, new Dictionary<string, string>(fields, StringComparer.Ordinal)));

            var withEvents = message as IHttpMessageWithEvents;
            if (withEvents != null)
            {
                withEvents.OnReceiving();
            }

            foreach (var binding in this.bindings)
            {
                binding.ProcessIncomingMessage(message);
            }

            message.Validate();
            return message;
        }

        /// <summary>
        /// Runs the sending event and the outgoing bindings, validates the message and gets the
        /// fields to send.
        /// </summary>
        IDictionary<string, string> PrepareOutgoingMessage(IHttpProtocolMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            var description = this.messageFactory.GetMessageDescription(message.GetType());
            if (description == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(string.Format(CultureInfo.InvariantCulture, "The message type '{0}' is not supported by this serializer.", message.GetType().Name));
            }

            var withEvents = message as IHttpMessageWithEvents;
            if (withEvents != null)
            {
                withEvents.OnSending();
            }

            for (int i = this.bindings.Count - 1; i >= 0; i--)
            {
                this.bindings[i].ProcessOutgoingMessage(message);
            }

            message.Validate();

            var fields = GetFields(description, message);
            foreach (var part in description.Parts)
            {
                if (part.IsRequired && !fields.ContainsKey(part.Name))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException(string.Format(CultureInfo.InvariantCulture, "The required message part '{0}' is missing.", part.Name)));
                }
            }

            return fields;
        }

        /// <summary>
        /// Gets the parts with a value, then the extra data.
        /// </summary>
        static IDictionary<string, string> GetFields(MessageDescription description, IHttpProtocolMessage message)
        {
            var fields = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var part in description.Parts)
            {
                string value = part.GetValue(message);
                if (value != null && (part.AllowEmpty || value.Length != 0))
                {
                    fields[part.Name] = value;
                }
            }

            foreach (var extra in message.ExtraData)
            {
                if (!fields.ContainsKey(extra.Key))
                {
                    fields[extra.Key] = extra.Value;
                }
            }

            return fields;
        }

        static string BuildQuery(IDictionary<string, string> fields)
        {
            var query = new StringBuilder();
            foreach (var field in fields)
            {
                if (query.Length != 0)
                {
                    query.Append('&');
                }

                query.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value ?? string.Empty));
            }

            return query.ToString();
        }

        static string BuildUrl(Uri baseUri, IDictionary<string, string> fields)
        {
            string query = BuildQuery(fields);
            string url = baseUri.AbsoluteUri;
            return query.Length == 0 ? url : string.Concat(url, url.Contains("?") ? "&" : "?", query);
        }

        sealed class ReceivedMessage
        {
            public ReceivedMessage(HttpDeliveryMethods method, IDictionary<string, string> fields)
            {
                this.Method = method;
                this.Fields = fields;
            }

            public HttpDeliveryMethods Method { get; private set; }

            public IDictionary<string, string> Fields { get; private set; }
        }
    }
}
