/*
 * Returns the id produced by a check-out; the response is itself an ObjectId.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CheckOutResponse : ObjectId, IResponseMessage
	{
		public CheckOutResponse(string objectId)
			: base(objectId)
		{
		}
	}
}
