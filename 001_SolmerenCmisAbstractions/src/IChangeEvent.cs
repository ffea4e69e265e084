/*
 * Read-only view of a change-log event's kind and time. ChangeEvent implements it and adds
 * setters.
 */
using System;

namespace Solmeren.Cmis.Abstractions
{
    public interface IChangeEvent : IExtensionData
    {
        ChangeType ChangeType { get; }
        DateTime ChangeTime { get; }
    }
}
