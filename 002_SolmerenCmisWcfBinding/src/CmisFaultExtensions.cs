/*
 * Turns a CmisFault received from a service back into the matching CmisException subclass, so
 * callers can catch CMIS errors by kind instead of inspecting fault details. The fault type alone
 * picks the exception class. Only a Constraint fault passes its numeric code on; every other kind
 * keeps just the message.
 */
using System;
using Solmeren.Cmis.Abstractions.Bindings;
using CmisException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisException;
using CmisConstraintException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisConstraintException;
using CmisContentAlreadyExistsException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisContentAlreadyExistsException;
using CmisFilterNotValidException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisFilterNotValidException;
using CmisInvalidArgumentException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisInvalidArgumentException;
using CmisNameConstraintViolationException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisNameConstraintViolationException;
using CmisNotSupportedException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisNotSupportedException;
using CmisObjectNotFoundException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisObjectNotFoundException;
using CmisPermissionDeniedException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisPermissionDeniedException;
using CmisRuntimeException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisRuntimeException;
using CmisStorageException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisStorageException;
using CmisStreamNotSupportedException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisStreamNotSupportedException;
using CmisUpdateConflictException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisUpdateConflictException;
using CmisVersioningException = Solmeren.Cmis.Abstractions.Bindings.Exceptions.CmisVersioningException;

namespace Solmeren.Cmis.WcfBinding
{
	internal static class CmisFaultExtensions
	{
		/// <summary>
		/// This is an extension method, so a null fault throws NullReferenceException when its
		/// FaultType is read, not ArgumentNullException.
		/// </summary>
		internal static CmisException ToCmisException(this CmisFault cmisFault)
		{
			switch (cmisFault.FaultType)
			{
				// Constraint is the only case whose constructor takes the code. A Constraint fault
				// with code 5 keeps 5 here, while an ObjectNotFound fault with the same code drops
				// it.
				case ServiceException.Constraint:
					return new CmisConstraintException(cmisFault.Code, cmisFault.Message);
				case ServiceException.ContentAlreadyExists:
					return new CmisContentAlreadyExistsException(cmisFault.Message);
				case ServiceException.FilterNotValid:
					return new CmisFilterNotValidException(cmisFault.Message);
				case ServiceException.InvalidArgument:
					return new CmisInvalidArgumentException(cmisFault.Message);
				case ServiceException.NameConstraintViolation:
					return new CmisNameConstraintViolationException(cmisFault.Message);
				case ServiceException.NotSupported:
					return new CmisNotSupportedException(cmisFault.Message);
				case ServiceException.ObjectNotFound:
					return new CmisObjectNotFoundException(cmisFault.Message);
				case ServiceException.PermissionDenied:
					return new CmisPermissionDeniedException(cmisFault.Message);
				case ServiceException.Runtime:
					return new CmisRuntimeException(cmisFault.Message);
				case ServiceException.Storage:
					return new CmisStorageException(cmisFault.Message);
				case ServiceException.StreamNotSupported:
					return new CmisStreamNotSupportedException(cmisFault.Message);
				case ServiceException.UpdateConflict:
					return new CmisUpdateConflictException(cmisFault.Message);
				case ServiceException.Versioning:
					return new CmisVersioningException(cmisFault.Message);
				// Any FaultType value outside the thirteen handled cases throws
				// InvalidOperationException instead of returning, so callers never receive null.
				// For example, an undefined value 42 gives "Unsupported service exception:42.".
				default:
					throw new InvalidOperationException($"Unsupported service exception:{cmisFault.FaultType.ToString()}.");
			}
		}
	}
}
