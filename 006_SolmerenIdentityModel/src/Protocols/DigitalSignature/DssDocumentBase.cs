/*
 * Abstract base that gives each document an identifier, a reference URI, a reference type URI and
 * a schema-reference string. All four can be set freely and none is validated.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    abstract class DssDocumentBase
    {
        public string ID
        {
            get; set;
        }

        public Uri RefUri
        {
            get; set;
        }

        public Uri RefType
        {
            get; set;
        }
        public string SchemaRefs
        {
            get; set;
        }
    }
}
