/*
 * Returns the checked-in object's id by being an ObjectId itself.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CheckInResponse : ObjectId, IResponseMessage
	{
		public CheckInResponse(string objectId)
			: base(objectId)
		{
		}
	}
}
