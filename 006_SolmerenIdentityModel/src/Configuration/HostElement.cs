using System.Diagnostics.Contracts;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// A class that represents a Windows Azure Host
    /// </summary>
    public class HostElement : ConfigurationElement
    {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string HttpsPortPropertyName = "httpsPort";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string HttpPortPropertyName = "httpPort";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NetTcpPortPropertyName = "netTcpPort";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NamePropertyName = "name";

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    
        /// <summary>
        /// The HttpsPort.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(HostElement.HttpsPortPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=443)]
        [Description("The HttpsPort.")]
        public virtual int HttpsPort
        {
            get {
                return ((int)(base[HostElement.HttpsPortPropertyName]));
            }
            set {
                base[HostElement.HttpsPortPropertyName] = value;
            }
        }


        /// <summary>
        /// The HttpPort.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(HostElement.HttpPortPropertyName, IsRequired=false, IsKey=false, IsDefaultCollection=false, DefaultValue=80)]
        [Description("The HttpPort.")]
        public virtual int HttpPort
        {
            get {
                return ((int)(base[HostElement.HttpPortPropertyName]));
            }
            set {
                base[HostElement.HttpPortPropertyName] = value;
            }
        }


        /// <summary>
        /// The NetTcpPort.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(HostElement.NetTcpPortPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false, DefaultValue = 808)]
        [Description("The NetTcpPort.")]
        public virtual int NetTcpPort
        {
            get
            {
                return ((int)(base[HostElement.NetTcpPortPropertyName]));
            }
            set
            {
                base[HostElement.NetTcpPortPropertyName] = value;
            }
        }


        /// <summary>
        /// The Name.
        /// </summary>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [ConfigurationProperty(NamePropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [Description("The Name.")]
        public virtual string Name
        {
            get
            {
                return (string)(this[NamePropertyName]);
            }
            set
            {
                this[NamePropertyName] = value;
            }
        }
    }
}
