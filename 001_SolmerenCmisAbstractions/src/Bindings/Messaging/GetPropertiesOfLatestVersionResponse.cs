/*
 * Returns the latest version's properties as a serializable PropertyDictionary filled from the
 * given dictionary through AddRange.
 */
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	[System.Serializable]
	public class GetPropertiesOfLatestVersionResponse : PropertyDictionary, IResponseMessage
	{
		public GetPropertiesOfLatestVersionResponse(IPropertyDictionary properties)
			: base()
		{
			this.AddRange(properties);
		}

		/// <summary>
		/// Deserialization constructor; it delegates to the PropertyDictionary base.
		/// </summary>
		protected GetPropertiesOfLatestVersionResponse(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
