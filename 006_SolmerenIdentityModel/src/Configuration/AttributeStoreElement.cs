namespace Solmeren.IdentityModel.Configuration {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics.Contracts;
    using Microsoft.IdentityModel;
    using Microsoft.IdentityModel.Diagnostics;
    using Solmeren.IdentityModel.Engine.AttributeStore;
    using Diagnostic;

    public class AttributeStoreElement : ConfigurationElement {
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string NamePropertyName = "name";
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string TypeNamePropertyName = "typeName";
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        internal const string InitializeDataPropertyName = "initializeData";

        private IAttributeStore runtimeObject;

        public IAttributeStore GetRuntimeObject() {
            Contract.Ensures(Contract.Result<IAttributeStore>() != null);

            if ( runtimeObject == null ) {
                Type type = TypeName;
                object[] parameters = new object[0];

                if ( !typeof(IAttributeStore).IsAssignableFrom(type) ) {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID0003Format( type, typeof(IAttributeStore) ));
                }

                System.Collections.Generic.IDictionary<string, string> idata = new System.Collections.Generic.Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                if (!string.IsNullOrEmpty(InitializeData))
                {
                    foreach (var idataStr in InitializeData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var kvp = idataStr.Split(new[] { '=' }, 2);
                        idata.Add(kvp[0], kvp[1]);
                    }
                }

                try {
                    IAttributeStore store = (IAttributeStore)Activator.CreateInstance(type,
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.CreateInstance,
                        null,
                        parameters,
                        null);
                    store.Initialize(idata);
                    runtimeObject = store;
                }
                catch ( Exception exception ) {
                    if ( exception is ConfigurationErrorsException || ExceptionUtility.IsFatal(exception) ) {
                        throw;
                    }

                    if ( exception is System.Reflection.TargetInvocationException ) {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new ConfigurationErrorsException(string.Format("Failed to create an instance of '{0}' from configuration.", type.AssemblyQualifiedName), exception));
                    }
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(this, TypeNamePropertyName, exception);
                }
            }

            return runtimeObject;
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly() {
            return false;
        }

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        [Description("Specifies the name of the attribute store.")]
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public virtual String Name {
            get {
                return (String)base[NamePropertyName];
            }
            set {
                base[NamePropertyName] = value;
            }
        }

        [ConfigurationProperty(TypeNamePropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        [Description("The TypeName.")]
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        [TypeConverter(typeof(TypeNameConverter))]
        public virtual Type TypeName {
            get {
                return (Type)base[TypeNamePropertyName];
            }
            set {
                base[TypeNamePropertyName] = value;
            }
        }

        [ConfigurationProperty(InitializeDataPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        [Description("The InitializeData.")]
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public virtual String InitializeData {
            get {
                return (String)base[InitializeDataPropertyName];
            }
            set {
                base[InitializeDataPropertyName] = value;
            }
        }
    }
}
