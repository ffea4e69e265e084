/*
 * Turns an object into a compact binary stream and back by implementing IFormatter directly.
 * Serialize writes a type header, then the object's named members, taken either from
 * ISerializable.GetObjectData or from its serializable fields. Each member is a name and a
 * presence flag, followed by either a scalar stored as its ToString text or a Collection<T> whose
 * elements are written recursively as objects. Deserialize reads the same layout in the same
 * order, resolving type names through Binder when one is set. It rebuilds the object through its
 * serialization constructor or by filling the fields of an uninitialized instance. Both directions
 * share Context and Binder, so a round trip needs them set the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Diagnostics.Contracts;
using System.Linq;
using Solmeren.IdentityModel.Extensions;

namespace Solmeren.IdentityModel.Web.Session
{
    using Contract = System.Diagnostics.Contracts.Contract;

    class SessionFormater : IFormatter
    {
        public SessionFormater()
        {
            // The All state is handed to GetObjectData, to the serialization constructor and to
            // member discovery in both directions.
            this.Context = new StreamingContext( StreamingContextStates.All );
        }
        #region IFormatter Members

        /// <summary>
        /// Gets or sets the binder that performs type lookups during deserialization.
        /// </summary>
        /// <returns>Returns <see cref="T:System.Runtime.Serialization.SerializationBinder"></see>.</returns>
        /// <exception cref="T:System.ArgumentException">When the set value on a SerializationBinder or null. This exception is ignored in the .NET Framework versions 1.0 and 1.1.</exception>
        public SerializationBinder Binder { get; set; }


        /// <summary>
        /// Gets or sets the streaming context for serialization.
        /// </summary>
        /// <returns>Returns <see cref="T:System.Runtime.Serialization.StreamingContext"></see>.</returns>
        public StreamingContext Context { get; set; }

        /// <summary>
        /// Gets or sets the surrogate selector used by the current formatter.
        /// </summary>
        /// <returns>Returns <see cref="T:System.Runtime.Serialization.ISurrogateSelector"></see>.</returns>
        public ISurrogateSelector SurrogateSelector { get; set; }

        public object Deserialize(Stream serializationStream)
        {
            Contract.Assume( serializationStream != null );

            var reader = new BinaryReader(serializationStream);
            bool isCollection;
            // The top-level collection flag is only consumed to advance the stream; the root is
            // always read as a single object.
            var type = this.ReadType(reader, out isCollection);
            var result = this.ReadObject( reader, type );
            // Closing the reader also closes the caller's stream, whereas Serialize only flushes
            // and leaves it open.
            reader.Close();
            return result;
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            Contract.Assume( serializationStream != null );
            Contract.Assume( graph != null );

            var writer = new BinaryWriter(serializationStream);
            // The root header is always tagged 'T'.
            this.WriteType(writer, graph.GetType(), false);
            this.WriteObject( writer, graph );
            writer.Flush();
        }
        #endregion

        #region Serialization

        /// <summary>
        /// A header is a one-character tag followed by a length-prefixed type name. The tag is 'C'
        /// when the type is a collection's element type and 'T' otherwise. With a Binder only the
        /// returned type name is written and the assembly name is dropped, so ReadType later hands
        /// the binder a null assembly name.
        /// </summary>
        void WriteType(BinaryWriter writer, Type type, bool isCollection)
        {
            Contract.Requires( writer != null );
            Contract.Requires( type != null );

            string assemblyName;
            string typename;
            if (this.Binder != null)
            {
                this.Binder.BindToName(type, out assemblyName, out typename);                
            }
            else
            {
                typename = type.AssemblyQualifiedName;
            }

            writer.Write(isCollection ? 'C' : 'T');
            writer.Write(typename);
        }
        void WriteObject(BinaryWriter writer, object graph)
        {
            Contract.Requires( writer != null );
            Contract.Requires( graph != null );

            var serializable = graph as ISerializable;
            if (serializable != null)
            {
                // ISerializable types choose their own members; the count written first tells
                // ReadObject how many items follow.
                var info = new SerializationInfo(graph.GetType(), new FormatterConverter());
                serializable.GetObjectData(info, this.Context);
                writer.Write(info.MemberCount);
                var enumerator = info.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this.WriteItem(writer, enumerator.Current.Name, enumerator.Current.Value);
                }
            }
            else
            {
                // Members and values line up index by index, in the order FormatterServices
                // reports the serializable fields.
                var members = FormatterServices.GetSerializableMembers(graph.GetType(), this.Context);
                var values = FormatterServices.GetObjectData(graph, members);
                writer.Write(values.Length);
                for (int i = 0; i < values.Length; i++)
                {
                    this.WriteItem( writer, members[i].Name, values[i] );
                }
            }
        }

        void WriteItem( BinaryWriter writer, string key, object value )
        {
            Contract.Requires( writer != null );
            Contract.Requires( !string.IsNullOrEmpty( key ) );

            writer.Write( key );
            // The presence flag lets null values round-trip with no type header.
            writer.Write( value != null );
            if ( value != null )
            {           
                var type = value.GetType();
                Type[] genericTypes;
                // Collection<T> values are recorded under their element type with the 'C' tag,
                // which ReadItem uses to choose ReadCollection.
                if ( type.IsGenericTypeOf( typeof(Collection<>), out genericTypes ) )
                {
                    Contract.Assert( genericTypes.Length == 1 );
                    this.WriteType( writer, genericTypes[0], true );
                    this.WriteCollection( writer, (IList)value );        
                }
                else                
                {
                    this.WriteType( writer, type, false );
                    // Other values are reduced to text, so they always come back as strings; an
                    // int field holding 42 is stored as "42".
                    writer.Write(value.ToString());  
                }
            }            
        }

        void WriteCollection(BinaryWriter writer, IList values)
        {
            Contract.Requires( writer != null );
            Contract.Requires( values != null );
            
            // Written as a signed 32-bit count and read back as UInt32; both are four bytes, so
            // any list size reads back unchanged.
            writer.Write( values.Count );
            var enumerator = values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Elements carry no header of their own; each is read back as the element type
                // recorded for the whole collection.
                this.WriteObject( writer, enumerator.Current );  
            }
        }
        #endregion 

        #region Deserialization



        Type ReadType( BinaryReader reader, out bool isCollection )
        {
            Contract.Requires( reader != null );

            var c = reader.ReadChar();
            string assemblyName = null;
            var typename = reader.ReadString();
            // Any tag other than 'C' counts as a plain type.
            isCollection = c == 'C';

            Type result = null;
            if (this.Binder != null)
            {
                // assemblyName stays null because WriteType never stores one.
                result = this.Binder.BindToType( assemblyName, typename );                               
            }
            else
            {
                // Without a binder the stored name is resolved directly, and a name that cannot be
                // resolved gives null.
                result = Type.GetType( typename );
            }
            return result;
        }
        object ReadObject( BinaryReader reader, Type type )
        {
            Contract.Requires( reader != null );

            var info = new Dictionary<string, object>();
            string key;            
            // Items are keyed by member name, so a repeated name keeps only its last value and
            // stream order stops mattering.
            for ( int count = reader.ReadInt32(); count > 0; count-- )
            {
                var item = this.ReadItem( reader, out key );
                info[key] = item;
            }

            if (typeof(ISerializable).IsAssignableFrom(type))
            {
                var serInfo = new SerializationInfo( type, new FormatterConverter() );


                var context = this.Context;

                foreach (var k in info.Keys)
                {
                    // Nulls are registered as object because they have no runtime type. Scalars
                    // arrive as strings, and the type's constructor retrieves and converts them
                    // itself.
                    serInfo.AddValue( k, info[k], info[k] != null ? info[k].GetType() : typeof(object) );
                }

                // Calls the (SerializationInfo, StreamingContext) constructor, whether it is
                // public or not.
                return Activator.CreateInstance( type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { serInfo, context }, null );
            }
            else
            {
                // No constructor runs, so every field value must come from the stream.
                var obj = FormatterServices.GetUninitializedObject( type );

                var members = FormatterServices.GetSerializableMembers( obj.GetType(), this.Context );
                var values = new object[members.Length];
                for ( int i = 0; i < members.Length; i++ )
                {
                    var member = (FieldInfo)members[i];

                    // Every serializable field must be present in the stream; extra stored names
                    // are ignored.
                    if ( !info.ContainsKey( member.Name ) )
                    {
                        throw new SerializationException( "Missing field value : " + member.Name );
                    }

                    // Strings bound for enums, or for types that are not IConvertible such as
                    // Guid, are parsed by the type's TypeConverter with the invariant culture.
                    // Others go through Convert.ChangeType, so "42" becomes 42 for an int field. A
                    // null item stays null for reference-type fields and throws
                    // InvalidCastException for value-type fields.
                    values[i] = info[member.Name] is string && !member.FieldType.IsAssignableFrom( typeof(string) ) && ( member.FieldType.IsEnum || !typeof(IConvertible).IsAssignableFrom( member.FieldType ) )
                        ? TypeDescriptor.GetConverter( member.FieldType ).ConvertFromInvariantString( (string)info[member.Name] )
                        : Convert.ChangeType( info[member.Name], member.FieldType );
                }
                // Writes the converted values into the uninitialized instance by index and returns
                // it.
                return FormatterServices.PopulateObjectMembers( obj, members, values );
            }                                                                
        }

        /// <summary>
        /// Mirrors WriteItem: an absent value gives null, and a 'T' item is returned as its raw
        /// string whatever type its header names.
        /// </summary>
        object ReadItem( BinaryReader reader, out string key )
        {
            Contract.Requires( reader != null );

            key = reader.ReadString();
            var hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                bool isCollection;
                var typename = this.ReadType( reader, out isCollection );
                if (isCollection)
                {
                    return this.ReadCollection( reader, typename );
                }
                else
                    return reader.ReadString();
            }
            else
                return null;
        }

        object ReadCollection( BinaryReader reader, Type type )
        {
            Contract.Requires( reader != null );

            var count = reader.ReadUInt32();
            // Builds a Collection<T> of the header's element type, then fills it by reading each
            // element as a full object with ReadObject.
            var collection = (IList)Activator.CreateInstance( typeof(Collection<>).MakeGenericType( new[] { type } ) );

            for ( int i = 0; i < count; i++ )
            {
                collection.Add( ReadObject( reader, type ) );   
            }
            return collection;
        }

        #endregion

    }
   
}
