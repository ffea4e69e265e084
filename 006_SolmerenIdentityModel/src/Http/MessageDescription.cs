/*
 * Describes a message type by reflection so that raw HTTP fields can be matched to it, read into
 * it and written from it. The MessageDescription constructor walks the type and its base types and
 * turns each member carrying MessagePartAttribute into a MessagePartDescription. Matches then
 * checks a field dictionary against those parts and scores the fit, and CreateMessage builds an
 * empty instance through the (Uri, HttpDeliveryMethods) constructor. Each MessagePartDescription
 * converts between the member's value and its wire text with a TypeConverter chosen once, when it
 * is built. It treats static fields as fixed values that are never written to.
 */
namespace Solmeren.IdentityModel.Http
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// The parts of an HTTP message type, found through <see cref="MessagePartAttribute"/>.
    /// </summary>
    internal sealed class MessageDescription
    {
        /// <summary>
        /// DeclaredOnly makes each pass of the hierarchy walk see only the members declared on that
        /// one type, so an inherited member is not picked up again through a derived type.
        /// </summary>
        const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        readonly ConstructorInfo constructor;

        public MessageDescription(Type messageType)
        {
            this.MessageType = messageType;
            // Public and non-public constructors are both searched, so internal ones such as those
            // of the SAML and home realm discovery messages are found; the field stays null when
            // the type has no constructor of this shape.
            this.constructor = messageType.GetConstructor(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                new Type[] { typeof(Uri), typeof(HttpDeliveryMethods) },
                null);

            // The most derived declaration of a part wins; private static fields of base classes
            // are only found by walking the hierarchy.
            var parts = new List<MessagePartDescription>();
            // Properties are tracked by name so that an override or hiding property in a derived
            // type, met first, shadows the base declaration met later in the walk; fields are not
            // tracked here and are deduplicated only by part name.
            var seenProperties = new HashSet<string>(StringComparer.Ordinal);
            // Part names are deduplicated separately because two differently named members can map
            // to the same part name; the first one met, the most derived, is kept.
            var seenParts = new HashSet<string>(StringComparer.Ordinal);
            for (Type t = messageType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetFields(MemberFlags).Cast<MemberInfo>().Concat(t.GetProperties(MemberFlags)))
                {
                    if (member is PropertyInfo && !seenProperties.Add(member.Name))
                    {
                        continue;
                    }

                    // With inherit set to true, an overriding property also carries the attribute
                    // declared on the base property it overrides.
                    var attribute = (MessagePartAttribute)Attribute.GetCustomAttribute(member, typeof(MessagePartAttribute), true);
                    if (attribute == null)
                    {
                        continue;
                    }

                    var part = new MessagePartDescription(member, attribute);
                    if (seenParts.Add(part.Name))
                    {
                        parts.Add(part);
                    }
                }
            }

            this.Parts = new ReadOnlyCollection<MessagePartDescription>(parts);
        }

        public Type MessageType { get; private set; }

        public ReadOnlyCollection<MessagePartDescription> Parts { get; private set; }

        /// <summary>
        /// Tells whether the fields can be read as this message type: every required part present,
        /// every fixed part with its value. The score prefers the type with the most required
        /// parts, then the one that knows most of the fields.
        /// </summary>
        public bool Matches(IDictionary<string, string> fields, out int score)
        {
            score = 0;
            // A type without the (Uri, HttpDeliveryMethods) constructor cannot be created, so it
            // never matches and its score stays 0.
            if (this.constructor == null)
            {
                return false;
            }

            int required = 0;
            int known = 0;
            foreach (var part in this.Parts)
            {
                string value;
                // A part counts as present only with a non-null value that is also non-empty
                // unless AllowEmpty is set; for example an empty TARGET is present, while an empty
                // SAMLResponse is absent.
                bool present = fields.TryGetValue(part.Name, out value) && value != null && (part.AllowEmpty || value.Length != 0);
                if (part.IsConstant)
                {
                    // A fixed part must be present and equal its stored value by ordinal,
                    // case-sensitive comparison.
                    if (!present || !StringComparer.Ordinal.Equals(value, part.ConstantValue))
                    {
                        return false;
                    }
                }
                else if (part.IsRequired && !present)
                {
                    return false;
                }

                // Fixed parts count toward the required total as well as required ones.
                if (part.IsRequired || part.IsConstant)
                {
                    required++;
                }

                if (present)
                {
                    known++;
                }
            }

            // Weighting required parts by 1000 ranks them ahead of known fields while known stays
            // under 1000: two required parts and three present fields give 2003, which beats one
            // required part and five present fields at 1005.
            score = (required * 1000) + known;
            return true;
        }

        public IHttpProtocolMessage CreateMessage(Uri baseUrl, HttpDeliveryMethods method)
        {
            // Yields a message with no parts set; its parts are then filled one by one through
            // SetValue.
            return (IHttpProtocolMessage)this.constructor.Invoke(new object[] { baseUrl, method });
        }
    }

    /// <summary>
    /// One part of an HTTP message: its name, rules and the member that holds it.
    /// </summary>
    internal sealed class MessagePartDescription
    {
        readonly MemberInfo member;
        readonly TypeConverter converter;

        public MessagePartDescription(MemberInfo member, MessagePartAttribute attribute)
        {
            this.member = member;
            // Without a name in the attribute, the member name becomes the part name.
            this.Name = attribute.Name ?? member.Name;
            this.IsRequired = attribute.IsRequired;
            this.AllowEmpty = attribute.AllowEmpty;

            var field = member as FieldInfo;
            this.ValueType = field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
            // A static field is a fixed part; its value is read once here and turned to text with
            // the invariant culture, so later changes to the field are not seen.
            if (field != null && field.IsStatic)
            {
                this.IsConstant = true;
                this.ConstantValue = Convert.ToString(field.GetValue(null), CultureInfo.InvariantCulture);
            }

            var converterAttribute = (TypeConverterAttribute)Attribute.GetCustomAttribute(member, typeof(TypeConverterAttribute), true);
            // The converter type is resolved from its recorded name; if that fails, or no
            // attribute is present, the default converter for the member type is used.
            Type converterType = converterAttribute != null ? Type.GetType(converterAttribute.ConverterTypeName, false) : null;
            this.converter = converterType != null ? (TypeConverter)Activator.CreateInstance(converterType) : TypeDescriptor.GetConverter(this.ValueType);
        }

        public string Name { get; private set; }

        public bool IsRequired { get; private set; }

        public bool AllowEmpty { get; private set; }

        public bool IsConstant { get; private set; }

        public string ConstantValue { get; private set; }

        public Type ValueType { get; private set; }

        /// <summary>
        /// Gets the part value as it goes on the wire, or null when the message has none.
        /// </summary>
        public string GetValue(object message)
        {
            // Fixed parts give their stored text without reading the message at all.
            if (this.IsConstant)
            {
                return this.ConstantValue;
            }

            var field = this.member as FieldInfo;
            object value = field != null ? field.GetValue(message) : ((PropertyInfo)this.member).GetValue(message, null);
            if (value == null)
            {
                return null;
            }

            string text = value as string;
            if (text == null)
            {
                // Strings go out unchanged; other values use the converter when it can produce a
                // string, and otherwise Convert.ToString with the invariant culture.
                text = this.converter.CanConvertTo(typeof(string))
                    ? this.converter.ConvertToInvariantString(value)
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return text;
        }

        /// <summary>
        /// Sets the part from its wire value.
        /// </summary>
        public void SetValue(object message, string text)
        {
            if (this.IsConstant)
            {
                // Fixed parts are skipped on reading, because Matches has already checked their
                // value.
                return;
            }

            object value;
            if (this.ValueType == typeof(string))
            {
                // String parts take the text as it is, null included, with no converter call.
                value = text;
            }
            else
            {
                try
                {
                    value = this.converter.ConvertFromInvariantString(text);
                }
                catch (Exception exception)
                {
                    // Fatal exceptions pass through unchanged; any other conversion failure
                    // becomes an HttpMessageException naming the part.
                    if (Diagnostic.ExceptionUtility.IsFatal(exception))
                    {
                        throw;
                    }

                    throw new HttpMessageException(string.Format(CultureInfo.InvariantCulture, "The message part '{0}' has an invalid value.", this.Name), exception);
                }
            }

            var field = this.member as FieldInfo;
            if (field != null)
            {
                field.SetValue(message, value);
            }
            else
            {
                // Asking for non-public setters lets parts with private or internal setters be
                // filled; a get-only property fails here.
                MethodInfo setter = ((PropertyInfo)this.member).GetSetMethod(true);
                if (setter == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The message part '{0}' of '{1}' cannot be set.", this.Name, this.member.DeclaringType));
                }

                setter.Invoke(message, new object[] { value });
            }
        }
    }
}
