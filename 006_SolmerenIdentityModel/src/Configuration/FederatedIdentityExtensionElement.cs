/*
 * Binds a WCF behavior extension to configuration. The required usage attribute is read through
 * the element indexer. When the runtime asks for the behavior, CreateBehavior hands that string to
 * a new FederatedIdentityExtensionBehavior.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.ServiceModel.Configuration;
using Solmeren.IdentityModel.Protocols.WSTrust.Caching;

namespace Solmeren.IdentityModel.Configuration
{
    public class FederatedIdentityExtensionElement : BehaviorExtensionElement
    {
        private ConfigurationPropertyCollection properties;

        [ConfigurationProperty( "usage", Options = ConfigurationPropertyOptions.IsRequired, DefaultValue = "" )]
        public string Usage
        {
            get
            {
                return (string)this["usage"];
            }
            set
            {
                this["usage"] = value;
            }
        }

        /// <summary>
        /// Type of the Federated Identity Extension Behavior class.
        /// </summary>
        public override Type BehaviorType
        {
            get
            {
                return typeof( FederatedIdentityExtensionBehavior );
            }
        }

        /// <summary>
        /// Properties of the Federated Identity Extension element.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // The collection is built on first access and then cached. It declares only usage:
                // a required string whose default is empty, so any other attribute on the element
                // has no declared property here.
                if ( properties == null )
                {
                    properties = new ConfigurationPropertyCollection();
                    properties.Add( new ConfigurationProperty( "usage", typeof( string ), string.Empty, null, null, ConfigurationPropertyOptions.IsRequired ) );
                }

                return properties;
            }
        }


        protected override object CreateBehavior()
        {
            // Usage is read when the behavior is created, so the behavior receives whatever value
            // the configuration holds at that moment.
            return new FederatedIdentityExtensionBehavior( Usage );
        }
    }
}
