/*
 * Disposable entry point that names its binding type and hands out services by interface type.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    public interface ICmisBinding : IDisposable
    {
        string BindingType { get; }

        T GetService<T>() where T : IService;
    }
}
