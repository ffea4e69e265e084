// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): ExceptionMapper, turning token service exceptions into SOAP faults.
namespace Microsoft.IdentityModel
{
    using System;
    using System.IdentityModel.Tokens;
    using System.ServiceModel;
    using Microsoft.IdentityModel.SecurityTokenService;

    public class ExceptionMapper
    {
        /// <summary>
        /// A sender fault with the WS-Trust fault code matching the exception (InvalidRequest, BadRequest, RequestFailed,
        /// FailedAuthentication, InvalidSecurityToken), or null for exceptions it does not know.
        /// </summary>
        public virtual FaultException FromException(Exception ex, string soapNamespace, string trustNamespace)
        {
            if (ex == null) throw new ArgumentNullException("ex");
            var fault = ex as FaultException;
            if (fault != null) return fault;
            string code;
            if (ex is InvalidRequestException) code = "InvalidRequest";
            else if (ex is BadRequestException) code = "BadRequest";
            else if (ex is RequestFailedException) code = "RequestFailed";
            else if (ex is SecurityTokenValidationException) code = "InvalidSecurityToken";
            else if (ex is SecurityTokenException) code = "FailedAuthentication";
            else return null;
            var faultCode = new FaultCode("Sender", soapNamespace, new FaultCode(code, trustNamespace));
            return new FaultException(new FaultReason(ex.Message), faultCode);
        }
    }
}
