namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using Solmeren.IdentityModel.Http;

    // The (base URL, delivery method) constructors: the public constructors chain to them, and the
    // message serializer uses them to create a message before it fills in the parts. The action
    // is the fixed 'wa' value of each message.

    public partial class HttpWsFedSignInRequestMessage
    {
        internal HttpWsFedSignInRequestMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }

    public partial class HttpWsFedSignInResponseMessage
    {
        internal HttpWsFedSignInResponseMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }

    public partial class HttpWsFedSignOutRequestMessage
    {
        internal HttpWsFedSignOutRequestMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }

    public partial class HttpWsFedSignOutCleanupRequestMessage
    {
        internal HttpWsFedSignOutCleanupRequestMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }

    internal partial class HttpWsFedAttributeRequestMessage
    {
        internal HttpWsFedAttributeRequestMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }

    internal partial class HttpWsFedPseudonymRequestMessage
    {
        internal HttpWsFedPseudonymRequestMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods)
            : base(baseUrl, allowedMethods, actionValue)
        {
        }
    }
}
