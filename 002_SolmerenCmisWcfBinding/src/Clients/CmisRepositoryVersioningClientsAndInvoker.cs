/*
 * Wraps WCF channels for the CMIS repository and versioning services, and runs their calls through
 * an invoker that releases the channel and turns SOAP faults into CMIS exceptions. Each of the two
 * client classes passes every operation unchanged to the Channel of its CmisClient base and
 * returns the channel's task without awaiting it. Invoker holds one client and exposes it as
 * Operations. After each Invoke or InvokeAsync it closes that client, or aborts it when the
 * channel is faulted or closing fails. It maps faults either from a typed CmisFault detail or by
 * parsing the raw fault detail with a nested reader.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding.Contracts;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// Client for the repository service. Each operation hands the request to Channel and returns
    /// its task as is, with no error handling or closing of its own; that is left to whatever runs
    /// the call, such as Invoker below.
    /// </summary>
    internal class CmisRepositoryClient : CmisClient<IRepositoryService>, IRepositoryService
    {
        /// <summary>
        /// The three constructors pass straight through to the base. They take an endpoint
        /// configuration name, an explicit binding with address and behaviors, or a configuration
        /// name plus an address, and they hand the CmisConfiguration along in each case.
        /// </summary>
        public CmisRepositoryClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisRepositoryClient(
            Binding binding,
            EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors,
            CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisRepositoryClient(
            string endpointConfigurationName, EndpointAddress remoteAddress, CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        public System.Threading.Tasks.Task<CreateTypeResponse> CreateType(CreateTypeRequest message)
        {
            return Channel.CreateType(message);
        }

        public System.Threading.Tasks.Task<DeleteTypeResponse> DeleteType(DeleteTypeRequest message)
        {
            return Channel.DeleteType(message);
        }

        public System.Threading.Tasks.Task<GetRepositoriesResponse> GetRepositories(
            GetRepositoriesRequest message)
        {
            return Channel.GetRepositories(message);
        }

        public System.Threading.Tasks.Task<GetRepositoryInfoResponse> GetRepositoryInfo(
            GetRepositoryInfoRequest message)
        {
            return Channel.GetRepositoryInfo(message);
        }

        public System.Threading.Tasks.Task<GetTypeChildrenResponse> GetTypeChildren(GetTypeChildrenRequest message)
        {
            return Channel.GetTypeChildren(message);
        }

        public System.Threading.Tasks.Task<GetTypeDefinitionResponse> GetTypeDefinition(
            GetTypeDefinitionRequest message)
        {
            return Channel.GetTypeDefinition(message);
        }

        public System.Threading.Tasks.Task<GetTypeDescendantsResponse> GetTypeDescendants(
            GetTypeDescendantsRequest message)
        {
            return Channel.GetTypeDescendants(message);
        }

        public System.Threading.Tasks.Task<UpdateTypeResponse> UpdateType(UpdateTypeRequest message)
        {
            return Channel.UpdateType(message);
        }
    }

    /// <summary>
    /// Client for the versioning service, built the same way as the repository client: the same
    /// three constructor forms, and each operation returns the Channel's task directly.
    /// </summary>
    internal class CmisVersioningClient : CmisClient<IVersioningService>, IVersioningService
    {
        public CmisVersioningClient(string endpointConfigurationName, CmisConfiguration configuration)
            : base(endpointConfigurationName, configuration)
        {
        }

        public CmisVersioningClient(
            Binding binding,
            EndpointAddress remoteAddress,
            IEnumerable<IEndpointBehavior> endpointBehaviors,
            CmisConfiguration configuration)
            : base(binding, remoteAddress, endpointBehaviors, configuration)
        {
        }

        public CmisVersioningClient(
            string endpointConfigurationName, EndpointAddress remoteAddress, CmisConfiguration configuration)
            : base(endpointConfigurationName, remoteAddress, configuration)
        {
        }

        public System.Threading.Tasks.Task<CancelCheckOutResponse> CancelCheckOut(CancelCheckOutRequest message)
        {
            return Channel.CancelCheckOut(message);
        }

        public System.Threading.Tasks.Task<CheckInResponse> CheckIn(CheckInRequest message)
        {
            return Channel.CheckIn(message);
        }

        public System.Threading.Tasks.Task<CheckOutResponse> CheckOut(CheckOutRequest message)
        {
            return Channel.CheckOut(message);
        }

        public System.Threading.Tasks.Task<GetAllVersionsResponse> GetAllVersions(GetAllVersionsRequest message)
        {
            return Channel.GetAllVersions(message);
        }

        public System.Threading.Tasks.Task<GetObjectOfLatestVersionResponse> GetObjectOfLatestVersion(
            GetObjectOfLatestVersionRequest message)
        {
            return Channel.GetObjectOfLatestVersion(message);
        }

        public System.Threading.Tasks.Task<GetPropertiesOfLatestVersionResponse> GetPropertiesOfLatestVersion(
            GetPropertiesOfLatestVersionRequest message)
        {
            return Channel.GetPropertiesOfLatestVersion(message);
        }
    }

    /// <summary>
    /// Runs a call against one client and then releases its channel. TChannel is unconstrained, but
    /// the client must be null or castable to ICommunicationObject: every cleanup path casts it,
    /// and a failed cast throws InvalidCastException.
    /// </summary>
    public class Invoker<TChannel> : IDisposable
    {
        private readonly TChannel client;

        public Invoker(TChannel client)
        {
            this.client = client;
        }

        /// <summary>
        /// Gives the caller the client to build the func passed to Invoke or InvokeAsync, for
        /// example () =&gt; invoker.Operations.CheckOut(request).
        /// </summary>
        public TChannel Operations
        {
            get
            {
                return client;
            }
        }

        /// <summary>
        /// Returns a continuation that first closes or aborts the channel and only then yields the
        /// result or throws, so cleanup runs whether the call succeeded or failed.
        /// </summary>
        public virtual System.Threading.Tasks.Task<TResult> InvokeAsync<TResult>(
            Func<System.Threading.Tasks.Task<TResult>> func)
        {
            // Mono's WCF throws faults from func() itself: they take the same way as a faulted task.
            System.Threading.Tasks.Task<TResult> task;
            try { task = func(); }
            catch (Exception ex) { task = System.Threading.Tasks.Task.FromException<TResult>(ex); }
            // ContinueWith runs whatever state the task ends in, so a synchronous throw wrapped by
            // Task.FromException reaches the same cleanup and mapping.
            return task.ContinueWith(r =>
            {
                var comObj = (ICommunicationObject)client;
                CloseOrAbortServiceChannel(comObj);
                if (r.IsFaulted)
                {
                    // The faulted task holds an AggregateException, and its inner exception is the
                    // one mapped. Throwing inside the continuation faults the returned task, so an
                    // await surfaces the mapped exception directly, while .Result would wrap it in
                    // an AggregateException again.
                    var ex = r.Exception.InnerException;
                    throw MapException(ex);
                }
                else
                {
                    return r.Result;
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart. Faults are mapped, any other exception is rethrown with its
        /// original stack, and the finally block closes or aborts the channel after success and
        /// failure alike.
        /// </summary>
        public virtual TResult Invoke<TResult>(Func<TResult> func)
        {
            var comObj = (ICommunicationObject)client;
            try
            {
                return func();
            }
            catch (FaultException<CmisFault> ex)
            {
                // This typed catch has to come before the plain FaultException one, since
                // FaultException<CmisFault> derives from it. Both pass the exception to
                // MapException, which picks its path by type.
                throw MapException(ex);
            }
            catch (FaultException ex)
            {
                throw MapException(ex);
            }
            catch (Exception)
            {
                // Exceptions that are not faults, such as a plain CommunicationException or a
                // TimeoutException, pass through unmapped.
                throw;
            }
            finally
            {
                CloseOrAbortServiceChannel(comObj);
            }
        }
        
        /// <summary>
        /// Closes or aborts the channel unless a call already closed it, in which case
        /// CloseOrAbortServiceChannel returns at once.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Attempts a graceful Close and falls back to Abort whenever Close was skipped or did not
        /// complete. A null object, or one already Closed, is returned from immediately, so calling
        /// this after Invoke and again in Dispose does no further work.
        /// </summary>
        protected void CloseOrAbortServiceChannel(ICommunicationObject communicationObject)
        {
            bool closedGracefully = false;
            if (communicationObject == null || communicationObject.State == CommunicationState.Closed)
            {
                return;
            }

            // CommunicationException and TimeoutException from Close are swallowed because Abort
            // follows in finally. Any other exception still gets Abort in finally before it
            // propagates.
            try
            {
                // Close on a faulted channel throws, so it is skipped here and the channel is
                // aborted instead.
                if (communicationObject.State != CommunicationState.Faulted)
                {
                    communicationObject.Close();
                    closedGracefully = true;
                }
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The flag stays false when the state was Faulted or when Close threw. For
                // example, a TimeoutException during Close is swallowed and Abort runs here.
                if (!closedGracefully)
                {
                    AbortServiceChannel(communicationObject);
                }
            }
        }

        /// <summary>
        /// Abort is the last step of cleanup, so any exception from it is swallowed and does not
        /// replace the call's own result or exception.
        /// </summary>
        private static void AbortServiceChannel(ICommunicationObject communicationObject)
        {
            try
            {
                communicationObject.Abort();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Only the disposing path touches the channel; with disposing false, nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                var comObj = (ICommunicationObject)client;
                CloseOrAbortServiceChannel(comObj);
            }
        }

        /// <summary>
        /// Turns a fault into the CMIS exception its detail describes. The typed detail is tried
        /// first, then the raw fault detail is parsed; exceptions that are not faults come back
        /// unchanged.
        /// </summary>
        private Exception MapException(Exception exception)
        {
            if (exception is FaultException<CmisFault>)
            {
                // Detail is the CmisFault that WCF deserialized under the operation's
                // FaultContract, and ToCmisException converts it.
                return ((FaultException<CmisFault>)exception).Detail.ToCmisException();
            }

            if (exception is FaultException)
            {
                var faultException = (FaultException)exception;
                // The fault detail is read from a MessageFault so the CMIS fault element can be
                // parsed directly. A fault without detail, or whose detail is not a CMIS fault
                // element, is returned as is.
                var messageFault = faultException.CreateMessageFault();
                if (messageFault.HasDetail)
                {
                    var serializer = new CmisFaultSerializer();
                    // The reader starts at the detail's content. IsStartElement moves to the first
                    // element and checks its name and namespace, so ReadFault only runs on a CMIS
                    // fault element.
                    var detailReader = messageFault.GetReaderAtDetailContents();
                    var cmisFault = detailReader.IsStartElement(
                            Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.CmisFault,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace)
                        ? serializer.ReadFault(detailReader)
                        : null;
                    if (cmisFault != null)
                    {
                        return cmisFault.ToCmisException();
                    }
                }
            }
            return exception;
        }

        /// <summary>
        /// Reads a CMIS fault element with the helpers of its base reader; MapException is its only
        /// user here.
        /// </summary>
        private class CmisFaultSerializer : Solmeren.Cmis.XmlSerializer.Message.CmisSerializerReader
        {
            public CmisFaultSerializer()
                : base(null)
            {
            }

            /// <summary>
            /// Expects the fault's children in the fixed order type, code, message. It throws the
            /// exception built by CreateXmlExceptionWithCurrentLineInfo as soon as the outer
            /// element or the code or message element is missing or out of place. For example, a
            /// code element holding 42 gives a CmisFault with code 42 and the type read before it.
            /// </summary>
            public CmisFault ReadFault(System.Xml.XmlReader reader)
            {
                if (reader == null)
                {
                    throw new ArgumentNullException("reader");
                }

                reader.MoveToContent();

                if (!reader.IsStartElement(
                        Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.CmisFault,
                        Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisWcfBindingExceptionMessages.Element0FromNamespace1Expected,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.CmisFault,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace),
                        null);
                }

                // Steps inside the fault element. Reading and checking the type element is left to
                // ReadServiceExceptionEnum.
                reader.ReadStartElement();
                var type = ReadServiceExceptionEnum(
                    reader,
                    Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.Type,
                    Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace);
                if (!reader.IsStartElement(
                        Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.Code,
                        Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisWcfBindingExceptionMessages.Element0FromNamespace1Expected,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.Code,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace),
                        null);
                }

                // Consumes the whole code element and fails if its text is not an integer.
                var code = reader.ReadElementContentAsInt();
                if (!reader.IsStartElement(
                        Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.Message,
                        Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace))
                {
                    throw CreateXmlExceptionWithCurrentLineInfo(
                        reader,
                        string.Format(
                            CmisWcfBindingExceptionMessages.Element0FromNamespace1Expected,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.Elements.Message,
                            Solmeren.Cmis.XmlSerializer.CmisConstants.CmisMessageNamespace),
                        null);
                }

                var message = reader.ReadElementContentAsString();
                // ReadAny is called on whatever follows the message before the fault's closing tag
                // is read.
                ReadAny(reader);
                reader.ReadEndElement();
                // The constructor takes code, type, message, which is not the order they were read
                // in.
                return new CmisFault(code, type, message);
            }
        }
    }
}
