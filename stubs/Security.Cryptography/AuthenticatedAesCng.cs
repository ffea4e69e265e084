// Stand-in for AuthenticatedAesCng of the Security.Cryptography library (AES-GCM over Windows CNG),
// which no registry serves and Mono can't run. 006 only registers this type with CryptoConfig for
// the xmlenc11 AES-GCM algorithm URIs (CryptoUtil.InitializeDotNet); nothing creates or calls it.
namespace Security.Cryptography
{
    public sealed class AuthenticatedAesCng
    {
    }
}
