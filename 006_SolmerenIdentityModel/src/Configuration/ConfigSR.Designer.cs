using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Solmeren.IdentityModel.Configuration
{

    [DebuggerNonUserCode]
    internal sealed class ConfigSR
    {
        static ResourceManager resourceManager;
        static CultureInfo resourceCulture;

        [SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
        internal ConfigSR()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if( ReferenceEquals( resourceManager, null ) )
                {
                    ResourceManager tmp = new ResourceManager( "Solmeren.IdentityModel.Configuration.ConfigSR", typeof( ConfigSR ).Assembly );
                    resourceManager = tmp;
                }
                return resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }


        internal static string CertMultipleCertificatesInStore
        {
            get
            {
                return ResourceManager.GetString( "CertMultipleCertificatesInStore", resourceCulture );
            }
        }


        internal static string CertNoCertificateInStore
        {
            get
            {
                return ResourceManager.GetString( "CertNoCertificateInStore", resourceCulture );
            }
        }


        internal static string CertNoPrivateKey
        {
            get
            {
                return ResourceManager.GetString( "CertNoPrivateKey", resourceCulture );
            }
        }


        internal static string CertNoRightToPrivateKey
        {
            get
            {
                return ResourceManager.GetString( "CertNoRightToPrivateKey", resourceCulture );
            }
        }


        internal static string CertPrivateKeyIsNotRSA
        {
            get
            {
                return ResourceManager.GetString( "CertPrivateKeyIsNotRSA", resourceCulture );
            }
        }


        internal static string ConfigCouldNotCreateTypeInstance
        {
            get
            {
                return ResourceManager.GetString( "ConfigCouldNotCreateTypeInstance", resourceCulture );
            }
        }


        internal static string ConfigCouldNotFindType
        {
            get
            {
                return ResourceManager.GetString( "ConfigCouldNotFindType", resourceCulture );
            }
        }


        internal static string ConfigCouldNotGetConstructor
        {
            get
            {
                return ResourceManager.GetString( "ConfigCouldNotGetConstructor", resourceCulture );
            }
        }


        internal static string ConfigEmptyTypeNameNotAllowed
        {
            get
            {
                return ResourceManager.GetString( "ConfigEmptyTypeNameNotAllowed", resourceCulture );
            }
        }


        internal static string ConfigIncorrectBaseType
        {
            get
            {
                return ResourceManager.GetString( "ConfigIncorrectBaseType", resourceCulture );
            }
        }


        internal static string ConfigurationSectionError
        {
            get
            {
                return ResourceManager.GetString( "ConfigurationSectionError", resourceCulture );
            }
        }


        internal static string ConfigurationSectionGroupError
        {
            get
            {
                return ResourceManager.GetString( "ConfigurationSectionGroupError", resourceCulture );
            }
        }


        internal static string ConfigurationSectionGroupNotInitialized
        {
            get
            {
                return ResourceManager.GetString( "ConfigurationSectionGroupNotInitialized", resourceCulture );
            }
        }


        internal static string ConfigurationThreadingError
        {
            get
            {
                return ResourceManager.GetString( "ConfigurationThreadingError", resourceCulture );
            }
        }

        public static String CertMultipleCertificatesInStoreFormat(Object arg0)
        {
            return String.Format(resourceCulture, CertMultipleCertificatesInStore,arg0);
        }

        public static String CertNoCertificateInStoreFormat(Object arg0)
        {
            return String.Format(resourceCulture, CertNoCertificateInStore,arg0);
        }

        public static String CertNoPrivateKeyFormat(Object arg0)
        {
            return String.Format(resourceCulture, CertNoPrivateKey,arg0);
        }

        public static String CertNoRightToPrivateKeyFormat(Object arg0)
        {
            return String.Format(resourceCulture, CertNoRightToPrivateKey,arg0);
        }

        public static String CertPrivateKeyIsNotRSAFormat(Object arg0)
        {
            return String.Format(resourceCulture, CertPrivateKeyIsNotRSA,arg0);
        }

        public static String ConfigCouldNotCreateTypeInstanceFormat(Object arg0)
        {
            return String.Format(resourceCulture, ConfigCouldNotCreateTypeInstance,arg0);
        }

        public static String ConfigCouldNotFindTypeFormat(Object arg0)
        {
            return String.Format(resourceCulture, ConfigCouldNotFindType,arg0);
        }

        public static String ConfigCouldNotGetConstructorFormat(Object arg0)
        {
            return String.Format(resourceCulture, ConfigCouldNotGetConstructor,arg0);
        }

        public static String ConfigurationSectionErrorFormat(Object arg0)
        {
            return String.Format(resourceCulture, ConfigurationSectionError,arg0);
        }

        public static String ConfigIncorrectBaseTypeFormat(Object arg0,Object arg1)
        {
            return String.Format(resourceCulture, ConfigIncorrectBaseType,arg0,arg1);
        }

    }

}
