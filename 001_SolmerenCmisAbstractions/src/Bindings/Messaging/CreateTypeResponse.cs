/*
 * Returns the created type definition, which must not be null.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CreateTypeResponse : IResponseMessage
	{
		public ITypeDefinition Type { get; set; }

		public CreateTypeResponse(ITypeDefinition type)
		{
			this.Type = type ?? throw new System.ArgumentNullException(nameof(type));
		}
	}
}
