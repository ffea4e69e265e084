/*
 * A base for WCF services that carry SAML protocol messages inside SOAP, with both a synchronous
 * and a Begin/End asynchronous contract. The serializer reads an incoming Message into T. The
 * result is checked to be a TRequest, handled by the derived class, and the TResponse is written
 * back as a Message. Failures while reading or handling are logged and answered with a SAML error
 * response from CreateErrorResponse rather than a SOAP fault. Failures while writing become a
 * FaultException carrying the exception message. Fatal exceptions, as judged by ExceptionUtility,
 * are rethrown in both cases.
 */
namespace Solmeren.IdentityModel.Service
{
    using System;
    using System.Diagnostics.Contracts;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Solmeren.IdentityModel.Threading;
    using Diagnostic;

    internal abstract class SoapSamlService<T, TRequest, TResponse> : ISoapSamlProtocolContract, ISoapSamlProtocolAsyncContract
        where T : class
        where TRequest : T
        where TResponse : T
    {
        /// <summary>
        /// Converts between SOAP messages and SAML protocol objects in both directions. It is never
        /// null, because the constructor and the setter both reject null.
        /// </summary>
        private ISoapSamlSeriailzer<T> soapSamlBindingSerailizer;

        protected SoapSamlService(ISoapSamlSeriailzer<T> soapSamlBindingSerializer)
        {
            Contract.Requires<ArgumentNullException>(soapSamlBindingSerializer != null, "soapSamlBindingSerializer");
            this.soapSamlBindingSerailizer = soapSamlBindingSerializer;
        }

        #region Protected properties

        protected ISoapSamlSeriailzer<T> SoapSamlProtocolSerializer
        {
            get
            {
                return this.soapSamlBindingSerailizer;
            }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");
                this.soapSamlBindingSerailizer = value;
            }
        }

        #endregion

        #region Interface ISamlProtocolContract implementation

        /// <summary>
        /// A wrong message type, or any non-fatal error in reading or handling, still yields a
        /// normal SOAP reply holding the derived class's error response.
        /// </summary>
        public Message ProcessRequest(Message soapRequest)
        {
            T samlRequest = null;

            TResponse samlResponse;

            try
            {
                samlRequest = this.soapSamlBindingSerailizer.ReadProtocolMessage(soapRequest);
                if (!(samlRequest is TRequest))
                {
                    InvalidOperationException wrongTypeException = new InvalidOperationException(
                        String.Format(
                            "Wrong SAML message type '{0}', expected '{1}'.",
                            samlRequest.GetType().FullName,
                            typeof(TRequest).FullName
                            )
                        );
                    // Clearing the variable lets the catch block's cast to TRequest succeed on
                    // null; a non-null message of the wrong type would fail that cast. The error
                    // response is therefore built with a null request whenever the message was
                    // unreadable or of the wrong type.
                    samlRequest = null;
                    throw wrongTypeException;
                }

                samlResponse = this.ProcessSamlRequest((TRequest)samlRequest);
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                DiagnosticTools.LogUtil.Write("Error process SAML request.", ex);
                samlResponse = this.CreateErrorResponse((TRequest)samlRequest);
            }

            try
            {
                return this.soapSamlBindingSerailizer.WriteProtocolMessage(samlResponse);
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                // Only the message text reaches the caller; the original exception and its type
                // are not passed on.
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// On error, no work is started. A TypedCompletedAsyncResult already holding the error
        /// response is returned instead, so the callback and EndProcessRequest see a completed
        /// operation.
        /// </summary>
        public IAsyncResult BeginProcessRequest(Message soapRequest, AsyncCallback callback, object state)
        {
            T samlRequest = null;
            try
            {
                samlRequest = this.soapSamlBindingSerailizer.ReadProtocolMessage(soapRequest);

                if (!(samlRequest is TRequest))
                {
                    InvalidOperationException wrongTypeException = new InvalidOperationException(
                        String.Format(
                            "Wrong SAML message type '{0}', expected '{1}'.",
                            samlRequest.GetType().FullName,
                            typeof(TRequest).FullName
                            )
                        );
                    samlRequest = null;
                    throw wrongTypeException;
                }

                IAsyncResult processAsyncResult = this.BeginProcessSamlRequest((TRequest)samlRequest, callback, state);
                return processAsyncResult;
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                DiagnosticTools.LogUtil.Write("Error process SAML request.", ex);
                TResponse errorResponse = this.CreateErrorResponse((TRequest)samlRequest);
                // This result reaches EndProcessSamlRequest even when BeginProcessSamlRequest is
                // overridden, so an overriding End has to accept this type too.
                TypedCompletedAsyncResult<TResponse> taskAsyncResult = new TypedCompletedAsyncResult<TResponse>(errorResponse, callback, state);
                return taskAsyncResult;
            }
        }

        /// <summary>
        /// Exceptions from ending the derived operation and from writing the reply both become a
        /// FaultException here; they are not turned into a SAML error response.
        /// </summary>
        public Message EndProcessRequest(IAsyncResult result)
        {
            try
            {
                TResponse samlResponse = this.EndProcessSamlRequest(result);
                return this.soapSamlBindingSerailizer.WriteProtocolMessage(samlResponse);
            }
            catch (Exception ex)
            {
                if (ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                throw new FaultException(ex.Message);
            }
        }

        #endregion

        #region Abstract methods

        public abstract TResponse ProcessSamlRequest(TRequest request);

        // Services without an asynchronous implementation answer synchronously inside Begin.
        public virtual IAsyncResult BeginProcessSamlRequest(TRequest request, AsyncCallback callback, object state)
        {
            return new TypedCompletedAsyncResult<TResponse>(this.ProcessSamlRequest(request), callback, state);
        }

        /// <summary>
        /// The default pairs with the default Begin and reads back the stored response; an override
        /// of Begin needs a matching override here.
        /// </summary>
        public virtual TResponse EndProcessSamlRequest(IAsyncResult result)
        {
            return TypedCompletedAsyncResult<TResponse>.End(result);
        }

        /// <summary>
        /// Receives null when the message could not be read or had the wrong type, so
        /// implementations must accept a null request.
        /// </summary>
        protected abstract TResponse CreateErrorResponse(TRequest request);


        #endregion
    }
}
