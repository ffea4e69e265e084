/*
 * Converts SAML 1.1 samlp:Request and samlp:Response messages between XML and
 * SamlRequest/SamlResponse objects. ReadSamlMessage loads the whole message into an XmlDocument
 * and checks the root element and major version. It then fills either a request (RespondWith
 * names, artifacts, assertion id references) or a response (status tree, assertions kept as token
 * elements), and last hands the root element to SamlUtil.VerifyElement with the message id and an
 * assertion issuer. WriteSamlMessage builds the message into an XmlDocument and signs the root
 * through SamlUtil.SignElement when credentials are set. Only then does it copy the root to the
 * caller's writer, so the signature covers the finished tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Xml;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	/// <summary>
	/// Reads and writes SAML 1.1 protocol messages (samlp:Request by assertion artifact or
	/// assertion id, samlp:Response). Assertions travel as XML inside token elements. Signed
	/// messages carry an enveloped signature, verified on read with the signature token resolver.
	/// Queries are not supported.
	/// </summary>
	internal class SamlProtocolSerializer
	{
		private const string Ns = SamlConstants.ProtocolNamespace;
		private const string AssertionNs = SamlConstants.Namespace;

		/// <summary>
		/// Passed to SamlUtil.VerifyElement on every read; the parameterless constructor leaves it
		/// null.
		/// </summary>
		private readonly SecurityTokenResolver signatureTokenResolver;
		private readonly SecurityTokenSerializer keyInfoSerializer;
		private readonly SecurityTokenHandlerCollection securityTokenHandlers;

		public SamlProtocolSerializer()
			: this(null, null, null)
		{
		}

		public SamlProtocolSerializer(SecurityTokenResolver signatureTokenResolver, SecurityTokenSerializer keyInfoSerializer, SecurityTokenHandlerCollection securityTokenHandlers)
		{
			this.signatureTokenResolver = signatureTokenResolver;
			// With no serializer given, a default X509 key info serializer is created, so
			// KeyInfoSerializer is never null.
			this.keyInfoSerializer = keyInfoSerializer ?? SamlUtil.CreateDefaultX509KeyInfoSerializer(null);
			// May stay null: reading then wraps assertions with a new, empty handler collection,
			// and writing needs assertions that still carry their XML.
			this.securityTokenHandlers = securityTokenHandlers;
		}

		public SecurityTokenHandlerCollection SecurityTokenHandlers
		{
			get { return this.securityTokenHandlers; }
		}

		public SecurityTokenSerializer KeyInfoSerializer
		{
			get { return this.keyInfoSerializer; }
		}

		public virtual SamlMessage ReadSamlMessage(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			reader.MoveToContent();
			// PreserveWhitespace keeps text nodes as received, which an enveloped signature digest
			// depends on; a null XmlResolver keeps the document from fetching external resources
			// while loading.
			var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
			// MoveToContent skips the declaration, comments and whitespace, so ReadNode reads the
			// root element with its whole subtree.
			document.AppendChild(document.ReadNode(reader));
			XmlElement element = document.DocumentElement;

			if (element.NamespaceURI != Ns || (element.LocalName != "Request" && element.LocalName != "Response"))
			{
				throw new SamlSerializationException(String.Format(CultureInfo.InvariantCulture, "Element '{0}' in namespace '{1}' is not a SAML 1.1 protocol message.", element.LocalName, element.NamespaceURI));
			}

			// Only the exact value "1" passes; a missing MajorVersion reads as an empty string and
			// is rejected, while MinorVersion is not checked.
			if (element.GetAttribute("MajorVersion") != "1")
			{
				throw new SamlSerializationException(String.Format(CultureInfo.InvariantCulture, "SAML major version '{0}' is not supported.", element.GetAttribute("MajorVersion")));
			}

			SamlMessage message;
			string id;
			string issuer = null;
			if (element.LocalName == "Request")
			{
				id = element.GetAttribute("RequestID");
				var request = new SamlRequest();
				// Children matching no branch, such as a signature element, are skipped here.
				foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
				{
					if (child.NamespaceURI == Ns && child.LocalName == "RespondWith")
					{
						request.RespondWith.Add(ReadQualifiedName(child));
					}
					else if (child.NamespaceURI == Ns && child.LocalName == "AssertionArtifact")
					{
						request.AssertionArtifacts.Add(child.InnerText.Trim());
					}
					else if (child.NamespaceURI == AssertionNs && child.LocalName == "AssertionIDReference")
					{
						request.AssertionIdReferences.Add(child.InnerText.Trim());
					}
					else if (child.NamespaceURI == Ns && child.LocalName.EndsWith("Query", StringComparison.Ordinal))
					{
						// Any protocol-namespace child whose name ends in "Query" stops the read
						// before a message is returned.
						throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "SAML 1.1 query '{0}' is not supported.", child.LocalName));
					}
				}

				message = request;
			}
			else
			{
				id = element.GetAttribute("ResponseID");
				// Only the first Status child is used; further ones are ignored.
				XmlElement statusElement = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == Ns && e.LocalName == "Status");
				if (statusElement == null)
				{
					throw new SamlSerializationException("SAML 1.1 response has no Status.");
				}

				var assertions = new List<SecurityTokenElement>();
				foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>().Where(e => e.NamespaceURI == AssertionNs && e.LocalName == "Assertion"))
				{
					// Each saml:Assertion is kept as its XML element; the handler collection is
					// stored with it for turning it into a token later.
					assertions.Add(new SecurityTokenElement(child, this.securityTokenHandlers ?? new SecurityTokenHandlerCollection()));
					// The issuer comes from the first assertion that has an Issuer attribute and
					// is passed on to signature verification; for a request it stays null.
					if (issuer == null && child.HasAttribute("Issuer"))
					{
						issuer = child.GetAttribute("Issuer");
					}
				}

				var response = new SamlResponse(ReadStatus(statusElement), assertions);
				if (element.HasAttribute("InResponseTo"))
				{
					response.InResponseTo = element.GetAttribute("InResponseTo");
				}

				if (element.HasAttribute("Recipient"))
				{
					// RelativeOrAbsolute accepts relative values; a string that is neither still
					// throws UriFormatException.
					response.Recipient = new Uri(element.GetAttribute("Recipient"), UriKind.RelativeOrAbsolute);
				}

				message = response;
			}

			// Checked after both branches: a missing RequestID or ResponseID reads as an empty
			// string and is rejected.
			if (string.IsNullOrEmpty(id))
			{
				throw new SamlSerializationException("SAML 1.1 message has no id.");
			}

			message.Id = id;
			string issueInstant = element.GetAttribute("IssueInstant");
			if (!string.IsNullOrEmpty(issueInstant))
			{
				// Utc mode converts the parsed time to UTC; without the attribute the message
				// keeps its own IssueInstant.
				message.IssueInstant = XmlConvert.ToDateTime(issueInstant, XmlDateTimeSerializationMode.Utc);
			}

			// Verification runs last, over the whole root element, and its result becomes the
			// message's SigningCredentials.
			message.SigningCredentials = SamlUtil.VerifyElement(element, id, issuer, this.signatureTokenResolver);
			return message;
		}

		public virtual void WriteSamlMessage(XmlWriter writer, SamlMessage message)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// The message is built in memory first so a signature can be inserted before anything
			// reaches the caller's writer.
			var document = new XmlDocument { PreserveWhitespace = true };
			XmlNode signatureAfter = null;
			using (XmlWriter w = document.CreateNavigator().AppendChild())
			{
				var request = message as SamlRequest;
				var response = message as SamlResponse;
				if (request != null)
				{
					if (request.Query != null)
					{
						throw new NotSupportedException("Writing SAML 1.1 queries is not supported.");
					}

					w.WriteStartElement(SamlConstants.ProtocolPrefix, "Request", Ns);
					this.WriteCommonAttributes(w, "RequestID", message);
					foreach (XmlQualifiedName respondWith in request.RespondWith)
					{
						w.WriteStartElement(SamlConstants.ProtocolPrefix, "RespondWith", Ns);
						w.WriteQualifiedName(respondWith.Name, respondWith.Namespace);
						w.WriteEndElement();
					}

					foreach (string reference in request.AssertionIdReferences)
					{
						// Children are written as RespondWith, AssertionIDReference, then
						// AssertionArtifact; the saml prefix used here is declared on the root by
						// WriteCommonAttributes.
						w.WriteElementString(SamlConstants.Prefix, "AssertionIDReference", AssertionNs, reference);
					}

					foreach (string artifact in request.AssertionArtifacts)
					{
						w.WriteElementString(SamlConstants.ProtocolPrefix, "AssertionArtifact", Ns, artifact);
					}

					w.WriteEndElement();
				}
				else if (response != null)
				{
					w.WriteStartElement(SamlConstants.ProtocolPrefix, "Response", Ns);
					this.WriteCommonAttributes(w, "ResponseID", message);
					if (response.InResponseTo != null)
					{
						w.WriteAttributeString("InResponseTo", response.InResponseTo);
					}

					if (response.Recipient != null)
					{
						w.WriteAttributeString("Recipient", response.Recipient.OriginalString);
					}

					WriteStatus(w, response.Status);
					foreach (SecurityTokenElement assertion in response.Assertions)
					{
						if (assertion.SecurityTokenXml != null)
						{
							// Assertions read by ReadSamlMessage still hold their XML and are
							// copied as is, leaving any signature inside them untouched.
							assertion.SecurityTokenXml.WriteTo(w);
						}
						else if (this.securityTokenHandlers != null)
						{
							this.securityTokenHandlers.WriteToken(w, assertion.GetSecurityToken());
						}
						else
						{
							throw new InvalidOperationException("No security token handlers to write the assertion with.");
						}
					}

					w.WriteEndElement();
				}
				else
				{
					throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "SAML 1.1 message '{0}' is not supported.", message.GetType()));
				}
			}

			XmlElement root = document.DocumentElement;
			if (message.SigningCredentials != null)
			{
				// Request: the signature follows the RespondWith elements; Response: it comes first.
				if (message is SamlRequest)
				{
					// With no RespondWith child, or for a response, signatureAfter stays null.
					signatureAfter = root.ChildNodes.OfType<XmlElement>().LastOrDefault(e => e.LocalName == "RespondWith" && e.NamespaceURI == Ns);
				}

				SamlUtil.SignElement(root, message.Id, message.SigningCredentials, signatureAfter);
			}

			// Only the root element is written, so no XML declaration from the in-memory document
			// reaches the writer.
			root.WriteTo(writer);
			writer.Flush();
		}

		private void WriteCommonAttributes(XmlWriter writer, string idName, SamlMessage message)
		{
			// Declares the saml prefix on the root so nested AssertionIDReference elements and
			// copied assertions can use it.
			writer.WriteAttributeString("xmlns", SamlConstants.Prefix, null, AssertionNs);
			writer.WriteAttributeString(idName, message.Id);
			writer.WriteAttributeString("MajorVersion", XmlConvert.ToString(message.MajorVersion));
			writer.WriteAttributeString("MinorVersion", XmlConvert.ToString(message.MinorVersion));
			// Converted to UTC and written with milliseconds and a literal Z suffix.
			writer.WriteAttributeString("IssueInstant", XmlConvert.ToString(message.IssueInstant.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ss.fffZ"));
		}

		private static SamlStatus ReadStatus(XmlElement element)
		{
			// The first StatusCode child is required and becomes the top of the status code chain.
			XmlElement code = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == Ns && e.LocalName == "StatusCode");
			if (code == null)
			{
				throw new SamlSerializationException("SAML 1.1 Status has no StatusCode.");
			}

			var status = new SamlStatus(ReadStatusCode(code));
			// All protocol-namespace children are visited; StatusCode matches neither branch, and
			// for a repeated StatusMessage the last one wins.
			foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>().Where(e => e.NamespaceURI == Ns))
			{
				if (child.LocalName == "StatusMessage")
				{
					status.StatusMessage = child.InnerText;
				}
				else if (child.LocalName == "StatusDetail")
				{
					foreach (XmlElement detail in child.ChildNodes.OfType<XmlElement>())
					{
						status.StatusDetail.Add(detail);
					}
				}
			}

			return status;
		}

		private static SamlStatusCode ReadStatusCode(XmlElement element)
		{
			XmlElement sub = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.NamespaceURI == Ns && e.LocalName == "StatusCode");
			// Value is a QName resolved against the namespaces in scope at this element; the first
			// nested StatusCode is read recursively as the SubStatus chain.
			return new SamlStatusCode(ReadQualifiedName(element, element.GetAttribute("Value")), sub == null ? null : ReadStatusCode(sub));
		}

		private static XmlQualifiedName ReadQualifiedName(XmlElement element)
		{
			return ReadQualifiedName(element, element.InnerText.Trim());
		}

		private static XmlQualifiedName ReadQualifiedName(XmlElement context, string value)
		{
			// For "samlp:Success" the prefix is "samlp" and the name "Success"; with no colon the
			// prefix is empty and the default namespace is looked up, and an unbound prefix yields
			// an empty namespace.
			int colon = value.IndexOf(':');
			string prefix = colon < 0 ? string.Empty : value.Substring(0, colon);
			string name = colon < 0 ? value : value.Substring(colon + 1);
			string ns = context.GetNamespaceOfPrefix(prefix);
			return new XmlQualifiedName(name, ns);
		}

		private static void WriteStatus(XmlWriter writer, SamlStatus status)
		{
			writer.WriteStartElement(SamlConstants.ProtocolPrefix, "Status", Ns);
			WriteStatusCode(writer, status.StatusCode);
			if (status.StatusMessage != null)
			{
				writer.WriteElementString(SamlConstants.ProtocolPrefix, "StatusMessage", Ns, status.StatusMessage);
			}

			// An empty detail list writes no StatusDetail element at all.
			if (status.StatusDetail.Count > 0)
			{
				writer.WriteStartElement(SamlConstants.ProtocolPrefix, "StatusDetail", Ns);
				foreach (XmlElement detail in status.StatusDetail)
				{
					detail.WriteTo(writer);
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		private static void WriteStatusCode(XmlWriter writer, SamlStatusCode code)
		{
			writer.WriteStartElement(SamlConstants.ProtocolPrefix, "StatusCode", Ns);
			writer.WriteStartAttribute("Value");
			// WriteQualifiedName writes prefix:name using a prefix in scope for the namespace,
			// declaring one if needed.
			writer.WriteQualifiedName(code.Value.Name, code.Value.Namespace);
			writer.WriteEndAttribute();
			if (code.SubStatus != null)
			{
				// The sub-status is nested inside its parent before the parent is closed, matching
				// how ReadStatusCode walks the chain.
				WriteStatusCode(writer, code.SubStatus);
			}

			writer.WriteEndElement();
		}
	}
}
