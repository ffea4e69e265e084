// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the WS-Trust request and response serializers
// (WSTrustRequestSerializer/WSTrustResponseSerializer and their Feb2005 and 1.3 forms).
namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Xml;

    public abstract class WSTrustRequestSerializer
    {
        public abstract bool CanRead(XmlReader reader);

        public abstract RequestSecurityToken ReadXml(XmlReader reader, WSTrustSerializationContext context);

        public abstract void ReadXmlElement(XmlReader reader, RequestSecurityToken rst, WSTrustSerializationContext context);

        public abstract void WriteXml(RequestSecurityToken request, XmlWriter writer, WSTrustSerializationContext context);

        public abstract void WriteKnownRequestElement(RequestSecurityToken rst, XmlWriter writer, WSTrustSerializationContext context);

        public abstract void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityToken rst, WSTrustSerializationContext context);

        public virtual RequestSecurityToken CreateRequestSecurityToken()
        {
            return new RequestSecurityToken();
        }

        /// <summary>
        /// Only a null request is refused in this stub; the library's Validate also refuses a
        /// request that is missing its RequestType.
        /// </summary>
        public virtual void Validate(RequestSecurityToken rst)
        {
            if (rst == null) throw new ArgumentNullException("rst");
        }
    }

    public abstract class WSTrustResponseSerializer
    {
        public abstract bool CanRead(XmlReader reader);

        public abstract RequestSecurityTokenResponse ReadXml(XmlReader reader, WSTrustSerializationContext context);

        public abstract void ReadXmlElement(XmlReader reader, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context);

        public abstract void WriteXml(RequestSecurityTokenResponse response, XmlWriter writer, WSTrustSerializationContext context);

        public abstract void WriteKnownResponseElement(RequestSecurityTokenResponse rstr, XmlWriter writer, WSTrustSerializationContext context);

        public abstract void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context);

        public virtual RequestSecurityTokenResponse CreateInstance()
        {
            return new RequestSecurityTokenResponse();
        }

        public virtual void Validate(RequestSecurityTokenResponse rstr)
        {
            if (rstr == null) throw new ArgumentNullException("rstr");
        }
    }

    public class WSTrustFeb2005RequestSerializer : WSTrustRequestSerializer
    {
        private readonly WSTrustSerializationEngine engine = WSTrustSerializationEngine.Feb2005;

        public override bool CanRead(XmlReader reader)
        {
            return this.engine.CanRead(reader, WSTrustSerializationEngine.RequestElement);
        }

        public override RequestSecurityToken ReadXml(XmlReader reader, WSTrustSerializationContext context)
        {
            return this.engine.ReadRequest(reader, this.CreateRequestSecurityToken(), (r, m) => this.ReadXmlElement(r, m, context), this.Validate);
        }

        public override void ReadXmlElement(XmlReader reader, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            this.engine.ReadRequestElement(reader, rst, context, this.ReadXml);
        }

        public override void WriteXml(RequestSecurityToken request, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteRequest(request, writer, () => this.WriteKnownRequestElement(request, writer, context));
        }

        public override void WriteKnownRequestElement(RequestSecurityToken rst, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteKnownRequestElements(rst, (n, v) => this.WriteXmlElement(writer, n, v, rst, context));
        }

        public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            this.engine.WriteElement(writer, elementName, elementValue, context, (r, w) => this.WriteXml(r, w, context));
        }
    }

    public class WSTrust13RequestSerializer : WSTrustRequestSerializer
    {
        private readonly WSTrustSerializationEngine engine = WSTrustSerializationEngine.Trust13;

        public override bool CanRead(XmlReader reader)
        {
            return this.engine.CanRead(reader, WSTrustSerializationEngine.RequestElement);
        }

        public override RequestSecurityToken ReadXml(XmlReader reader, WSTrustSerializationContext context)
        {
            return this.engine.ReadRequest(reader, this.CreateRequestSecurityToken(), (r, m) => this.ReadXmlElement(r, m, context), this.Validate);
        }

        public override void ReadXmlElement(XmlReader reader, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            this.engine.ReadRequestElement(reader, rst, context, this.ReadSecondaryParameters);
        }

        public override void WriteXml(RequestSecurityToken request, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteRequest(request, writer, () => this.WriteKnownRequestElement(request, writer, context));
        }

        public override void WriteKnownRequestElement(RequestSecurityToken rst, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteKnownRequestElements(rst, (n, v) => this.WriteXmlElement(writer, n, v, rst, context));
        }

        public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            this.engine.WriteElement(writer, elementName, elementValue, context, this.WriteSecondaryParameters);
        }

        private RequestSecurityToken ReadSecondaryParameters(XmlReader reader, WSTrustSerializationContext context)
        {
            return this.engine.ReadRequest(reader, this.CreateRequestSecurityToken(), (r, m) => this.ReadXmlElement(r, m, context), null, WSTrustSerializationEngine.SecondaryParametersElement);
        }

        private void WriteSecondaryParameters(RequestSecurityToken secondary, XmlWriter writer)
        {
            this.engine.WriteRequest(secondary, writer, () => this.WriteKnownRequestElement(secondary, writer, null), WSTrustSerializationEngine.SecondaryParametersElement);
        }
    }

    public class WSTrustFeb2005ResponseSerializer : WSTrustResponseSerializer
    {
        private readonly WSTrustSerializationEngine engine = WSTrustSerializationEngine.Feb2005;

        public override bool CanRead(XmlReader reader)
        {
            return this.engine.CanRead(reader, WSTrustSerializationEngine.ResponseElement);
        }

        public override RequestSecurityTokenResponse ReadXml(XmlReader reader, WSTrustSerializationContext context)
        {
            return this.engine.ReadResponse(reader, this.CreateInstance(), (r, m) => this.ReadXmlElement(r, m, context), this.Validate);
        }

        public override void ReadXmlElement(XmlReader reader, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
        {
            this.engine.ReadResponseElement(reader, rstr, context);
        }

        public override void WriteXml(RequestSecurityTokenResponse response, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteResponse(response, writer, () => this.WriteKnownResponseElement(response, writer, context), (n, v) => this.WriteXmlElement(writer, n, v, response, context));
        }

        public override void WriteKnownResponseElement(RequestSecurityTokenResponse rstr, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteKnownResponseElements(rstr, (n, v) => this.WriteXmlElement(writer, n, v, rstr, context));
        }

        public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
        {
            this.engine.WriteElement(writer, elementName, elementValue, context, null);
        }
    }

    public class WSTrust13ResponseSerializer : WSTrustResponseSerializer
    {
        private readonly WSTrustSerializationEngine engine = WSTrustSerializationEngine.Trust13;

        /// <summary>Reads a response, alone or as the first one of a RequestSecurityTokenResponseCollection.</summary>
        public override bool CanRead(XmlReader reader)
        {
            return this.engine.CanRead(reader, WSTrustSerializationEngine.ResponseElement) || this.engine.CanRead(reader, WSTrustSerializationEngine.ResponseCollectionElement);
        }

        public override RequestSecurityTokenResponse ReadXml(XmlReader reader, WSTrustSerializationContext context)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            bool collection = reader.IsStartElement(WSTrustSerializationEngine.ResponseCollectionElement, this.engine.TrustNamespace);
            if (collection) reader.ReadStartElement();
            var rstr = this.engine.ReadResponse(reader, this.CreateInstance(), (r, m) => this.ReadXmlElement(r, m, context), this.Validate);
            if (collection)
            {
                while (reader.IsStartElement()) reader.Skip();
                reader.ReadEndElement();
            }
            return rstr;
        }

        public override void ReadXmlElement(XmlReader reader, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
        {
            this.engine.ReadResponseElement(reader, rstr, context);
        }

        /// <summary>A final response is written inside a RequestSecurityTokenResponseCollection.</summary>
        public override void WriteXml(RequestSecurityTokenResponse response, XmlWriter writer, WSTrustSerializationContext context)
        {
            if (response == null) throw new ArgumentNullException("response");
            if (writer == null) throw new ArgumentNullException("writer");
            if (response.IsFinal) writer.WriteStartElement(this.engine.Prefix, WSTrustSerializationEngine.ResponseCollectionElement, this.engine.TrustNamespace);
            this.engine.WriteResponse(response, writer, () => this.WriteKnownResponseElement(response, writer, context), (n, v) => this.WriteXmlElement(writer, n, v, response, context));
            if (response.IsFinal) writer.WriteEndElement();
        }

        public override void WriteKnownResponseElement(RequestSecurityTokenResponse rstr, XmlWriter writer, WSTrustSerializationContext context)
        {
            this.engine.WriteKnownResponseElements(rstr, (n, v) => this.WriteXmlElement(writer, n, v, rstr, context));
        }

        public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
        {
            this.engine.WriteElement(writer, elementName, elementValue, context, null);
        }
    }
}
