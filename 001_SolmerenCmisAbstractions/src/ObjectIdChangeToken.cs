/*
 * Pairs an object id with its change token and an optional new id, plus extension data.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
namespace Solmeren.Cmis.Abstractions {
    public class ObjectIdChangeToken : IObjectIdChangeToken {
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public ObjectIdChangeToken(IObjectId objectId, string changeToken, IObjectId newId) {
            // Only the id is required here; the change token and the new id may be null. The Id
            // setter has no check, so a null id can still be assigned later.
            Id = objectId ?? throw new ArgumentNullException("objectId");
            ChangeToken = changeToken;
            NewId = newId;
        }

        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }

        public IObjectId Id { get; set; }
        public string ChangeToken { get; set; }
        public IObjectId NewId { get; set; }
    }
}
