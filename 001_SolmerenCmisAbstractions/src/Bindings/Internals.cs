namespace Solmeren.Cmis.Abstractions.Bindings.Internals
{
}
