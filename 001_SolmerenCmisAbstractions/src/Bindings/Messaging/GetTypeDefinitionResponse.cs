/*
 * Wraps the requested type definition read-only; unlike the create and update responses, it
 * accepts null.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetTypeDefinitionResponse : IResponseMessage
	{
		public ITypeDefinition TypeDefinition { get; }

		public GetTypeDefinitionResponse(ITypeDefinition typeDefinition)
		{
			this.TypeDefinition = typeDefinition;
		}
	}
}
