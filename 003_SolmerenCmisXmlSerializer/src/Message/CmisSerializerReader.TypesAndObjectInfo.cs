/*
 * Turns CMIS messaging XML for the type service calls (type children, type definition, type
 * descendants), for moving an object, and for several shared structures into request, response and
 * object-info values. Each reader checks that the XmlReader sits on the expected start tag and
 * throws an XmlException with line info if not. It then steps inside, reads the child elements in
 * a fixed order, collects trailing extension content and consumes the end tag before building its
 * result. The only shared state is the reader position: a method expects to start on its element
 * and leaves the reader just past that element's end. Nested data is read by recursion: type
 * containers and container lists call each other, and object info reads its relationships with
 * itself.
 */
namespace Solmeren.Cmis.XmlSerializer.Message
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using Solmeren.Cmis.Abstractions;
  using Solmeren.Cmis.Abstractions.Bindings;
  using Solmeren.Cmis.Abstractions.Bindings.Messaging;

  /// <summary>
  /// This class reads CMIS-Atom elements into their corresponding CMIS-Core objects using the an <see cref="System.Xml.XmlDictionaryReader"/>
  /// </summary>
  /// <remarks><para>The generic <see cref="ReadElement{T}"/> methods allows to read specific CMIS-Core types.</para> 
  /// <example><para>Below you see an example that reads PropertyDefinition</para>
  /// <code>
  /// var cmisSerializerReader = new CmisSerializerReader();
  /// var propertyDefinition = cmisSerializerReader.Read&lt;PropertyDefinition&gt;(reader);
  /// </code>
  /// </example>
  /// </remarks>
  public partial class CmisSerializerReader : ICmisXmlReader
  {
    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS-ws GetTypeChildrenRequest element
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS-ws GetTypeChildrenRequest element</param>
    /// <returns>The read <see cref="GetTypeChildrenRequest"/></returns>
    protected virtual GetTypeChildrenRequest ReadGetTypeChildren(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      // The check runs before anything is consumed, so a wrong element leaves the reader where it
      // was. IsStartElement first moves past whitespace and comments, so those do not cause a
      // mismatch.
      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeChildren, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeChildren, CmisConstants.CmisMessageNamespace), null);
      }

      // Consumes only the start tag, so the next check sees the first child element.
      reader.ReadStartElement();

      // These are nullable so that an absent optional element stays null and is not confused with
      // false or 0.
      string typeId = null;
      bool? includePropertyDefinitions = null;
      int? maxItems = null;
      int? skipCount = null;

      // The repository id is mandatory and must be the first child. It is checked outside the
      // wrapped block so that the error names the missing element.
      if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace), null);
      }

      RepositoryId repositoryId = null;
      IDictionary<string, object> extension = null;
      // The lambda assigns to captured locals; that is the only way the values read inside it
      // reach the constructor call below.
      WrapReadExceptionIntoXmlException(reader, () =>
        {
          // The string is stored as a RepositoryId through a conversion defined on that type.
          repositoryId = reader.ReadElementContentAsString();

          // Each optional element is tested once, in the fixed order typeId,
          // includePropertyDefinitions, maxItems, skipCount. If maxItems came first, the typeId
          // and includePropertyDefinitions checks would fail, maxItems would be read, and a later
          // typeId would then be missed by the skipCount check.
          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace))
          {
            typeId = reader.ReadElementContentAsString();
          }

          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludePropertyDefinitions, CmisConstants.CmisMessageNamespace))
          {
            includePropertyDefinitions = reader.ReadElementContentAsBoolean();
          }

          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.MaxItems, CmisConstants.CmisMessageNamespace))
          {
            // The content must parse as an xs:int; a value such as 3000000000 makes this read
            // throw instead of producing a number.
            maxItems = reader.ReadElementContentAsInt();
          }

          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.SkipCount, CmisConstants.CmisMessageNamespace))
          {
            skipCount = reader.ReadElementContentAsInt();
          }

          extension = ReadExtension(reader);
        });

      // Closes GetTypeChildren. This throws if any child element was left unread, for example one
      // that appeared out of order.
      reader.ReadEndElement();

      return new GetTypeChildrenRequest(repositoryId, typeId, includePropertyDefinitions, maxItems, skipCount, extension);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeChildrenResponse</c> as defined in the CMIS schema cmis-messaging.xsd
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeChildrenResponse</c></param>
    /// <returns>A <see cref="GetTypeChildrenResponse"/> built from the read XML element</returns>
    protected virtual GetTypeChildrenResponse ReadGetTypeChildrenResponse(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeChildrenResponse, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeChildrenResponse, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      var objectTypes = new List<ITypeDefinition>();
      // Starts at null, so a response without a NumItems element reports an unknown count
      // instead of zero items.
      int? numItems = null;
      // Here the Types element acts as a wrapper that is entered below. The loop then reads inner
      // elements that have the same name, so the layout is response > types > (types*,
      // hasMoreItems, numItems?, extensions).
      if (!reader.IsStartElement(CmisConstants.Elements.Types, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Types, CmisConstants.CmisMessageNamespace), null);
      }
      
      reader.ReadStartElement();

      bool hasMoreItems = false;
      IDictionary<string, object> extension = null;
      WrapReadExceptionIntoXmlException(reader, () =>
      {
        // Each ReadType call consumes one inner Types element. With no inner elements the list
        // stays empty rather than null.
        while (reader.IsStartElement(CmisConstants.Elements.Types, CmisConstants.CmisMessageNamespace))
        {
          objectTypes.Add(ReadType(reader, CmisConstants.Elements.Types));
        }

        // HasMoreItems is required directly after the type list. A response without it fails even
        // when it holds types.
        if (!reader.IsStartElement(CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace))
        {
          throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.HasMoreItems, CmisConstants.CmisMessageNamespace), null);
        }

        hasMoreItems = reader.ReadElementContentAsBoolean();

        if (reader.IsStartElement(CmisConstants.Elements.NumItems, CmisConstants.CmisMessageNamespace))
        {
          numItems = reader.ReadElementContentAsInt();
        }

        // Anything left after numItems is collected as the extension dictionary.
        extension = ReadAny(reader);
      });

      // The first end tag closes the wrapping Types element and the second closes the response.
      // Reversing or dropping either would leave the reader at the wrong depth.
      reader.ReadEndElement();
      reader.ReadEndElement();

      return new GetTypeChildrenResponse(objectTypes, hasMoreItems, numItems, extension);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS-ws GetTypeDefinitionRequest element
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS-ws GetTypeDefinitionRequest element</param>
    /// <returns>The read <see cref="GetTypeDefinitionRequest"/></returns>
    protected virtual GetTypeDefinitionRequest ReadGetTypeDefinition(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeDefinition, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeDefinition, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace), null);
      }

      RepositoryId repositoryId = null;
      string typeId = null;
      IDictionary<string, object> extension = null;
      WrapReadExceptionIntoXmlException(reader, () =>
        {
          repositoryId = reader.ReadElementContentAsString();

          // Unlike the children request, typeId is mandatory here, so a definition request without
          // it is rejected.
          if (!reader.IsStartElement(CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace))
          {
            throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace), null);
          }

          typeId = reader.ReadElementContentAsString();
          extension = ReadExtension(reader);
        });
      reader.ReadEndElement();

      return new GetTypeDefinitionRequest(repositoryId, typeId, extension);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeDefinitionResponse</c> as defined in the CMIS schema cmis-messaging.xsd
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeDefinitionResponse</c></param>
    /// <returns>A <see cref="GetTypeDefinitionResponse"/> built from the read XML element</returns>
    protected virtual GetTypeDefinitionResponse ReadGetTypeDefinitionResponse(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeDefinitionResponse, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeDefinitionResponse, CmisConstants.CmisMessageNamespace), null);
      }

      // This must be read before ReadStartElement. For an empty element such as
      // <getTypeDefinitionResponse/>, ReadStartElement consumes the whole element, so there is no
      // end tag for ReadEndElement to close.
      var hasContent = !reader.IsEmptyElement;
      reader.ReadStartElement();
      ITypeDefinition objectType = null;

      if (hasContent)
      {
        WrapReadExceptionIntoXmlException(reader, () =>
        {
          // The type is optional. A missing type element or an empty response both produce a
          // response whose type is null.
          if (reader.IsStartElement(CmisConstants.Elements.Type, CmisConstants.CmisMessageNamespace))
          {
            objectType = ReadType(reader, CmisConstants.Elements.Type);
          }
        });

        // Reached only for a non-empty element; it requires that nothing besides the optional type
        // remains inside.
        reader.ReadEndElement();
      }
      

      return new GetTypeDefinitionResponse(objectType);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS-ws GetTypeDescendantsRequest element
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS-ws GetTypeDescendantsRequest element</param>
    /// <returns>The read <see cref="GetTypeDescendantsRequest"/></returns>
    protected virtual GetTypeDescendantsRequest ReadGetTypeDescendants(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeDescendants, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeDescendants, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      string typeId = null;
      int? depth = null;
      bool? includePropertyDefinitions = null;

      if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace), null);
      }

      RepositoryId repositoryId = null;
      IDictionary<string, object> extension = null;
      WrapReadExceptionIntoXmlException(reader, () =>
        {
          repositoryId = reader.ReadElementContentAsString();

          // Optional elements are read in the order typeId, depth, includePropertyDefinitions; an
          // element out of this order is not picked up by the later checks.
          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.TypeId, CmisConstants.CmisMessageNamespace))
          {
            typeId = reader.ReadElementContentAsString();
          }

          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Depth, CmisConstants.CmisMessageNamespace))
          {
            // Depth is taken as written with no range check, so -1 or 0 reaches the request
            // unchanged. It stays null when the element is absent.
            depth = reader.ReadElementContentAsInt();
          }

          if (IsStartElementWithoutNill(reader, CmisConstants.Elements.IncludePropertyDefinitions, CmisConstants.CmisMessageNamespace))
          {
            includePropertyDefinitions = reader.ReadElementContentAsBoolean();
          }

          extension = ReadExtension(reader);
        });

      reader.ReadEndElement();

      return new GetTypeDescendantsRequest(repositoryId, typeId, depth, includePropertyDefinitions, extension);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeDescendantsResponse</c> as defined in the CMIS schema cmis-messaging.xsd
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>GetTypeDescendantsResponse</c></param>
    /// <returns>A <see cref="GetTypeDescendantsResponse"/> built from the read XML element</returns>
    protected virtual GetTypeDescendantsResponse ReadGetTypeDescendantsResponse(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.GetTypeDescendantsResponse, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.GetTypeDescendantsResponse, CmisConstants.CmisMessageNamespace), null);
      }

      // The same empty-element handling as the definition response: the flag is captured before
      // the start tag is consumed.
      var hasContent = !reader.IsEmptyElement;
      reader.ReadStartElement();
      ICollection<ITypeDefinitionContainer> objectType = null;

      if (hasContent)
      {
        WrapReadExceptionIntoXmlException(reader, () =>
        {
          if (reader.IsStartElement(CmisConstants.Elements.Types, CmisConstants.CmisMessageNamespace))
          {
            // Unlike the children response, the descendants are repeated Types siblings with no
            // wrapper, read as a list of containers. When none are present, the collection stays
            // null rather than empty.
            objectType = ReadTypeContainerList(reader, CmisConstants.Elements.Types);
          }
        });

        reader.ReadEndElement();
      }

      return new GetTypeDescendantsResponse(objectType);
    }

    /// <summary>
    /// Reads one tree node: a type element, then optional nested child containers, then extensions.
    /// Children are read through ReadTypeContainerList, which calls back into this method, so a
    /// type tree of any depth is read depth-first.
    /// </summary>
    protected virtual ITypeDefinitionContainer ReadTypeContainer(XmlReader reader, string localName)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      // The depth is recorded after entering the container, so it is the depth of the container's
      // direct children. The Children test below compares against it so that only a children
      // element that is a sibling of the type element starts recursion.
      var startDepth = reader.Depth;
      ITypeDefinition typeDefinition = ReadType(reader, CmisConstants.Elements.Type);
      IList<ITypeDefinitionContainer> typeChildren = null;
      if (reader.IsStartElement(CmisConstants.Elements.Children, CmisConstants.CmisMessageNamespace) && startDepth == reader.Depth)
      {
        // Each child container is itself an element named Children, so the recursion passes that
        // name down instead of the caller's localName.
        typeChildren = ReadTypeContainerList(reader, CmisConstants.Elements.Children);
      }
      IDictionary<string, object> extensions = ReadAny(reader);

      reader.ReadEndElement();

      // A leaf node has null Children, not an empty array; the list is copied to an array only
      // when a children element was read.
      return new ObjectTypeContainer 
      { 
        Children = typeChildren == null ? null : typeChildren.ToArray(), 
        TypeDefinition = typeDefinition, 
        Extensions = extensions 
      };
    }

    /// <summary>
    /// Reads consecutive sibling containers of one name and requires at least one. The loop stops
    /// at the first element with another name, at an element found at another depth, or at the
    /// parent's end tag. For example, three &lt;types&gt; siblings followed by the end tag give
    /// three containers, and each ReadTypeContainer call consumes one element completely.
    /// </summary>
    protected virtual IList<ITypeDefinitionContainer> ReadTypeContainerList(XmlReader reader, string localName)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, CmisConstants.CmisMessageNamespace), null);
      }

      var result = new List<ITypeDefinitionContainer>();
      var startDepth = reader.Depth;
      while (reader.IsStartElement(localName, CmisConstants.CmisMessageNamespace) && reader.Depth == startDepth)
      {
        result.Add(ReadTypeContainer(reader, localName));
      }

      return result;
    }


    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS-ws MoveObjectRequest element
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS-ws MoveObjectRequest element</param>
    /// <returns>The read <see cref="MoveObjectRequest"/></returns>
    protected virtual MoveObjectRequest ReadMoveObject(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.MoveObject, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.MoveObject, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      if (!reader.IsStartElement(CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.RepositoryId, CmisConstants.CmisMessageNamespace), null);
      }

      RepositoryId repositoryId = null;
      ObjectId objectId = null;
      FolderId targetFolderId = null;
      FolderId sourceFolderId = null;
      IDictionary<string, object> extension = null;
      WrapReadExceptionIntoXmlException(reader, () =>
        {
          repositoryId = reader.ReadElementContentAsString();

          // All four ids are required, in the order repositoryId, objectId, targetFolderId,
          // sourceFolderId.
          if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
          {
            throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace), null);
          }

          objectId = reader.ReadElementContentAsString();

          if (!reader.IsStartElement(CmisConstants.Elements.TargetFolderId, CmisConstants.CmisMessageNamespace))
          {
            throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.TargetFolderId, CmisConstants.CmisMessageNamespace), null);
          }

          targetFolderId = reader.ReadElementContentAsString();

          if (!reader.IsStartElement(CmisConstants.Elements.SourceFolderId, CmisConstants.CmisMessageNamespace))
          {
            throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.SourceFolderId, CmisConstants.CmisMessageNamespace), null);
          }

          sourceFolderId = reader.ReadElementContentAsString();
          extension = ReadExtension(reader);
        });

      reader.ReadEndElement();

      // The constructor takes sourceFolderId before targetFolderId, the reverse of their order in
      // the XML.
      return new MoveObjectRequest(repositoryId, objectId, sourceFolderId, targetFolderId, extension);
    }

    /// <summary>
    /// Reads an element from a <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>MoveObjectResponse</c> as defined in the CMIS schema cmis-messaging.xsd
    /// </summary>
    /// <param name="reader">A <see cref="XmlReader"/> that represents the CMIS message structure
    /// <c>MoveObjectResponse</c></param>
    /// <returns>A <see cref="MoveObjectResponse"/> built from the read XML element</returns>
    protected virtual MoveObjectResponse ReadMoveObjectResponse(XmlReader reader)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(CmisConstants.Elements.MoveObjectResponse, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.MoveObjectResponse, CmisConstants.CmisMessageNamespace), null);
      }

      reader.ReadStartElement();

      if (!reader.IsStartElement(CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ObjectId, CmisConstants.CmisMessageNamespace), null);
      }

      ObjectId objectId = null;
      IDictionary<string, object> extension = null;
      WrapReadExceptionIntoXmlException(reader, () =>
        {
          objectId = reader.ReadElementContentAsString();
          extension = ReadExtension(reader);
        });

      reader.ReadEndElement();

      // The ObjectId is converted back to a string for the response constructor.
      return new MoveObjectResponse((string)objectId, extension);
    }

    /// <summary>
    /// Reads an id with an optional new id and change token. The outer element is matched in
    /// parentNamespace, while its children are matched in localNamespace. Nothing here is wrapped
    /// by WrapReadExceptionIntoXmlException, so read errors surface as the reader throws them.
    /// </summary>
    protected virtual IObjectIdChangeToken ReadObjectIdAndChangeTokenType(XmlReader reader, string parentNamespace, string localName, string localNamespace)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, parentNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, parentNamespace), null);
      }

      reader.ReadStartElement();
      string changeToken = null;
      ObjectId newObjectId = null;
      if (!reader.IsStartElement(CmisConstants.Elements.Id, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Id, localNamespace), null);
      }

      // The id is required and first; newId and then changeToken may follow, and each is
      // recognised only in that order.
      ObjectId id = reader.ReadElementContentAsString();
      if (reader.IsStartElement(CmisConstants.Elements.NewId, localNamespace))
      {
        newObjectId = reader.ReadElementContentAsString();
      }

      if (reader.IsStartElement(CmisConstants.Elements.ChangeToken, localNamespace))
      {
        // This overload checks the element's name and namespace again before reading its content.
        changeToken = reader.ReadElementContentAsString(CmisConstants.Elements.ChangeToken, localNamespace);
      }

      IDictionary<string, object> extensions = ReadAny(reader);

      reader.ReadEndElement();

      return new ObjectIdChangeToken(id, changeToken, newObjectId) { Extensions = extensions };
    }

    /// <summary>
    /// Collects consecutive siblings with the given name and requires at least one. The same
    /// namespace is passed for both the outer element and its children, and unlike the type
    /// container list there is no depth check.
    /// </summary>
    protected virtual IList<IObjectIdChangeToken> ReadObjectIdAndChangeTokenTypeList(XmlReader reader, string localName, string localNamespace)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
      }

      var list = new List<IObjectIdChangeToken>();
      while (reader.IsStartElement(localName, localNamespace))
      {
        list.Add(ReadObjectIdAndChangeTokenType(reader, localNamespace, localName, localNamespace));
      }

      return list;
    }

    /// <summary>
    /// Reads an object description whose optional parts must appear in schema order; a missing part
    /// is left null, or empty for relationships, policy ids and renditions.
    /// </summary>
    protected virtual ObjectInfo ReadObjectInfo(XmlReader reader, string localName, string localNamespace)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
      }

      // Captured before the start tag is consumed. For an empty element such as <object/>, nothing
      // is read inside it and ReadEndElement is skipped because there is no end tag.
      var nonEmptyElement = !reader.IsEmptyElement;
      reader.ReadStartElement();
      IPropertyDictionary properties = null;
      IAllowableActions allowableActions = null;
      IAcl acl = null;
      // The list-valued parts start empty, so an empty or sparse object yields empty lists, while
      // properties, actions, acl, exactAcl, change event and extensions stay null.
      var relationship = new List<ObjectInfo>();
      bool? exactAcl = null;
      IChangeEvent changeEvent = null;
      var policyIds = new List<string>();
      var renditions = new List<IRendition>();
      IDictionary<string, object> extensions = null;

      if (nonEmptyElement)
      {
        // Every optional part is tested once, in the order properties, allowableActions,
        // relationships, changeEventInfo, acl, exactACL, policyIds, renditions. A part that
        // appears out of this order is not read by the later checks.
        if (reader.IsStartElement(CmisConstants.Elements.Properties, CmisConstants.CmisCoreNamespace))
        {
          properties = ReadProperties(reader, CmisConstants.Elements.Properties, CmisConstants.CmisCoreNamespace);
        }
        if (reader.IsStartElement(CmisConstants.Elements.AllowableActions, CmisConstants.CmisCoreNamespace))
        {
          allowableActions = ReadAllowableActions(reader, CmisConstants.CmisCoreNamespace);
        }
        while (reader.IsStartElement(CmisConstants.Elements.Relationship, CmisConstants.CmisCoreNamespace))
        {
          // Each relationship has the same layout as an object and is read by recursion.
          // Relationships nested inside relationships are therefore read as well.
          relationship.Add(ReadObjectInfo(reader, CmisConstants.Elements.Relationship, CmisConstants.CmisCoreNamespace));
        }
        if (reader.IsStartElement(CmisConstants.Elements.ChangeEventInfo, CmisConstants.CmisCoreNamespace))
        {
          changeEvent = ReadChangeEvent(reader, CmisConstants.Elements.ChangeEventInfo, CmisConstants.CmisCoreNamespace);
        }
        if (reader.IsStartElement(CmisConstants.Elements.Acl, CmisConstants.CmisCoreNamespace))
        {
          acl = ReadCmisAccessControlListType(reader, CmisConstants.Elements.Acl, CmisConstants.CmisCoreNamespace);
        }
        if (reader.IsStartElement(CmisConstants.Elements.ExactACL, CmisConstants.CmisCoreNamespace))
        {
          exactAcl = reader.ReadElementContentAsBoolean(CmisConstants.Elements.ExactACL, CmisConstants.CmisCoreNamespace);
        }
        if (reader.IsStartElement(CmisConstants.Elements.PolicyIds, CmisConstants.CmisCoreNamespace))
        {
          // An empty <policyIds/> is consumed completely by ReadStartElement, so the ids and the
          // end tag are read only when it has content.
          var emptyPolicyIds = reader.IsEmptyElement;
          reader.ReadStartElement();
          if (!emptyPolicyIds)
          {
            while (reader.IsStartElement(CmisConstants.Elements.Id, CmisConstants.CmisCoreNamespace))
            {
              policyIds.Add(reader.ReadElementContentAsString());
            }
            // The dictionary returned here is dropped: extension content inside policyIds is
            // consumed so that the end tag can be reached, but it is not kept.
            ReadAny(reader);
            reader.ReadEndElement();
          }
        }
        // Renditions may repeat; each call consumes one rendition element.
        while (reader.IsStartElement(CmisConstants.Elements.Rendition, CmisConstants.CmisCoreNamespace))
        {
          renditions.Add(ReadRendition(reader, CmisConstants.Elements.Rendition, CmisConstants.CmisCoreNamespace));
        }
        extensions = ReadAny(reader);

        reader.ReadEndElement();
      }

      // Only the property values are passed on.
      return new ObjectInfo(properties == null ? null : properties.Values, relationship, allowableActions, acl, exactAcl, policyIds, renditions, extensions) { ChangeEventInfo = changeEvent };
    }

    /// <summary>
    /// Reads a change event: changeType (created, updated, deleted or security) and changeTime,
    /// both required and in this order.
    /// </summary>
    protected virtual IChangeEvent ReadChangeEvent(XmlReader reader, string localName, string localNamespace)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
      }

      reader.ReadStartElement();
      if (!reader.IsStartElement(CmisConstants.Elements.ChangeType, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.ChangeType, localNamespace), null);
      }

      ChangeType changeType;
      var value = reader.ReadElementContentAsString();
      // The match is exact and case-sensitive, so "Created" or an empty value falls to the default
      // and throws.
      switch (value)
      {
        case "created":
          changeType = ChangeType.Created;
          break;
        case "updated":
          changeType = ChangeType.Updated;
          break;
        case "deleted":
          changeType = ChangeType.Deleted;
          break;
        case "security":
          changeType = ChangeType.Security;
          break;
        default:
          throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.IsNotAValidValue0ForElement1OfNamespace2, value, CmisConstants.Elements.ChangeType, localNamespace), null);
      }

      // The overload that takes a name requires that the next element be changeTime in this
      // namespace, and it throws an XmlException otherwise. This makes changeTime mandatory and
      // places it directly after changeType.
      var changeTime = reader.ReadElementContentAsDateTime(CmisConstants.Elements.ChangeTime, localNamespace);
      // Any elements after changeTime are collected as the event's extensions before the end tag
      // is consumed.
      var changeEvent = new ChangeEvent(changeType, changeTime) { Extensions = ReadAny(reader) };
      reader.ReadEndElement();
      return changeEvent;
    }

    /// <summary>
    /// Reads an object entry inside a folder listing: the required object, an optional path
    /// segment, and then extensions.
    /// </summary>
    protected virtual ObjectInFolder ReadObjectToInFolderType(XmlReader reader, string localName, string localNamespace)
    {
      if (null == reader)
      {
        throw new ArgumentNullException("reader");
      }

      if (!reader.IsStartElement(localName, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, localName, localNamespace), null);
      }

      reader.ReadStartElement();

      if (!reader.IsStartElement(CmisConstants.Elements.Object, localNamespace))
      {
        throw CreateXmlExceptionWithCurrentLineInfo(reader, string.Format(CmisSerializerExceptionMessages.Element0FromNamespace1Expected, CmisConstants.Elements.Object, CmisConstants.CmisMessageNamespace), null);
      }

      // The object element is read in localNamespace with the same layout rules as any other
      // object info.
      ObjectInfo cmisObject = ReadObjectInfo(reader, CmisConstants.Elements.Object, localNamespace);

      string pathSegment = null;
      // The path segment is looked for in the messaging namespace whatever localNamespace is, so
      // one in another namespace is not read here.
      if (reader.IsStartElement(CmisConstants.Elements.PathSegment, CmisConstants.CmisMessageNamespace))
      {
        pathSegment = reader.ReadElementContentAsString();
      }

      IDictionary<string, object> extensions = ReadAny(reader);

      reader.ReadEndElement();

      // pathSegment stays null when the element is absent.
      return new ObjectInFolder(cmisObject, pathSegment, extensions);
    }
  }
}
