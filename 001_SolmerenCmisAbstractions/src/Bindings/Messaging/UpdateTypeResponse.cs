/*
 * Returns the updated type definition; a null definition throws.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class UpdateTypeResponse : IResponseMessage
	{
		public ITypeDefinition Type { get; set; }

		public UpdateTypeResponse(ITypeDefinition type)
		{
			this.Type = type ?? throw new System.ArgumentNullException(nameof(type));
		}
	}
}
