// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): CustomTypeElement, a configuration element naming a type
// (type="...") whose instance is built from the element's child elements or from given arguments.
namespace Microsoft.IdentityModel.Configuration
{
    using System;
    using System.Configuration;
    using System.Reflection;
    using System.Web.Compilation;
    using System.Web.Hosting;
    using System.Xml;

    public class CustomTypeElement : ConfigurationElement
    {
        private XmlElement elementAsXml;

        public CustomTypeElement()
        {
        }

        /// <summary>The element as read from the configuration file, with all its attributes (e.g. initializeData) and children.</summary>
        public XmlElement ElementAsXml { get { return this.elementAsXml; } }

        public bool IsConfigured
        {
            get { return this.elementAsXml != null && !string.IsNullOrEmpty(this.elementAsXml.GetAttribute("type")); }
        }

        public Type Type
        {
            get { return this.IsConfigured ? ResolveType(this.elementAsXml.GetAttribute("type")) : null; }
        }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            var doc = new XmlDocument();
            this.elementAsXml = (XmlElement)doc.ReadNode(reader);
        }

        /// <summary>
        /// An instance of the configured type: built with (XmlNodeList) from the child elements (no text or comments) when the element has any,
        /// else with the given arguments when one of them is set, else with the parameterless constructor.
        /// </summary>
        public static T Resolve<T>(CustomTypeElement customTypeElement, params object[] arguments)
            where T : class
        {
            if (customTypeElement == null) throw new ArgumentNullException("customTypeElement");
            Type type = customTypeElement.Type;
            if (type == null) throw new ArgumentException("The configuration element names no type.", "customTypeElement");
            if (!typeof(T).IsAssignableFrom(type)) throw new ArgumentException("The type '" + type + "' is not a " + typeof(T) + ".", "customTypeElement");

            bool hasChildren = false;
            foreach (XmlNode node in customTypeElement.elementAsXml.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element) hasChildren = true;
            }
            try
            {
                if (hasChildren)
                {
                    return (T)Activator.CreateInstance(type, new object[] { customTypeElement.elementAsXml.SelectNodes("*") });
                }
                if (arguments != null && Array.Exists(arguments, a => a != null))
                {
                    return (T)Activator.CreateInstance(type, arguments);
                }
                return (T)Activator.CreateInstance(type);
            }
            catch (MissingMethodException e)
            {
                throw new ArgumentException("The type '" + type + "' has no constructor for this configuration.", "customTypeElement", e);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        private static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName, false);
            if (type == null && HostingEnvironment.IsHosted) type = BuildManager.GetType(typeName, false);
            if (type == null) throw new ConfigurationErrorsException("The type '" + typeName + "' cannot be found.");
            return type;
        }
    }
}
