using System.Runtime.CompilerServices;

// The tests build the WS-Federation message serializer the way ProtocolProviderCollection does
// (internal constructor, internal WS-Trust serializer) without a tokenIssuer configuration.
[assembly: InternalsVisibleTo("Solmeren.Tests")]
