/*
 * A WCF endpoint behavior that also acts as its own configuration extension element, so it can be
 * attached from config. Its only working hook is WSDL endpoint export; the other IEndpointBehavior
 * and IWsdlExportExtension methods do nothing. During export it scans the service description
 * extensions for WS-Policy Policy elements. It then gives every WS-SecurityPolicy 1.2
 * KeyValueToken and HttpsToken that lacks one an empty nested wsp:Policy child.
 */
using System;
using System.Diagnostics.Contracts;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Activation;
using System.ServiceModel;

namespace Solmeren.IdentityModel.Protocols.WSSecurityPolicy
{      
    public class WSSecurityPolicy12BugFixBehavior : BehaviorExtensionElement, IWsdlExportExtension, IEndpointBehavior
    {
        public override Type BehaviorType
        {
            get
            {
                return typeof(WSSecurityPolicy12BugFixBehavior);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        /// <summary>
        /// Each configured use creates a new, stateless instance.
        /// </summary>
        protected override object CreateBehavior()
        {
            return new WSSecurityPolicy12BugFixBehavior();
        }

        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
        {
        }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            WSSecurityPolicy12BugFix(context);
        }

        protected void WSSecurityPolicy12BugFix(WsdlEndpointConversionContext context)
        {
            Contract.Requires<ArgumentNullException>(context != null);

            // The prefixes exist only for the XPath queries below and do not affect the prefixes
            // written into the document.
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("sp", "http://docs.oasis-open.org/ws-sx/ws-securitypolicy/200702");
            namespaceManager.AddNamespace("wsp", "http://schemas.xmlsoap.org/ws/2004/09/policy");

            foreach (object element in context.WsdlBinding.ServiceDescription.Extensions)
            {
                XmlElement xmlElement = element as XmlElement;

                // Only top-level extensions that are XmlElement Policy nodes in the WS-Policy
                // namespace start a search; any other extension is skipped.
                if (xmlElement != null && xmlElement.LocalName == "Policy" && xmlElement.NamespaceURI == "http://schemas.xmlsoap.org/ws/2004/09/policy")
                {
                    // The leading "//" searches the whole owner document, not just this Policy
                    // element. When there are several Policy extensions, the same token nodes are
                    // visited more than once.
                    XmlNodeList keyValueTokenNodes = xmlElement.SelectNodes("//sp:KeyValueToken", namespaceManager);

                    if (keyValueTokenNodes != null)
                    {
                        for (int i = 0; i < keyValueTokenNodes.Count; i++)
                        {
                            XmlNode keyValueToken = keyValueTokenNodes[i];

                            // This check makes repeat visits harmless, because a token that
                            // already has a wsp:Policy child, including one added on an earlier
                            // pass, gets no second one.
                            if (keyValueToken["Policy", "http://schemas.xmlsoap.org/ws/2004/09/policy"] == null)
                                keyValueToken.AppendChild(xmlElement.OwnerDocument.CreateElement("wsp", "Policy", "http://schemas.xmlsoap.org/ws/2004/09/policy"));
                        }
                    }

                    // The same treatment applies to HttpsToken, using the same document-wide
                    // search and the same duplicate check.
                    XmlNodeList httpTokenNodes = xmlElement.SelectNodes("//sp:HttpsToken", namespaceManager);

                    if (httpTokenNodes != null)
                    {
                        for (int i = 0; i < httpTokenNodes.Count; i++)
                        {
                            XmlNode httpToken = httpTokenNodes[i];

                            if (httpToken["Policy", "http://schemas.xmlsoap.org/ws/2004/09/policy"] == null)
                                httpToken.AppendChild(xmlElement.OwnerDocument.CreateElement("wsp", "Policy", "http://schemas.xmlsoap.org/ws/2004/09/policy"));
                        }
                    }
                }
            }
        }

        public virtual void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
