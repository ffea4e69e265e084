/*
 * Carries a CMIS fault as the typed detail of a SOAP fault, with type, code and message elements
 * in that order in the CMIS messaging namespace.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Solmeren.Cmis.Abstractions.Bindings;

namespace Solmeren.Cmis.WcfBinding
{
	[DataContract(Name = "cmisFault", Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/")]
	[XmlType("cmisFault", Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/")]
	[XmlRoot("cmisFault", Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/")]
	public sealed class CmisFault
	{
		public CmisFault()
		{
		}

		public CmisFault(int code, ServiceException faultType, string message)
		{
			Code = code;
			FaultType = faultType;
			Message = message;
		}

		public CmisFault(int code, ServiceException faultType, string message, string operation)
		{
			Code = code;
			FaultType = faultType;
			Message = message;
		}

		/// <summary>
		/// The data contract and XmlSerializer attributes give the same element names and
		/// namespace, so either serializer produces matching XML.
		/// </summary>
		[DataMember(Name = "type", Order = 1)]
		[XmlElement(IsNullable = false, Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/", ElementName = "type")]
		public ServiceException FaultType { get; set; }

		[DataMember(Name = "code", Order = 2)]
		[XmlElement(IsNullable = false, Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/", ElementName = "code")]
		public int Code { get; set; }

		[DataMember(Name = "message", Order = 3)]
		[XmlElement(IsNullable = false, Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/", ElementName = "message")]
		public string Message { get; set; }

		/// <summary>
		/// For example, ObjectNotFound with code 0 and message "x" gives "Fault type:
		/// ObjectNotFound. Code: 0. Fault message: x"; the invariant culture keeps the number
		/// format fixed.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Fault type: {0}. Code: {1}. Fault message: {2}", FaultType, Code, Message);
		}
	}
}
