/*
 * Maps session types to and from the names used in serialized data. When writing, a type marked
 * with SessionSerizlizableAttribute is recorded under the attribute's Name with a null assembly
 * name, and any other type under its full name. When reading, the name is first matched against
 * attributed types in an assembly, then passed to Type.GetType, so both methods must agree on the
 * name for a saved session to come back as the same type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Solmeren.IdentityModel.Web.Session
{
    class SessionSerializationBinder : SerializationBinder
    {
        public override void BindToName( Type serializedType, out string assemblyName, out string typeName )
        {
            assemblyName = null;

            var sessionType = (SessionSerizlizableAttribute)Attribute.GetCustomAttribute( serializedType, typeof(SessionSerizlizableAttribute) );
            if ( sessionType != null )
            {
                typeName = sessionType.Name;
            }
            else
                typeName = serializedType.FullName;
        }

        public override Type BindToType( string assemblyName, string typeName )
        {
            var asm = this.GetType().Assembly;
            // Only a non-null assembly name that differs from this binder's assembly loads another
            // assembly; null keeps this assembly.
            if (assemblyName != null && assemblyName != asm.FullName)
            {
                asm = Assembly.Load( assemblyName );
            }
            // does a type exist in this assembly that can be deserialized?
            var mapping = from type in asm.GetTypes()
                       let sa = (SessionSerizlizableAttribute)Attribute.GetCustomAttribute( type, typeof(SessionSerizlizableAttribute) ) 
                       where sa != null && sa.Name == typeName
                       select type;

            var result = mapping.FirstOrDefault();                   
            if (result != null)
            {
                return result;
            }
            // Fallback for names with no attributed match, such as the full names written for
            // unmarked types.
            return Type.GetType( typeName );
        }
    }
}
