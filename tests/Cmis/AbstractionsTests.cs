/*
 * Unit tests for the CMIS abstraction types. They cover identifier checks and equality under a
 * swappable static validator, property lookup by id, ObjectInfo reading its id and base type,
 * copying collection setters, and property-definition lookup. The only shared state is
 * ObjectId.Validator, which one test replaces and then restores.
 */
using System;
using System.Collections.Generic;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Constants;
using Xunit;

namespace Solmeren.Tests.Cmis
{
    public class AbstractionsTests
    {
        /// <summary>
        /// Accepts only ids that begin with "ok-", compared ordinally and case-sensitively, so
        /// "ok-1" passes and "bad" fails.
        /// </summary>
        private sealed class PrefixValidator : ICmisIdValidator
        {
            public bool Validate(ObjectId objectId) => objectId.Id.StartsWith("ok-", StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds a single-valued id property whose definition carries only the property id, which
        /// is the key the dictionary and ObjectInfo use for lookup.
        /// </summary>
        private static PropertyId IdProperty(string id, string value) =>
            new PropertyId(new PropertyIdDefinition { Id = id }, new[] { value });

        [Fact]
        public void ObjectIdRejectsNullAndEmptyAndWhatTheValidatorRefuses()
        {
            Assert.Throws<ArgumentNullException>(() => new ObjectId(null));
            Assert.Throws<ArgumentException>(() => new ObjectId(""));

            // The validator is static and process-wide, so it is saved here and put back in the
            // finally block; otherwise later tests would still be held to the prefix rule.
            var previous = ObjectId.Validator;
            ObjectId.Validator = new PrefixValidator();
            try
            {
                Assert.Equal("ok-1", new FolderId("ok-1").Id);
                var error = Assert.Throws<ArgumentException>(() => new DocumentId("bad"));
                Assert.Contains("'bad'", error.Message);
            }
            finally
            {
                ObjectId.Validator = previous;
            }
        }

        [Fact]
        public void ObjectIdsAreEqualByIdWhateverTheSubclass()
        {
            Assert.Equal<ObjectId>(new DocumentId("a"), new FolderId("a"));
            Assert.NotEqual<ObjectId>(new DocumentId("a"), new DocumentId("b"));
            // A null ObjectId converts to a null string, while the conversion from a null FolderId
            // is expected to throw.
            Assert.Null((string)(ObjectId)null);
            Assert.Throws<ArgumentNullException>(() => (string)(FolderId)null);
        }

        [Fact]
        public void PropertyDictionaryKeysPropertiesByTheirId()
        {
            IPropertyDictionary properties = new PropertyDictionary();
            properties.Add(IdProperty(CmisProperties.ObjectId, "doc-1"));

            Assert.True(properties.ContainsKey(CmisProperties.ObjectId));
            Assert.Equal("doc-1", properties[CmisProperties.ObjectId].FirstValueAsString);
            Assert.Throws<ArgumentNullException>(() => properties.Add(null));
            // A property whose id is already present is refused rather than replacing the first
            // one.
            Assert.Throws<ArgumentException>(() => properties.Add(IdProperty(CmisProperties.ObjectId, "doc-2")));
        }

        [Fact]
        public void ObjectInfoReadsIdAndBaseTypeFromItsProperties()
        {
            var info = new ObjectInfo(new IProperty[]
            {
                IdProperty(CmisProperties.ObjectId, "f-1"),
                IdProperty(CmisProperties.BaseTypeId, CmisFolderTypes.Base),
            });

            Assert.Equal("f-1", info.Id);
            Assert.Equal(BaseTypeId.CmisFolder, info.BaseTypeId);
            Assert.Null(new ObjectInfo().BaseTypeId);
        }

        [Fact]
        public void CollectionSettersReplaceContentsAndSkipNull()
        {
            var ace = new Ace("alice", new[] { "cmis:read" });
            ace.Permissions = new[] { "cmis:write", "cmis:all" };
            Assert.Equal(new[] { "cmis:write", "cmis:all" }, ace.Permissions);

            var acl = new Acl(null);
            Assert.Empty(acl.Aces);

            var extensions = new Dictionary<string, object> { ["k"] = 1 };
            ace.Extensions = extensions;
            // The stored value survives clearing the caller's dictionary, so the setter is
            // expected to copy the entries rather than keep the reference.
            extensions.Clear();
            Assert.Equal(1, ace.Extensions["k"]);
        }

        [Fact]
        public void TypeDefinitionLooksUpPropertyDefinitionsById()
        {
            var type = new DocumentTypeDefinition { ParentTypeId = "" };
            type.AddPropertyDefinition(new PropertyStringDefinition { Id = CmisProperties.Name, MaxLength = 10 });
            // A definition with an id that is already present replaces the old one, so one entry
            // remains and the lookup sees MaxLength 20; the empty parent type id set above reads
            // back as null.
            type.AddPropertyDefinition(new PropertyStringDefinition { Id = CmisProperties.Name, MaxLength = 20 });

            Assert.Null(type.ParentTypeId);
            Assert.Single(type.PropertyDefinitions);
            Assert.Equal(20, ((IPropertyStringDefinition)type[CmisProperties.Name]).MaxLength);
            Assert.Throws<KeyNotFoundException>(() => type["cmis:missing"]);
        }
    }
}
