/*
 * Empty response marker for a cancelled check-out; it carries no data.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CancelCheckOutResponse : IResponseMessage
	{
		public CancelCheckOutResponse()
		{
		}
	}
}
