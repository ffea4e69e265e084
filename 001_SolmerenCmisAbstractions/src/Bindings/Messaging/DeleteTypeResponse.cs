/*
 * Delete-type result that holds only extension data, which it passes to the base.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class DeleteTypeResponse : ResponseMessageExtension
	{
		public DeleteTypeResponse(IDictionary<string, object> extension) : base(extension)
		{
		}
	}
}
