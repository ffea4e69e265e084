/*
 * Returns the latest version as an ObjectInfo, either empty or built by the base from an existing
 * IObjectInfo.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetObjectOfLatestVersionResponse : ObjectInfo, IResponseMessage
	{
		public GetObjectOfLatestVersionResponse() 
			: base()
		{
		}

		public GetObjectOfLatestVersionResponse(IObjectInfo objectInfo)
			: base(objectInfo)
		{
		}
	}
}
