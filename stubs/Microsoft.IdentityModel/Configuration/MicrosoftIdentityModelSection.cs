// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the microsoft.identityModel configuration section,
// its service elements (audienceUris, issuerNameRegistry, securityTokenHandlers, federatedAuthentication) and their loading
// into a ServiceConfiguration.
namespace Microsoft.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.IdentityModel.Selectors;
    using System.Xml;
    using Microsoft.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Web.Configuration;

    public class MicrosoftIdentityModelSection : ConfigurationSection
    {
        public const string SectionName = "microsoft.identityModel";

        public static MicrosoftIdentityModelSection Current
        {
            get { return ConfigurationManager.GetSection(SectionName) as MicrosoftIdentityModelSection; }
        }

        /// <summary>The service element without a name, or null when the section or the element is missing.</summary>
        public static ServiceElement DefaultServiceElement
        {
            get
            {
                MicrosoftIdentityModelSection section = Current;
                return section == null ? null : section.ServiceElements.GetElement(string.Empty);
            }
        }

        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ServiceElementCollection), AddItemName = "service")]
        public ServiceElementCollection ServiceElements
        {
            get { return (ServiceElementCollection)this[string.Empty]; }
        }
    }

    public class ServiceElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "service"; }
        }

        public ServiceElement GetElement(string name)
        {
            return (ServiceElement)this.BaseGet(name ?? string.Empty);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ServiceElement)element).Name;
        }
    }

    /// <summary>
    /// This stub declares only the name, audienceUris, issuerNameRegistry, securityTokenHandlers
    /// and federatedAuthentication children. WIF also reads service children such as
    /// serviceCertificate, certificateValidation and claimsAuthenticationManager. Here
    /// System.Configuration rejects those as unrecognized elements instead of loading them.
    /// </summary>
    public class ServiceElement : ConfigurationElement
    {
        [ConfigurationProperty("name", DefaultValue = "", IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        /// <summary>&lt;audienceUris mode="Always|Never|BearerKeyOnly"&gt;&lt;add value="uri"/&gt;...</summary>
        [ConfigurationProperty("audienceUris")]
        public XmlConfigurationElement AudienceUris
        {
            get { return (XmlConfigurationElement)this["audienceUris"]; }
        }

        [ConfigurationProperty("issuerNameRegistry")]
        public CustomTypeElement IssuerNameRegistry
        {
            get { return (CustomTypeElement)this["issuerNameRegistry"]; }
        }

        /// <summary>&lt;securityTokenHandlers&gt; with &lt;clear/&gt;, &lt;remove type/&gt; and &lt;add type/&gt;, applied in order to the default handlers.</summary>
        [ConfigurationProperty("securityTokenHandlers")]
        public XmlConfigurationElement SecurityTokenHandlers
        {
            get { return (XmlConfigurationElement)this["securityTokenHandlers"]; }
        }

        [ConfigurationProperty("federatedAuthentication")]
        public FederatedAuthenticationElement FederatedAuthentication
        {
            get { return (FederatedAuthenticationElement)this["federatedAuthentication"]; }
        }
    }

    /// <summary>An element kept as the XML read from the configuration file.</summary>
    public class XmlConfigurationElement : ConfigurationElement
    {
        public XmlElement ElementAsXml { get; private set; }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            this.ElementAsXml = (XmlElement)new XmlDocument().ReadNode(reader);
        }
    }

    public partial class ServiceConfiguration
    {
        /// <summary>Applies the element's name, audience URIs, issuer name registry and token handlers.</summary>
        internal void LoadConfiguration(ServiceElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            this.Name = element.Name;
            XmlElement audienceUris = element.AudienceUris.ElementAsXml;
            if (audienceUris != null)
            {
                if (audienceUris.HasAttribute("mode")) this.AudienceRestriction.AudienceMode = (AudienceUriMode)Enum.Parse(typeof(AudienceUriMode), audienceUris.GetAttribute("mode"));
                foreach (XmlElement add in audienceUris.GetElementsByTagName("add"))
                {
                    this.AudienceRestriction.AllowedAudienceUris.Add(new Uri(add.GetAttribute("value"), UriKind.RelativeOrAbsolute));
                }
            }
            if (element.IssuerNameRegistry.IsConfigured)
            {
                this.IssuerNameRegistry = CustomTypeElement.Resolve<IssuerNameRegistry>(element.IssuerNameRegistry);
            }
            XmlElement handlers = element.SecurityTokenHandlers.ElementAsXml;
            if (handlers == null) return;
            foreach (XmlNode node in handlers.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null) continue;
                switch (child.LocalName)
                {
                    case "clear":
                        this.SecurityTokenHandlers.Clear();
                        break;
                    case "remove":
                        Type removed = new CustomTypeElement(child).Type;
                        for (int i = this.SecurityTokenHandlers.Count - 1; i >= 0; i--)
                        {
                            if (this.SecurityTokenHandlers[i].GetType() == removed) this.SecurityTokenHandlers.RemoveAt(i);
                        }
                        break;
                    case "add":
                        this.SecurityTokenHandlers.AddOrReplace(CustomTypeElement.Resolve<SecurityTokenHandler>(new CustomTypeElement(child)));
                        break;
                    default:
                        throw new ConfigurationErrorsException("Unexpected element '" + child.LocalName + "' in 'securityTokenHandlers'.");
                }
            }
        }
    }
}

