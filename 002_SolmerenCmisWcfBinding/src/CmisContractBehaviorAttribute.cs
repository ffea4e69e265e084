/*
 * Attached to a CMIS service contract, this attribute replaces each client operation's message
 * formatter with a CmisMessageFormatter. At validation it checks that every operation has the
 * shape that formatter handles. The reader, writer and ID validator are either passed to a
 * constructor or built on first use. A built one comes from its *Type property when that is set
 * and from a built-in default otherwise. The reader is created with the ID validator, so the
 * validator is resolved first. Each instance is cached in its field and shared by every formatter
 * this attribute creates, so changing a *Type property after the first formatter exists has no
 * effect.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.XmlSerializer;
using Solmeren.Cmis.XmlSerializer.Message;

namespace Solmeren.Cmis.WcfBinding
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
	public class CmisContractBehaviorAttribute : Attribute, IContractBehavior
	{
		/// <summary>
		/// Null until a constructor supplies it or the matching property first reads it and fills
		/// it.
		/// </summary>
		private ICmisXmlReader cmisReader = null;
		private ICmisXmlWriter cmisWriter = null;
		private ICmisIdValidator cmisIdValidator = null;

		public CmisContractBehaviorAttribute()
		{
		}

		public CmisContractBehaviorAttribute(ICmisXmlReader cmisReader, ICmisXmlWriter cmisWriter)
		{
			this.cmisReader = cmisReader ?? throw new ArgumentNullException(nameof(cmisReader));
			this.cmisWriter = cmisWriter ?? throw new ArgumentNullException(nameof(cmisWriter));
		}

		public CmisContractBehaviorAttribute(ICmisIdValidator cmisIdValidator)
		{
			this.cmisIdValidator = cmisIdValidator ?? throw new ArgumentNullException(nameof(cmisIdValidator));
		}

		public Type CmisReaderType { get; set; }

		public Type CmisWriterType { get; set; }

		public Type CmisIdValidatorType { get; set; }

		/// <summary>
		/// Resolved before the reader, since both the default reader and a custom reader type
		/// receive it as their only constructor argument.
		/// </summary>
		protected virtual ICmisIdValidator CmisIdValidator
		{
			get
			{
				if (this.cmisIdValidator == null)
				{
					if (CmisIdValidatorType == null)
					{
						this.cmisIdValidator = new CmisIdValidator();
					}
					else
					{
						this.cmisIdValidator = CreateInstance<ICmisIdValidator>(CmisIdValidatorType);
					}
				}

				return this.cmisIdValidator;
			}
		}

		protected virtual ICmisXmlWriter CmisWriter
		{
			get
			{
				if (this.cmisWriter == null)
				{
					if (CmisWriterType == null)
					{
						this.cmisWriter = new CmisSerializerWriter();
					}
					else
					{
						// A custom writer type needs a public parameterless constructor, since no
						// arguments are passed.
						this.cmisWriter = this.CreateInstance<ICmisXmlWriter>(this.CmisWriterType);
					}
				}

				return this.cmisWriter;
			}
		}

		protected virtual ICmisXmlReader CmisReader
		{
			get
			{
				if (this.cmisReader == null)
				{
					if (this.CmisReaderType == null)
					{
						this.cmisReader = new CmisSerializerReader(this.CmisIdValidator);
					}
					else
					{
						// A custom reader type needs a constructor taking one ICmisIdValidator.
						this.cmisReader = this.CreateInstance<ICmisXmlReader>(this.CmisReaderType, this.CmisIdValidator);
					}
				}

				return this.cmisReader;
			}
		}

		public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			if (endpoint == null)
			{
				throw new ArgumentNullException(nameof(endpoint));
			}

			if (clientRuntime == null)
			{
				throw new ArgumentNullException(nameof(clientRuntime));
			}

			// Operations are matched by exact ordinal name; a contract operation with no client
			// runtime counterpart is left untouched.
			foreach (OperationDescription endpointOperation in endpoint.Contract.Operations)
			{
				ClientOperation clientOperation = clientRuntime.Operations.FirstOrDefault(x => string.Equals(x.Name, endpointOperation.Name, StringComparison.Ordinal));

				if (clientOperation != null)
				{
					// Each operation gets its own formatter carrying its request and reply
					// actions, while the reader and writer are the cached shared instances.
					clientOperation.Formatter = CreateCmisMessageFormatter(clientOperation.Action, clientOperation.ReplyAction);
					// Both flags make WCF pass the request and the reply through the formatter
					// instead of handing the raw Message along.
					clientOperation.SerializeRequest = true;
					clientOperation.DeserializeReply = true;
				}
			}
		}

		public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
		{
		}

		/// <summary>
		/// Every operation must declare a CmisFault fault contract, take exactly one body parameter
		/// implementing IRequestMessage and return an IResponseMessage. The first operation that
		/// breaks one of these rules throws InvalidOperationException.
		/// </summary>
		public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
		{
			foreach (OperationDescription operation in contractDescription.Operations)
			{
				if (!operation.Faults.Any(x => x.DetailType.Equals(typeof(CmisFault))))
				{
					throw new InvalidOperationException("CmisContractBehavior requires a FaultContractAttribute(typeof(CmisFault)) in each operation contract." +
						$"The '{operation.Name}' operation contains no FaultContractAttribute.");
				}

				MessageDescription input = operation.Messages.FirstOrDefault(x => x.Direction == MessageDirection.Input);
				MessageDescription output = operation.Messages.FirstOrDefault(x => x.Direction == MessageDirection.Output);

				if (input.Body.Parts.Count != 1)
				{
					throw new InvalidOperationException("CmisContractBehavior requires a one input type in an operation contract.");
				}

				if (typeof(IRequestMessage).IsAssignableFrom(input.Body.Parts[0].Type) == false)
				{
					throw new InvalidOperationException("CmisContractBehavior requires a 'IRequestMessage' in an operation contract parameter.");
				}

				if (output.Body.ReturnValue == null)
				{
					throw new InvalidOperationException("CmisContractBehavior requires a one output type in an operation contract.");
				}

				// Mono describes a Task operation as a synchronous one returning Task<T>.
				Type returnType = output.Body.ReturnValue.Type;
				// For example, a declared return of Task<X> is checked as X, so async and
				// synchronous contracts pass the same test.
				if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>))
				{
					returnType = returnType.GetGenericArguments()[0];
				}

				if (typeof(IResponseMessage).IsAssignableFrom(returnType) == false)
				{
					throw new InvalidOperationException("CmisContractBehavior requires a 'IResponseMessage' in an operation contract return.");
				}
			}
		}

		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			if (error is FaultException<CmisFault>)
			{
				return;
			}

			if (error is Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisException)
			{
				CreateCmisMessageFormatter(null, null);
			}
		}

		public bool HandleError(Exception error)
		{
			return true;
		}

		protected virtual CmisMessageFormatter CreateCmisMessageFormatter(string action, string replyAction)
		{
			return new CmisMessageFormatter(action, replyAction, this.CmisReader, this.CmisWriter);
		}

		/// <summary>
		/// Rejects a type not assignable to T with InvalidOperationException before constructing
		/// anything; Activator then picks the constructor matching args.
		/// </summary>
		private T CreateInstance<T>(Type type, params object[] args)
		{
			if (typeof(T).IsAssignableFrom(type) == false)
			{
				throw new InvalidOperationException("Invalid type.");
			}

			return (T)Activator.CreateInstance(type, args);
		}
	}
}
