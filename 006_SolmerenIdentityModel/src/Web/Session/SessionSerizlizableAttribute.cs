/*
 * Gives a class the name that SessionSerializationBinder writes and matches in place of its type
 * name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Web.Session
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SessionSerizlizableAttribute : Attribute
    {

        public SessionSerizlizableAttribute( string name )
        {
            // Null or empty names are rejected.
            Contract.Requires<ArgumentNullException>( !string.IsNullOrEmpty( name ), "name" );
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
