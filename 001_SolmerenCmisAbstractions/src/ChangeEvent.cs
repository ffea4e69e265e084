/*
 * Holds the kind and time of one change-log event, together with extension data. Both values come
 * from the constructor without validation and stay settable afterwards.
 */
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    /// <summary>
    /// Change event of an object, as returned by getContentChanges.
    /// </summary>
    public class ChangeEvent : IChangeEvent
    {
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public ChangeEvent(ChangeType changeType, DateTime changeTime)
        {
            ChangeType = changeType;
            ChangeTime = changeTime;
        }

        /// <summary>
        /// The setter never keeps the caller's dictionary. It swaps in a new Dictionary and then
        /// fills it through AddRange, so the getter never returns null.
        /// </summary>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }

        public ChangeType ChangeType { get; set; }
        public DateTime ChangeTime { get; set; }
    }
}
