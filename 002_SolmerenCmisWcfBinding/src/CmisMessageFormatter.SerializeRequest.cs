using System.ServiceModel.Channels;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Cmis.WcfBinding
{
	public partial class CmisMessageFormatter
	{
		/// <summary>
		/// The one parameter of a CMIS operation is its request message; it is written by the CMIS
		/// writer under this formatter's action.
		/// </summary>
		public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
		{
			return CreateMessage(parameters[0] as IMessage, messageVersion, isRequest: true);
		}
	}
}
