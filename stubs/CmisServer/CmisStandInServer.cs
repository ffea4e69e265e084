// Stands in for a CMIS 1.1 server, Web Services binding (SOAP 1.1 over HTTP): an HttpListener on
// 127.0.0.1 that reads each request body with the project's CMIS reader, runs it against the
// in-memory CmisStandInRepository and writes the reply with the project's CMIS writer. Errors go
// back as SOAP faults carrying a cmisFault detail; with a user name set, HTTP Basic is required.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.XmlSerializer.Message;

namespace Solmeren.Stubs.CmisServer
{
    public sealed class CmisStandInServer : IDisposable
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string MessageNamespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string userName;
        private readonly string password;
        private Thread thread;

        public CmisStandInServer(string userName = null, string password = null)
        {
            this.userName = userName;
            this.password = password;
        }

        public CmisStandInRepository Repository { get; } = new CmisStandInRepository();

        public string Url { get; private set; }

        public void Start(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Run) { IsBackground = true, Name = "CmisStandInServer" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // listener closed
                }

                try
                {
                    Handle(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (userName != null && !IsAuthorized(context.Request.Headers["Authorization"]))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"cmis\"");
                response.Close();
                return;
            }

            byte[] reply;
            try
            {
                IMessage request;
                using (XmlReader reader = XmlReader.Create(context.Request.InputStream, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    if (!reader.ReadToFollowing("Body", SoapNamespace) || reader.IsEmptyElement)
                    {
                        throw new CmisFaultException(ServiceException.InvalidArgument, "No SOAP body.");
                    }

                    reader.Read();
                    reader.MoveToContent();
                    request = new CmisSerializerReader(new CmisIdValidator()).ReadMessage(reader);
                }

                IMessage result;
                lock (Repository)
                {
                    result = Repository.Execute(request);
                }

                reply = Envelope(writer => new CmisSerializerWriter().WriteMessage(writer, result));
                response.StatusCode = 200;
            }
            catch (Exception exception)
            {
                var fault = exception as CmisFaultException;
                ServiceException type = fault != null ? fault.Type
                    : exception is ArgumentException || exception is XmlException || exception is FormatException ? ServiceException.InvalidArgument
                    : ServiceException.Runtime;
                reply = Envelope(writer => WriteFault(writer, type, exception.Message));
                response.StatusCode = 500;
            }

            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = reply.Length;
            response.OutputStream.Write(reply, 0, reply.Length);
            response.Close();
        }

        private bool IsAuthorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }

            return pair == userName + ":" + password;
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            using (var buffer = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("s", "Envelope", SoapNamespace);
                    writer.WriteStartElement("s", "Body", SoapNamespace);
                    writeBody(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                return buffer.ToArray();
            }
        }

        private static void WriteFault(XmlWriter writer, ServiceException type, string message)
        {
            writer.WriteStartElement("s", "Fault", SoapNamespace);
            writer.WriteElementString("faultcode", type == ServiceException.Runtime || type == ServiceException.Storage ? "s:Server" : "s:Client");
            writer.WriteElementString("faultstring", message);
            writer.WriteStartElement("detail");
            writer.WriteStartElement("cmism", "cmisFault", MessageNamespace);
            writer.WriteElementString("type", MessageNamespace, WireName(type));
            writer.WriteElementString("code", MessageNamespace, "0");
            writer.WriteElementString("message", MessageNamespace, message);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>The schema's name for a fault type: the enum name with a lower-case first letter.</summary>
        private static string WireName(ServiceException type)
        {
            string name = type.ToString();
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
