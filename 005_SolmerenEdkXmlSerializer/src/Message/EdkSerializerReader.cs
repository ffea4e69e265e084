/*
 * Reads EDK-specific message bodies from an XmlReader and hands every other message to the CMIS
 * base reader. ReadMessage stores this reader's validator in the static ObjectId.Validator. It
 * then picks a parser by testing the current element against six EDK request and response elements
 * in a fixed order. Request parsers consume a fixed element sequence and throw XmlException when a
 * required element is missing. Their parse failures pass through TryWrapReadException, so format,
 * argument, operation and overflow errors surface as XmlException with line information. The
 * ReadExtension and ReadAny overrides pull EDK values out of the XML and return them as string
 * entries under EdkExtensionKeys keys.
 */
namespace Solmeren.Edk.XmlSerializer.Message {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Serialization;

    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using Solmeren.Cmis.XmlSerializer;
    using Solmeren.Cmis.XmlSerializer.Message;
    using Solmeren.Edk.Abstractions;
    using Solmeren.Edk.Abstractions.Bindings.Messaging;

    /// <summary>
    /// EDK message reader.
    /// </summary>
    public class EdkSerializerReader : CmisSerializerReader {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdkSerializerReader"/> class.
        /// </summary>
        /// <param name="cmisIdValidator">CMIS ID validator.</param>
        public EdkSerializerReader(ICmisIdValidator cmisIdValidator) : base(cmisIdValidator) {
        }

        /// <inheritdoc />
        public override IMessage ReadMessage(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // ObjectId.Validator is static, so this assignment is shared by every reader instance
            // and the most recent ReadMessage call decides which validator is in effect; it is set
            // before any branch, so the EDK parsers and the base reader both run with it.
            ObjectId.Validator = this.CmisIdValidator;

            // Each branch names the EDK services namespace; the first matching element returns at
            // once and the later checks are not tried.
            if (CanReadFirst(reader, EdkConstants.Elements.GetOrCreateFolder, EdkConstants.EdkServicesNamespace)) {
                return this.ReadGetOrCreateFolder(reader);
            }

            if (CanReadFirst(reader, EdkConstants.Elements.SetArchivedOn, EdkConstants.EdkServicesNamespace)) {
                return this.ReadSetArchivedOn(reader);
            }

            if (CanReadFirst(reader, EdkConstants.Elements.GetOrCreateUserFolder, EdkConstants.EdkServicesNamespace)) {
                return this.ReadGetOrCreateUserFolder(reader);
            }
            if (CanReadFirst(reader, EdkConstants.Elements.GetOrCreateUserFolderResponse, EdkConstants.EdkServicesNamespace)) {
                return this.ReadGetOrCreateUserFolderResponse(reader);
            }

            if (CanReadFirst(reader, EdkConstants.Elements.GetOrCreateCurrentUserFolder, EdkConstants.EdkServicesNamespace)) {
                return this.ReadGetOrCreateCurrentUserFolder(reader);
            }
            if (CanReadFirst(reader, EdkConstants.Elements.GetOrCreateCurrentUserFolderResponse, EdkConstants.EdkServicesNamespace)) {
                return this.ReadGetOrCreateCurrentUserFolderResponse(reader);
            }

            // Anything not matched above is left to the base class reader.
            return base.ReadMessage(reader);
        }

        /// <inheritdoc />
        protected override IDictionary<string, object> ReadExtension(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // The result starts empty and only gains the two EDK keys below, so callers get an
            // empty dictionary rather than null when the extension is absent, nil or holds neither
            // value.
            Dictionary<string, object> result = new Dictionary<string, object>();
            bool? createMissingFolders = null;
            DateTime? retentionDate = null;

            // Only a non-nil extension element in the CMIS message namespace is parsed here;
            // hasChildren is taken before ReadStartElement because that call fully consumes a
            // self-closing element, which must then not be followed by ReadEndElement.
            if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Extension, CmisConstants.CmisMessageNamespace)) {
                bool hasChildren = !reader.IsEmptyElement;
                reader.ReadStartElement();

                if (hasChildren) {
                    // Only a leading query element in the CMIS core namespace is inspected; if the
                    // first child is anything else, control goes straight to the ReadEndElement
                    // that closes the extension.
                    if (reader.IsStartElement(CmisConstants.Elements.Query, CmisConstants.CmisCoreNamespace)) {
                        bool hasQueryChildren = !reader.IsEmptyElement;
                        reader.ReadStartElement();

                        if (hasQueryChildren) {
                            // The statement is not kept: ReadInnerXml returns its content and
                            // moves the reader past its end tag so the following optional elements
                            // can be tested.
                            if (reader.IsStartElement(CmisConstants.Elements.Statement, CmisConstants.CmisCoreNamespace)) {
                                reader.ReadInnerXml();
                            }

                            // createMissingFolders and retentionDate are both optional but are
                            // only recognised in this order after the statement, since each
                            // IsStartElement test looks only at the current node.
                            if (reader.IsStartElement(CmisConstants.Elements.CreateMissingFolders, CmisConstants.CmisMessageNamespace)) {
                                createMissingFolders = reader.ReadElementContentAsBoolean();
                            }

                            if (reader.IsStartElement(CmisConstants.Elements.RetentionDate, CmisConstants.CmisMessageNamespace)) {
                                retentionDate = reader.ReadElementContentAsDateTime();
                            }

                            // Closes the query element; it runs only when the query had children,
                            // matching the flag taken before its start tag was read.
                            reader.ReadEndElement();
                        }
                    }

                    reader.ReadEndElement();
                }
            }
            else {
                // A missing or nil extension element is passed to the base reader; the two EDK
                // values stay null on this path, so neither key is added below.
                base.ReadExtension(reader);
            }

