// Stands in for a CMIS 1.1 server, Web Services binding (SOAP 1.1 over HTTP): an HttpListener on
// 127.0.0.1 that reads each request body with the project's CMIS reader, runs it against the
// in-memory CmisStandInRepository and writes the reply with the project's CMIS writer. Errors go
// back as SOAP faults carrying a cmisFault detail; with a user name set, HTTP Basic is required.
// In Edk mode it stands in for the Edk extension: requests read and replies written with the Edk
// serializer (005), streamed createDocument / setContentStream (inner message in a SOAP header,
// content as <cmism:content> in the body) and a streamed getContentStream reply for calls to the
// ObjectStreamManagementService (told apart by the SOAPAction, as the request body is the same).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.XmlSerializer.Message;
using Solmeren.Edk.XmlSerializer.Message;

namespace Solmeren.Stubs.CmisServer
{
    public sealed class CmisStandInServer : IDisposable
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string MessageNamespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string userName;
        private readonly string password;
        private readonly bool edk;
        private Thread thread;

        public CmisStandInServer(string userName = null, string password = null, bool edk = false)
        {
            this.userName = userName;
            this.password = password;
            this.edk = edk;
            Repository = new CmisStandInRepository(edk);
        }

        public CmisStandInRepository Repository { get; }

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
                // The request body is read straight as one XML document with no MIME multipart
                // handling, so content can come only as inline base64 text, whereas the CMIS Web
                // Services binding carries content streams as MTOM attachments.
                using (XmlReader reader = XmlReader.Create(context.Request.InputStream, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    // Edk mode: a header holding a CMIS message is the inner message of a streamed request.
                    IMessage header = null;
                    reader.MoveToContent();
                    reader.Read();
                    reader.MoveToContent();
                    if (edk && reader.IsStartElement("Header", SoapNamespace) && !reader.IsEmptyElement)
                    {
                        reader.Read();
                        reader.MoveToContent();
                        var headerReader = new EdkSerializerStreamReader(new CmisIdValidator());
                        if (reader.NodeType == XmlNodeType.Element && headerReader.CanRead(reader))
                        {
                            header = headerReader.ReadMessage(reader);
                        }
                    }

                    if (!(reader.IsStartElement("Body", SoapNamespace) || reader.ReadToFollowing("Body", SoapNamespace)) || reader.IsEmptyElement)
                    {
                        throw new CmisFaultException(ServiceException.InvalidArgument, "No SOAP body.");
                    }

                    reader.Read();
                    reader.MoveToContent();
                    request = header != null ? Streamed(header, reader)
                        : edk ? new EdkSerializerReader(new CmisIdValidator()).ReadMessage(reader)
                        : new CmisSerializerReader(new CmisIdValidator()).ReadMessage(reader);
                }

                IMessage result;
                lock (Repository)
                {
                    result = Repository.Execute(request, userName);
                }

                var content = result as GetContentStreamResponse;
                if (edk && content != null && (context.Request.Headers["SOAPAction"] ?? "").Contains("/ObjectStreamManagementService/"))
                {
                    // Streamed reply: the header holds the content stream without its stream, the body the content.
                    reply = Envelope(
                        writer =>
                        {
                            writer.WriteStartElement("cmism", "content", MessageNamespace);
                            byte[] bytes = ReadAll(content.Stream);
                            writer.WriteBase64(bytes, 0, bytes.Length);
                            writer.WriteEndElement();
                        },
                        writer =>
                        {
                            writer.WriteStartElement("cmism", "getContentStreamResponse", MessageNamespace);
                            new EdkSerializerStreamWriter().WriteMessage(writer, new GetContentStreamResponse(new ContentStream((Stream)null, content.FileName, content.Length, content.MimeType)));
                            writer.WriteEndElement();
                        });
                }
                else
                {
                    reply = Envelope(writer => (edk ? new EdkSerializerWriter() : new CmisSerializerWriter()).WriteMessage(writer, result));
                }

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

        /// <summary>The streamed createDocument or setContentStream of the header, with the body's content.</summary>
        private static IMessage Streamed(IMessage header, XmlReader reader)
        {
            byte[] bytes = reader.IsStartElement("content", MessageNamespace) ? Convert.FromBase64String(reader.ReadElementContentAsString()) : new byte[0];
            switch (header)
            {
                case CreateDocumentRequest r:
                    return new CreateDocumentRequest(r.RepositoryId, r.Properties, r.FolderId, Content(r.ContentStream, bytes), r.VersioningState, r.Policies, r.AddAces, r.RemoveAces);
                case SetContentStreamRequest r:
                    return new SetContentStreamRequest(r.RepositoryId, r.ObjectId, r.OverwriteFlag, r.ChangeToken, Content(r.ContentStream, bytes));
                default:
                    throw new CmisFaultException(ServiceException.NotSupported, "Not supported as a streamed request: " + header.GetType().Name + ".");
            }
        }

        private static IContentStream Content(IContentStream header, byte[] bytes)
        {
            return new ContentStream(new MemoryStream(bytes), header?.FileName, bytes.Length, header?.MimeType);
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody, Action<XmlWriter> writeHeader = null)
        {
            using (var buffer = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("s", "Envelope", SoapNamespace);
                    if (writeHeader != null)
                    {
                        writer.WriteStartElement("s", "Header", SoapNamespace);
                        writeHeader(writer);
                        writer.WriteEndElement();
                    }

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
            // The cmisFault code is always 0 here, where a CMIS server may send its own integer
            // code.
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
