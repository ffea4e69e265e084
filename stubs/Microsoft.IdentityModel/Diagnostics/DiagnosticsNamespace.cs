// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the Microsoft.IdentityModel.Diagnostics namespace, which 006 imports
// but from which it uses no member; this internal marker only makes the namespace exist.
namespace Microsoft.IdentityModel.Diagnostics
{
    internal static class DiagnosticsNamespace
    {
    }
}