            if (createMissingFolders != null) {
                // The flag is stored as text from bool.ToString, so true becomes "True" with a
                // capital letter, not the lowercase xsd form it had in the XML.
                result.Add(EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey, createMissingFolders.Value.ToString());
            }

            if (retentionDate != null) {
                // The retention date is stored as its Windows file time, the count of
                // 100-nanosecond intervals since the file-time epoch in UTC, written as a decimal
                // string; a Local-kind value is converted to UTC first, and a date before the
                // epoch makes ToFileTimeUtc throw ArgumentOutOfRangeException.
                result.Add(EdkExtensionKeys.MoveObject_RetentionDateKey, retentionDate.Value.ToFileTimeUtc().ToString());
            }

            return result;
        }

        /// <inheritdoc />
        protected override IDictionary<string, object> ReadAny(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            string md5 = null;
            bool? removeInheritedACEs = null;

            // Both EDK elements are consumed before base.ReadAny runs. md5, in the CMIS core
            // namespace, is only recognised before removeInherited, in the CMIS message namespace,
            // because each test looks only at the current node.
            if (reader.IsStartElement(CmisConstants.Elements.Md5, CmisConstants.CmisCoreNamespace)) {
                md5 = reader.ReadElementContentAsString();
            }
            if (reader.IsStartElement(CmisConstants.Elements.RemoveInherited, CmisConstants.CmisMessageNamespace)) {
                removeInheritedACEs = reader.ReadElementContentAsBoolean();
            }

            // The EDK entries are added to the dictionary the base returns after it has read the
            // rest; per the IDictionary contract, Add throws ArgumentException if that dictionary
            // already holds one of these keys.
            var result = base.ReadAny(reader);

            if (md5 != null) {
                result.Add(EdkExtensionKeys.ContentStream_Md5Key, md5);
            }
            if (removeInheritedACEs != null) {
                result.Add(EdkExtensionKeys.AccessControlList_RemoveInheritedKey, removeInheritedACEs.Value.ToString());
            }

            return result;
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="GetOrCreateFolderRequest"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="GetOrCreateFolderRequest"/> object.</returns>
        protected virtual GetOrCreateFolderRequest ReadGetOrCreateFolder(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // Expected sequence is the start tag, then repositoryId and path, both required and in
            // the EDK services namespace, then the end tag; a missing or misplaced element raises
            // an XmlException formatted with the expected and the actual name and namespace.
            try {
                if (!reader.IsStartElement(EdkConstants.Elements.GetOrCreateFolder, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.GetOrCreateFolder, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                reader.ReadStartElement();

                if (!reader.IsStartElement(EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                RepositoryId repositoryId = (RepositoryId)reader.ReadElementContentAsString();
                // The path uses the CMIS element name but is looked up in the EDK services
                // namespace, so a path element in the CMIS message namespace is rejected.
                if (!reader.IsStartElement(CmisConstants.Elements.Path, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, CmisConstants.Elements.Path, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                // An empty path element yields an empty string, not null; no further checks are
                // made on the path here.
                string path = reader.ReadElementContentAsString();

                reader.ReadEndElement();

                return new GetOrCreateFolderRequest(repositoryId, path);
            }
            catch (Exception exception) {
                // Failures of the four types handled by TryWrapReadException are rethrown as
                // XmlException with line information; anything else, including the XmlExceptions
                // built above, is rethrown unchanged by the bare throw, keeping its stack trace.
                var throwException = TryWrapReadException(reader, exception);
                if (throwException != null) {
                    throw throwException;
                }
                throw;
            }
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="SetArchivedOnRequest"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="SetArchivedOnRequest"/> object.</returns>
        protected virtual SetArchivedOnRequest ReadSetArchivedOn(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // Same shape as ReadGetOrCreateFolder, with a required documentId in place of path;
            // both ids come from an explicit cast of their element text.
            try {
                if (!reader.IsStartElement(EdkConstants.Elements.SetArchivedOn, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.SetArchivedOn, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                reader.ReadStartElement();

                if (!reader.IsStartElement(EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                RepositoryId repositoryId = (RepositoryId)reader.ReadElementContentAsString();
                if (!reader.IsStartElement(EdkConstants.Elements.DocumentId, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.DocumentId, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                DocumentId documentId = (DocumentId)reader.ReadElementContentAsString();

                reader.ReadEndElement();

                return new SetArchivedOnRequest(repositoryId, documentId);
            }
            catch (Exception exception) {
                var throwException = TryWrapReadException(reader, exception);
                if (throwException != null) {
                    throw throwException;
                }
                throw;
            }
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="GetOrCreateUserFolderRequest"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="GetOrCreateUserFolderRequest"/> object.</returns>
        protected virtual GetOrCreateUserFolderRequest ReadGetOrCreateUserFolder(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            try {
                if (!reader.IsStartElement(EdkConstants.Elements.GetOrCreateUserFolder, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.GetOrCreateUserFolder, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                reader.ReadStartElement();

                // The helper reads repositoryId and the optional systemId and transactionId and
                // leaves the reader on the next node, so userId must follow them directly.
                var commonIds = this.ReadCreateUserFolderBase(reader);
                var repositoryId = commonIds.RepositoryId;
                var systemId = commonIds.SystemId;
                var transactionId = commonIds.TransactionId;

                // userId is required here; the current-user request has no user element at all.
                if (!reader.IsStartElement(EdkConstants.Elements.UserId, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.UserId, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                var userId = reader.ReadElementContentAsString();

                string filter = null;
                // The filter is optional; a nil filter element is skipped and leaves the filter
                // null.
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, EdkConstants.EdkServicesNamespace)) {
                    filter = reader.ReadElementContentAsString();
                }

                reader.ReadEndElement();

                // The repository id comes back from the helper as a string and is cast to
                // RepositoryId again; systemId, transactionId and filter are null when their
                // elements were absent.
                return new GetOrCreateUserFolderRequest((RepositoryId)repositoryId, userId, systemId, transactionId, filter);
            }
            catch (Exception exception) {
                var throwException = TryWrapReadException(reader, exception);
                if (throwException != null) {
                    throw throwException;
                }
                throw;
            }
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="GetOrCreateUserFolderResponse"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="GetOrCreateUserFolderResponse"/> object.</returns>
        protected virtual GetOrCreateUserFolderResponse ReadGetOrCreateUserFolderResponse(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // Unlike the request parsers, this outer check sits outside any try block and reports
            // through the base CreateXmlExceptionWithCurrentLineInfo with a different message;
            // only the object read inside the helper goes through TryWrapReadException.
            if (!reader.IsStartElement(EdkConstants.Elements.GetOrCreateUserFolderResponse, EdkConstants.EdkServicesNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.Element0FromNamespace1Expected, EdkConstants.Elements.GetOrCreateUserFolderResponse, EdkConstants.EdkServicesNamespace),
                    null);
            }
            var objectInfo = this.ReadGetOrCreateUserFolderResponseBase(reader);
            // The helper consumes the start tag and the object element, so this call closes the
            // response element; a failure here is not wrapped.
            reader.ReadEndElement();

            return new GetOrCreateUserFolderResponse(objectInfo);
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="GetOrCreateCurrentUserFolderRequest"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="GetOrCreateCurrentUserFolderRequest"/> object.</returns>
        protected virtual GetOrCreateCurrentUserFolderRequest ReadGetOrCreateCurrentUserFolder(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            try {
                if (!reader.IsStartElement(EdkConstants.Elements.GetOrCreateCurrentUserFolder, EdkConstants.EdkServicesNamespace)) {
                    throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.GetOrCreateCurrentUserFolder, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
                }
                reader.ReadStartElement();

                // Reads the same id sequence as ReadGetOrCreateUserFolder, then goes straight to
                // the optional filter because this request carries no user id.
                var commonIds = this.ReadCreateUserFolderBase(reader);
                var repositoryId = commonIds.RepositoryId;
                var systemId = commonIds.SystemId;
                var transactionId = commonIds.TransactionId;

                string filter = null;
                if (IsStartElementWithoutNill(reader, CmisConstants.Elements.Filter, EdkConstants.EdkServicesNamespace)) {
                    filter = reader.ReadElementContentAsString();
                }

                reader.ReadEndElement();

                return new GetOrCreateCurrentUserFolderRequest((RepositoryId)repositoryId, systemId, transactionId, filter);
            }
            catch (Exception exception) {
                var throwException = TryWrapReadException(reader, exception);
                if (throwException != null) {
                    throw throwException;
                }
                throw;
            }
        }

        /// <summary>
        /// Parses and reads xml data and constructs <see cref="GetOrCreateCurrentUserFolderResponse"/> object from them.
        /// </summary>
        /// <param name="reader">XML reader containing xml data to parse.</param>
        /// <returns>Newly constructed <see cref="GetOrCreateCurrentUserFolderResponse"/> object.</returns>
        protected virtual GetOrCreateCurrentUserFolderResponse ReadGetOrCreateCurrentUserFolderResponse(XmlReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // Shares ReadGetOrCreateUserFolderResponseBase with the user-folder response; only the
            // outer element name and the result type differ.
            if (!reader.IsStartElement(EdkConstants.Elements.GetOrCreateCurrentUserFolderResponse, EdkConstants.EdkServicesNamespace)) {
                throw CreateXmlExceptionWithCurrentLineInfo(
                    reader,
                    string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.Element0FromNamespace1Expected, EdkConstants.Elements.GetOrCreateCurrentUserFolderResponse, EdkConstants.EdkServicesNamespace),
                    null);
            }
            var objectInfo = this.ReadGetOrCreateUserFolderResponseBase(reader);
            reader.ReadEndElement();

            return new GetOrCreateCurrentUserFolderResponse(objectInfo);
        }

        //
        // Private methods
        //

        private (string RepositoryId, string SystemId, string TransactionId) ReadCreateUserFolderBase(XmlReader reader) {
            // Reads the ids common to both user-folder requests: repositoryId is required, and
            // systemId and transactionId are optional and only recognised in that order. It reads
            // neither the enclosing start nor the end tag, so callers handle both.
            if (!reader.IsStartElement(EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace)) {
                throw BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2008, EdkConstants.Elements.RepositoryId, EdkConstants.EdkServicesNamespace, reader.LocalName, reader.NamespaceURI));
            }
            // The text is cast to RepositoryId here and back to string for the tuple, so the
            // conversion runs now and again when the caller casts the string. Exceptions raised
            // here fall inside the callers' try blocks.
            RepositoryId repositoryId = (RepositoryId)reader.ReadElementContentAsString();
            string systemId = null;
            string transactionId = null;
            if (IsStartElementWithoutNill(reader, EdkConstants.Elements.SystemId, EdkConstants.EdkServicesNamespace)) {
                systemId = reader.ReadElementContentAsString();
            }
            if (IsStartElementWithoutNill(reader, EdkConstants.Elements.TransactionId, EdkConstants.EdkServicesNamespace)) {
                transactionId = reader.ReadElementContentAsString();
            }
            return ((string)repositoryId, systemId, transactionId);
        }

        private ObjectInfo ReadGetOrCreateUserFolderResponseBase(XmlReader reader) {
            ObjectInfo objectInfo = null;
            // Consumes the response start tag that the caller has already checked, then reads the
            // object element in the EDK services namespace; the caller must read the end tag.
            reader.ReadStartElement();
            try {
                // Only this inner read is wrapped, so an exception from the start tag above
                // propagates unchanged.
                objectInfo = this.ReadObjectInfo(reader, CmisConstants.Elements.Object, EdkConstants.EdkServicesNamespace);
            }
            catch (Exception exception) {
                var throwException = TryWrapReadException(reader, exception);
                if (throwException != null) {
                    throw throwException;
                }
                throw;
            }

            return objectInfo;
        }

        private static Exception TryWrapReadException(XmlReader reader, Exception innerException) {
            // Subclasses match too, so ArgumentNullException and ArgumentOutOfRangeException are
            // wrapped as well; the original is kept as InnerException. A null return tells the
            // caller to rethrow the original with a bare throw.
            if (innerException is FormatException || innerException is ArgumentException || innerException is InvalidOperationException || innerException is OverflowException) {
                return BuildXmlException(reader, string.Format(CultureInfo.InvariantCulture, EdkSerializerExceptionMessages.ID2000), innerException);
            }
            return null;
        }

        private static XmlException BuildXmlException(XmlReader reader, string message) {
            // Overload without an inner exception, used for the missing-element errors.
            return BuildXmlException(reader, message, null);
        }

        private static XmlException BuildXmlException(XmlReader reader, string message, Exception innerException) {
            // Readers that do not implement IXmlLineInfo get line number and position 0; otherwise
            // the values come from the node the reader is on when the exception is built.
            var info = reader as IXmlLineInfo;
            return new XmlException(message, innerException, (info != null) ? info.LineNumber : 0, (info != null) ? info.LinePosition : 0);
        }
    }
}
