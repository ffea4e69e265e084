/*
 * Serializes CMIS move-object and update-properties messages, object info trees, change events,
 * folder child and parent entries, policy lists and typed properties into XML. Each method opens
 * its own element on the given XmlWriter, writes its children in a fixed order, appends extension
 * content last and closes the element, so calls nest cleanly. Folder entries hand their object to
 * WriteObjectInfo, which writes properties through WriteProperties and one WriteProperty call per
 * property, and calls itself again for each relationship. Most optional parts are left out when
 * null, and several also when empty. A null writer or data argument raises ArgumentNullException
 * in most methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmeren.Cmis.Abstractions;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.XmlSerializer.Message
{
    partial class CmisSerializerWriter
    {
        /// <summary>
        /// Writes a moveObject request whose four id children come in a fixed order: repository,
        /// object, target folder, then source folder. None of them is skipped, so a null id is
        /// written as an empty element.
        /// </summary>
        protected virtual void WriteMoveObject(XmlWriter writer, MoveObjectRequest data)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.MoveObject, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace, data.RepositoryId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.ObjectId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.TargetFolderId, CmisConstants.CmisMessageNamespace, data.TargetFolderId);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.SourceFolderId, CmisConstants.CmisMessageNamespace, data.SourceFolderId);
            // Extensions are written after every fixed child, just before the closing tag.
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The response's Id is written under the ObjectId element name, inside a
        /// moveObjectResponse element.
        /// </summary>
        protected virtual void WriteMoveObjectResponse(XmlWriter writer, MoveObjectResponse data)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.MoveObjectResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one element per token, each with the same name and no wrapper around them. An
        /// empty sequence writes nothing, and the writer is only checked by the per-token overload,
        /// so it is never checked when the sequence is empty.
        /// </summary>
        protected virtual void WriteObjectIdChangeToken(XmlWriter writer, IEnumerable<IObjectIdChangeToken> data, string localPrefix, string localName, string localNamespace)
        {
            if (data == null) throw new ArgumentNullException("data");
            foreach(var o in data)
                WriteObjectIdChangeToken(writer, o, localPrefix, localName, localNamespace);
        }

        /// <summary>
        /// Writes one id/change-token pair. Only the Id element is written unconditionally, while
        /// NewId and ChangeToken appear only when they have text.
        /// </summary>
        protected virtual void WriteObjectIdChangeToken(XmlWriter writer, IObjectIdChangeToken data, string localrefix, string localName, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            if (localName == null) throw new ArgumentNullException("localName");

            writer.WriteStartElement(localrefix, localName, localNamespace);
            // Declares the core prefix on this element so the core-namespace children below bind
            // to it, whatever prefix the element itself uses.
            writer.WriteAttributeString("xmlns", CmisConstants.PrefixCore, null, CmisConstants.CmisCoreNamespace);
            writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace, data.Id.Id);
            // A NewId whose Id is null or empty is left out entirely, the same as a missing NewId.
            if(data.NewId!=null && !string.IsNullOrEmpty(data.NewId.Id))
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.NewId, CmisConstants.CmisCoreNamespace, data.NewId.Id);
            if(!string.IsNullOrEmpty(data.ChangeToken))
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ChangeToken, CmisConstants.CmisCoreNamespace, data.ChangeToken);
            this.WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one object under the caller's element name, but every child goes into the core
        /// namespace. Note the parameter order is name, prefix, namespace, unlike WriteChangeEvent.
        /// The children come in a fixed order: properties, allowable actions, relationships, change
        /// event, ACL, exactACL flag, policy ids, renditions, extensions.
        /// </summary>
        protected virtual void WriteObjectInfo(XmlWriter writer, IObjectInfo data, string localName, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            writer.WriteStartElement(localPrefix, localName, localNamespace);
            
            // An empty property dictionary is skipped here, so no empty properties element
            // appears, although WriteProperties itself would write one.
            if (data.Properties != null && data.Properties.Any())
                WriteProperties(writer, data.Properties, CmisConstants.PrefixCore, CmisConstants.CmisCoreNamespace);
            if (data.AllowableActions != null && data.AllowableActions.Any())
                WriteAllowableActions(writer, data.AllowableActions, CmisConstants.PrefixCore, CmisConstants.CmisCoreNamespace);
            // Each relationship is a full object written recursively as a relationship element,
            // with its own properties, ACL and further relationships.
            if(data.Relationships!=null && data.Relationships.Any())
                foreach(var rel in data.Relationships)
                    WriteObjectInfo(writer, rel, CmisConstants.Elements.Relationship, CmisConstants.PrefixCore, CmisConstants.CmisCoreNamespace);
            if (data.ChangeEventInfo != null)
                WriteChangeEvent(writer, data.ChangeEventInfo, CmisConstants.PrefixCore, CmisConstants.Elements.ChangeEventInfo, CmisConstants.CmisCoreNamespace);
            if(data.Acl!=null)
                WriteCmisAccessControlEntryType(writer, data.Acl, CmisConstants.Elements.Acl, CmisConstants.CmisCoreNamespace, CmisConstants.PrefixCore);
            if (data.IsExactAcl != null)
                writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.ExactACL, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(data.IsExactAcl.Value));
            // An empty list leaves out the PolicyIds element.
            if (data.PolicyIds != null && data.PolicyIds.Any())
            {
                writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PolicyIds, CmisConstants.CmisCoreNamespace);
                foreach (var policyId in data.PolicyIds)
                    writer.WriteElementString(CmisConstants.PrefixCore, CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace, policyId);
                writer.WriteEndElement();
            }
            // Renditions have no wrapper element, so an empty list writes nothing, just like a
            // null one.
            if (data.Renditions != null)
                foreach (var rendition in data.Renditions)
                    WriteRendition(writer, rendition, CmisConstants.PrefixCore, CmisConstants.Elements.Rendition, CmisConstants.CmisCoreNamespace);

            WriteAny(writer, data.Extensions);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a change event as a change type followed by a change time, both in the caller's
        /// prefix and namespace.
        /// </summary>
        protected virtual void WriteChangeEvent(XmlWriter writer, IChangeEvent data, string localPrefix, string localName, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            writer.WriteStartElement(localPrefix, localName, localNamespace);
            // The enum member names in lower case are the CMIS values: created, updated, deleted, security.
            writer.WriteElementString(localPrefix, CmisConstants.Elements.ChangeType, localNamespace, data.ChangeType.ToString().ToLowerInvariant());
            // The Utc mode converts a Local DateTime to UTC before formatting, so the text carries
            // a UTC marker instead of a local offset.
            writer.WriteElementString(localPrefix, CmisConstants.Elements.ChangeTime, localNamespace, XmlConvert.ToString(data.ChangeTime, XmlDateTimeSerializationMode.Utc));
            WriteAny(writer, data.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one parent entry: the object first, then its relative path segment, then
        /// extensions. An entry without an object is rejected before any XML is written.
        /// </summary>
        protected virtual void WriteObjectParentsInFolder(XmlWriter writer, IObjectParent data, string localName, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            if (data.Object == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0CannotBeNull, "Object"));

            writer.WriteStartElement(localPrefix, localName, localNamespace);
            
            // The object element uses the caller's prefix and namespace, while its contents stay
            // in the core namespace as WriteObjectInfo decides.
            WriteObjectInfo(writer, data.Object, CmisConstants.Elements.Object, localPrefix, localNamespace);
            
            // The segment always goes into the message namespace, unlike pathSegment in
            // WriteObjectsInFolder, which follows the caller's namespace. A null segment is left
            // out; an empty string still gives an empty element.
            if (data.RelativePathSegment != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.RelativePathSegment, CmisConstants.CmisMessageNamespace, data.RelativePathSegment);
            
            WriteAny(writer, data.Extensions);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one folder child entry. The object is not checked here; a null object reaches
        /// WriteObjectInfo, which throws ArgumentNullException for it.
        /// </summary>
        protected virtual void WriteObjectsInFolder(XmlWriter writer, IObjectInFolder data, string localName, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            
            writer.WriteStartElement(localPrefix, localName, localNamespace);
            
            WriteObjectInfo(writer, data.Object, CmisConstants.Elements.Object, localPrefix, localNamespace);
            
            // A null path segment is left out; an empty string is written as an empty element.
            if (data.PathSegment != null)
                writer.WriteElementString(localPrefix, CmisConstants.Elements.PathSegment, localNamespace, data.PathSegment);

            WriteAny(writer, data.Extensions);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each policy id becomes its own policies element with no wrapper, unlike the policyIds
        /// list in WriteObjectInfo, which wraps id elements. An empty sequence writes nothing.
        /// </summary>
        protected virtual void WritePolicies(XmlWriter writer, IEnumerable<string> policies, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (policies == null) throw new ArgumentNullException("policies");

            foreach(var policyId in policies)
                writer.WriteElementString(localPrefix, CmisConstants.Elements.Policies, localNamespace, policyId);
        }

        /// <summary>
        /// The properties element is always written, even for an empty dictionary, so a caller gets
        /// an element holding only extensions in that case.
        /// </summary>
        protected virtual void WriteProperties(XmlWriter writer, IPropertyDictionary properties, string localPrefix, string localNamespace)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (properties == null) throw new ArgumentNullException("properties");

            writer.WriteStartElement(localPrefix, CmisConstants.Elements.Properties, localNamespace);
            if (properties.Any())
            {
                // Property elements are written with the core prefix, so that prefix is declared
                // here when the properties element itself uses another prefix. With the core
                // prefix it is already in scope.
                if(!string.Equals(localPrefix, CmisConstants.PrefixCore, StringComparison.Ordinal))
                    writer.WriteAttributeString("xmlns", CmisConstants.PrefixCore, null, CmisConstants.CmisCoreNamespace);
                // Properties are written in the dictionary's own enumeration order.
                foreach (var prop in properties.Values)
                    WriteProperty(writer, prop);
            }
            // Extensions are written whether or not there were any properties.
            WriteAny(writer, properties.Extensions);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the updateProperties response: the object's Id under the ObjectId element, an
        /// optional change token, then extensions.
        /// </summary>
        protected virtual void WriteUpdatePropertiesResponse(XmlWriter writer, UpdatePropertiesResponse data)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (data == null) throw new ArgumentNullException("data");
            writer.WriteStartElement(CmisConstants.PrefixMess, CmisConstants.Elements.UpdatePropertiesResponse, CmisConstants.CmisMessageNamespace);
            writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace, data.Id.Id);
            // Only a null token is left out; an empty token becomes an empty element, unlike
            // WriteObjectIdChangeToken, which also drops empty tokens.
            if (data.ChangeToken != null)
                writer.WriteElementString(CmisConstants.PrefixMess, CmisConstants.Elements.ChangeToken, CmisConstants.CmisMessageNamespace, data.ChangeToken);
            WriteExtension(writer, data.Extensions, CmisConstants.PrefixMess, CmisConstants.CmisMessageNamespace, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Hands each definition to WritePropertyDefinitions in collection order. The writer is not
        /// checked here, and an empty collection writes nothing.
        /// </summary>
        protected virtual void WritePropertiesDefinitions(XmlWriter writer, ICollection<IPropertyDefinition> properties, string localPrefix, string localNamespace)
        {
            if (properties == null) throw new ArgumentNullException("properties");
            foreach (var p in properties)
                WritePropertyDefinitions(writer, p, localPrefix, localNamespace);
        }

        /// <summary>
        /// Picks the element name from PropertyType, then needs the property to carry the matching
        /// value type: string for Id, Html, String and Uri; bool, decimal, int and DateTime for the
        /// rest. A mismatch, such as an Integer property that is not IProperty&lt;int&gt;, throws
        /// InvalidOperationException after the start tag and attributes have been written.
        /// </summary>
        protected virtual void WriteProperty(XmlWriter writer, IProperty source)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            if (source == null) throw new ArgumentNullException("source");
            switch (source.PropertyType)
            {
                case PropertyType.Id:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyId, CmisConstants.CmisCoreNamespace);
                    // Attributes go out before any value element, because XmlWriter only accepts
                    // attributes before element content.
                    WritePropertyAtributes(writer, source);
                    var data1 = source as IProperty<string>;
                    if (data1 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    // With null Values the element is closed holding only its attributes: no
                    // values and no extensions.
                    if (data1.Values != null)
                    {
                        // Null strings are skipped, so a list of three entries with one null gives
                        // two value elements. The two-argument WriteElementString picks whatever
                        // prefix is bound to the core namespace.
                        foreach (var v in data1.Values.Where(v => v != null))
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, v);
                        WriteAny(writer, data1.Extensions);
                    }
                    break;
                case PropertyType.Html:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyHtml, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data2 = source as IProperty<string>;
                    if (data2 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data2.Values != null)
                    {
                        foreach (var v in data2.Values.Where(v => v != null))
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, v);
                        WriteAny(writer, data2.Extensions);
                    }
                    break;
                case PropertyType.String:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyString, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data3 = source as IProperty<string>;
                    if (data3 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data3.Values != null)
                    {
                        foreach (var v in data3.Values.Where(v => v != null))
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, v);
                        WriteAny(writer, data3.Extensions);
                    }
                    break;
                case PropertyType.Boolean:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyBoolean, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data4 = source as IProperty<Boolean>;
                    if (data4 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data4.Values != null)
                    {
                        // Boolean values cannot be null, so no filter is needed, and each becomes
                        // lowercase true or false.
                        foreach (var v in data4.Values)
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(v));
                        WriteAny(writer, data4.Extensions);
                    }
                    break;
                case PropertyType.Decimal:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyDecimal, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data5 = source as IProperty<decimal>;
                    if (data5 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data5.Values != null)
                    {
                        foreach (var v in data5.Values)
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(v));
                        WriteAny(writer, data5.Extensions);
                    }
                    break;
                case PropertyType.Integer:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyInteger, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data6 = source as IProperty<int>;
                    if (data6 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data6.Values != null)
                    {
                        foreach (var v in data6.Values)
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(v));
                        WriteAny(writer, data6.Extensions);
                    }
                    break;
                case PropertyType.DateTime:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyDateTime, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data7 = source as IProperty<DateTime>;
                    if (data7 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data7.Values != null)
                    {
                        foreach (var v in data7.Values)
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, XmlConvert.ToString(v, XmlDateTimeSerializationMode.Utc));
                        WriteAny(writer, data7.Extensions);
                    }
                    break;
                case PropertyType.Uri:
                    writer.WriteStartElement(CmisConstants.PrefixCore, CmisConstants.Elements.PropertyUri, CmisConstants.CmisCoreNamespace);
                    WritePropertyAtributes(writer, source);
                    var data8 = source as IProperty<string>;
                    if (data8 == null) throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
                    if (data8.Values != null)
                    {
                        foreach (var v in data8.Values.Where(v => v != null))
                            writer.WriteElementString(CmisConstants.Elements.Value, CmisConstants.CmisCoreNamespace, v);
                        WriteAny(writer, data8.Extensions);
                    }
                    break;
                // Any PropertyType not listed above cannot be serialized and raises the same
                // exception as a value-type mismatch.
                default:
                    throw new InvalidOperationException(string.Format(CmisSerializerExceptionMessages.Element0OfType1CannotBeSerialized, "source", source.GetType().Name));
            }
            // A single end call closes whichever property element the chosen case opened.
            writer.WriteEndElement();
        }
    }
}