namespace Microsoft.IdentityModel.Web.Configuration
{
    using System.Configuration;

    public class FederatedAuthenticationElement : ConfigurationElement
    {
        [ConfigurationProperty("wsFederation")]
        public WSFederationAuthenticationElement WSFederation
        {
            get { return (WSFederationAuthenticationElement)this["wsFederation"]; }
        }
    }

    /// <summary>The passive sign-in settings; the sign-in control reads them by property name.</summary>
    public class WSFederationAuthenticationElement : ConfigurationElement
    {
        [ConfigurationProperty("authenticationType", DefaultValue = "")]
        public string AuthenticationType { get { return (string)this["authenticationType"]; } }

        [ConfigurationProperty("freshness", DefaultValue = "")]
        public string Freshness { get { return (string)this["freshness"]; } }

        [ConfigurationProperty("homeRealm", DefaultValue = "")]
        public string HomeRealm { get { return (string)this["homeRealm"]; } }

        [ConfigurationProperty("issuer", DefaultValue = "")]
        public string Issuer { get { return (string)this["issuer"]; } }

        [ConfigurationProperty("passiveRedirectEnabled", DefaultValue = false)]
        public bool PassiveRedirectEnabled { get { return (bool)this["passiveRedirectEnabled"]; } }

        [ConfigurationProperty("policy", DefaultValue = "")]
        public string Policy { get { return (string)this["policy"]; } }

        [ConfigurationProperty("realm", DefaultValue = "")]
        public string Realm { get { return (string)this["realm"]; } }

        [ConfigurationProperty("reply", DefaultValue = "")]
        public string Reply { get { return (string)this["reply"]; } }

        [ConfigurationProperty("request", DefaultValue = "")]
        public string Request { get { return (string)this["request"]; } }

        [ConfigurationProperty("requestPtr", DefaultValue = "")]
        public string RequestPtr { get { return (string)this["requestPtr"]; } }

        [ConfigurationProperty("requireHttps", DefaultValue = true)]
        public bool RequireHttps { get { return (bool)this["requireHttps"]; } }

        [ConfigurationProperty("resource", DefaultValue = "")]
        public string Resource { get { return (string)this["resource"]; } }

        [ConfigurationProperty("signInQueryString", DefaultValue = "")]
        public string SignInQueryString { get { return (string)this["signInQueryString"]; } }

        [ConfigurationProperty("signOutQueryString", DefaultValue = "")]
        public string SignOutQueryString { get { return (string)this["signOutQueryString"]; } }
    }
}
