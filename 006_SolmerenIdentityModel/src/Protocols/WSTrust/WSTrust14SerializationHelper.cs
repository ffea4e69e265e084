/*
 * Converts the ws-trust 1.4 InteractiveChallenge and InteractiveChallengeResponse elements to and
 * from their object models. The public readers move to the element, consume it through its end tag
 * and hand each known child to a private reader; children with unknown names are skipped. The
 * writers emit everything under the wst14 prefix, putting choice challenges or choice responses
 * first and context data last. ReadContextData and WriteContextData carry context data either as
 * child elements or as text. RequiredAttribute turns a missing or empty RefId into an
 * XmlException.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	/// <summary>
	/// Reads and writes the ws-trust 1.4 interactive challenge elements. Only choice challenges
	/// and context data are kept; other challenge kinds are skipped when read.
	/// </summary>
	public static class WSTrust14SerializationHelper
	{
		public static InteractiveChallenge ReadInteractiveChallenge(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			reader.MoveToContent();
			var challenge = new InteractiveChallenge();
			// IsEmptyElement must be checked before ReadStartElement. An empty
			// InteractiveChallenge element has no end tag, so ReadEndElement below must not run
			// for it.
			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement(WSTrust14Constants.ElementNames.InteractiveChallenge, WSTrust14Constants.NamespaceURI);
			if (isEmpty)
			{
				return challenge;
			}

			// MoveToContent skips whitespace and comments, and the loop stops at the first node
			// that is not an element, normally the end tag. If Title appears more than once, the
			// last one wins.
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				if (reader.IsStartElement(WSTrust14Constants.ElementNames.Title, WSTrust14Constants.NamespaceURI))
				{
					challenge.Title = reader.ReadElementContentAsString();
				}
				else if (reader.IsStartElement(WSTrust14Constants.ElementNames.ChoiceChallenge, WSTrust14Constants.NamespaceURI))
				{
					challenge.ChoiseChallenge.Add(ReadChoiceChallenge(reader));
				}
				else if (reader.IsStartElement(WSTrust14Constants.ElementNames.ContextData, WSTrust14Constants.NamespaceURI))
				{
					challenge.ContextData.Add(ReadContextData(reader));
				}
				else
				{
					// Unknown children, such as other kinds of challenge, are passed over together
					// with their whole subtree.
					reader.Skip();
				}
			}

			reader.ReadEndElement();
			return challenge;
		}

		public static InteractiveChallengeResponse ReadInteractiveChallengeResponse(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			reader.MoveToContent();
			var response = new InteractiveChallengeResponse();
			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement(WSTrust14Constants.ElementNames.InteractiveChallengeResponse, WSTrust14Constants.NamespaceURI);
			if (isEmpty)
			{
				return response;
			}

			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				if (reader.IsStartElement(WSTrust14Constants.ElementNames.ChoiceChallengeResponse, WSTrust14Constants.NamespaceURI))
				{
					// The attribute is read while the reader is still on the start tag, because
					// ReadStartElement moves past the attributes.
					string refId = RequiredAttribute(reader, WSTrust14Constants.AttributeNames.RefId);
					var selected = new List<string>();
					bool empty = reader.IsEmptyElement;
					reader.ReadStartElement();
					if (!empty)
					{
						while (reader.MoveToContent() == XmlNodeType.Element)
						{
							if (reader.IsStartElement(WSTrust14Constants.ElementNames.ChoiceSelected, WSTrust14Constants.NamespaceURI))
							{
								selected.Add(RequiredAttribute(reader, WSTrust14Constants.AttributeNames.RefId));
							}

							// Skip runs for every child, ChoiceSelected included, because reading
							// an attribute does not move the reader. An empty
							// ChoiceChallengeResponse gives an empty selection list.
							reader.Skip();
						}

						reader.ReadEndElement();
					}

					response.ChoiseChallengeResponse.Add(new ChoiseChallengeResponse(refId, selected));
				}
				else if (reader.IsStartElement(WSTrust14Constants.ElementNames.ContextData, WSTrust14Constants.NamespaceURI))
				{
					response.ContextData.Add(ReadContextData(reader));
				}
				else
				{
					reader.Skip();
				}
			}

			reader.ReadEndElement();
			return response;
		}

		public static void WriteInteractiveChallenge(XmlWriter writer, InteractiveChallenge challenge)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (challenge == null)
			{
				throw new ArgumentNullException("challenge");
			}

			// Title is written only when it is set. Choice challenges follow in collection order,
			// and context data is always written last, whatever order it was read in.
			writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.InteractiveChallenge, WSTrust14Constants.NamespaceURI);
			if (challenge.Title != null)
			{
				writer.WriteElementString(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.Title, WSTrust14Constants.NamespaceURI, challenge.Title);
			}

			foreach (ChoiseChallenge choiceChallenge in challenge.ChoiseChallenge)
			{
				writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.ChoiceChallenge, WSTrust14Constants.NamespaceURI);
				writer.WriteAttributeString(WSTrust14Constants.AttributeNames.RefId, choiceChallenge.RefId);
				if (choiceChallenge.Label != null)
				{
					writer.WriteAttributeString(WSTrust14Constants.AttributeNames.Label, choiceChallenge.Label);
				}

				if (choiceChallenge.ExactlyOne.HasValue)
				{
					// XmlConvert writes "true" or "false". When ExactlyOne is null the attribute
					// is left out, and the reader maps that back to null.
					writer.WriteAttributeString(WSTrust14Constants.AttributeNames.ExactlyOne, XmlConvert.ToString(choiceChallenge.ExactlyOne.Value));
				}

				foreach (ChoiseItem item in choiceChallenge.ChoiseItems)
				{
					writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.Choice, WSTrust14Constants.NamespaceURI);
					writer.WriteAttributeString(WSTrust14Constants.AttributeNames.RefId, item.RefId);
					if (item.Label != null)
					{
						writer.WriteAttributeString(WSTrust14Constants.AttributeNames.Label, item.Label);
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			WriteContextData(writer, challenge.ContextData);
			writer.WriteEndElement();
		}

		public static void WriteInteractiveChallengeResponse(XmlWriter writer, InteractiveChallengeResponse response)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (response == null)
			{
				throw new ArgumentNullException("response");
			}

			writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.InteractiveChallengeResponse, WSTrust14Constants.NamespaceURI);
			foreach (ChoiseChallengeResponse choiceResponse in response.ChoiseChallengeResponse)
			{
				writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.ChoiceChallengeResponse, WSTrust14Constants.NamespaceURI);
				writer.WriteAttributeString(WSTrust14Constants.AttributeNames.RefId, choiceResponse.RefId);
				foreach (string selected in choiceResponse.ChoiseSelected)
				{
					writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.ChoiceSelected, WSTrust14Constants.NamespaceURI);
					writer.WriteAttributeString(WSTrust14Constants.AttributeNames.RefId, selected);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			WriteContextData(writer, response.ContextData);
			writer.WriteEndElement();
		}

		private static ChoiseChallenge ReadChoiceChallenge(XmlReader reader)
		{
			// All three attributes are taken before ReadStartElement moves off the start tag.
			string refId = RequiredAttribute(reader, WSTrust14Constants.AttributeNames.RefId);
			string label = reader.GetAttribute(WSTrust14Constants.AttributeNames.Label);
			string exactlyOne = reader.GetAttribute(WSTrust14Constants.AttributeNames.ExactlyOne);
			var items = new List<ChoiseItem>();

			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (!isEmpty)
			{
				while (reader.MoveToContent() == XmlNodeType.Element)
				{
					if (reader.IsStartElement(WSTrust14Constants.ElementNames.Choice, WSTrust14Constants.NamespaceURI))
					{
						items.Add(new ChoiseItem(RequiredAttribute(reader, WSTrust14Constants.AttributeNames.RefId), reader.GetAttribute(WSTrust14Constants.AttributeNames.Label)));
					}

					// Skip moves past each child. Choice children become items, and any other
					// child is dropped.
					reader.Skip();
				}

				reader.ReadEndElement();
			}

			var challenge = new ChoiseChallenge(refId, label, items);
			// An absent or empty ExactlyOne gives null. Otherwise XmlConvert.ToBoolean accepts
			// "true", "false", "1" or "0" and throws FormatException on anything else.
			challenge.ExactlyOne = string.IsNullOrEmpty(exactlyOne) ? (bool?)null : XmlConvert.ToBoolean(exactlyOne);
			return challenge;
		}

		private static ContextData ReadContextData(XmlReader reader)
		{
			string refId = RequiredAttribute(reader, WSTrust14Constants.AttributeNames.RefId);
			// Only a self-closing ContextData takes this path, and Read moves past it. A
			// ContextData element with an explicit but empty end tag goes on below and also ends
			// with null content.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return new ContextData(refId, null);
			}

			var doc = new XmlDocument();
			// With no resolver, the document resolves no external resources while it reads the
			// subtree.
			doc.XmlResolver = null;
			// ReadNode consumes the whole ContextData element, end tag included, and leaves the
			// reader on what follows it.
			var element = (XmlElement)doc.ReadNode(reader);
			var elements = new List<XmlElement>();
			foreach (XmlNode node in element.ChildNodes)
			{
				var child = node as XmlElement;
				if (child != null)
				{
					elements.Add(child);
				}
			}

			ContextDataContent content;
			// Child elements win over text. For content of an element a followed by the text "hi",
			// only a is kept, and "hi" is dropped. Content of just "hi" gives the string "hi".
			if (elements.Count > 0)
			{
				content = new ContextDataContent(elements);
			}
			else
			{
				content = string.IsNullOrEmpty(element.InnerText) ? null : new ContextDataContent(element.InnerText);
			}

			return new ContextData(refId, content);
		}

		private static void WriteContextData(XmlWriter writer, IEnumerable<ContextData> contextData)
		{
			foreach (ContextData data in contextData)
			{
				writer.WriteStartElement(WSTrust14Constants.Prefix, WSTrust14Constants.ElementNames.ContextData, WSTrust14Constants.NamespaceURI);
				writer.WriteAttributeString(WSTrust14Constants.AttributeNames.RefId, data.RefId);
				if (data.Content != null)
				{
					// Mirrors ReadContextData: when elements are present they alone are written,
					// and the Context string is used only when there are none; WriteString escapes
					// the text.
					if (data.Content.Elements.Count > 0)
					{
						foreach (XmlElement element in data.Content.Elements)
						{
							element.WriteTo(writer);
						}
					}
					else if (data.Content.Context != null)
					{
						writer.WriteString(data.Content.Context);
					}
				}

				writer.WriteEndElement();
			}
		}

		private static string RequiredAttribute(XmlReader reader, string name)
		{
			string value = reader.GetAttribute(name);
			// An empty value is refused just like a missing one. The message uses
			// reader.LocalName, so the reader must still be on the element that owns the
			// attribute.
			if (string.IsNullOrEmpty(value))
			{
				throw new XmlException(string.Format("Element '{0}' requires attribute '{1}'.", reader.LocalName, name));
			}

			return value;
		}
	}
}
