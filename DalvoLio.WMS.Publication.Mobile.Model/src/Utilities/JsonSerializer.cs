/*
 * Thin wrappers over Newtonsoft.Json. Serialize uses default settings. TryDeserialize never
 * throws: any exception turns into false, with result left at default. When asked, it uses a
 * contract resolver that also fills public properties whose setter is not public. This lets types
 * with restricted setters be rebuilt from JSON.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using System.Reflection;

namespace DalvoLio.WMS.Publication.Mobile.Model.Utilities
{
    public static class JsonSerializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Uses the default contract, so properties without a public setter are left at their
        /// default values.
        /// </summary>
        public static bool TryDeserialize<T>(string value, out T result)
        {
            return TryDeserialize(value, false, out result);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "By design, this method should not throw any exception.")]
        public static bool TryDeserialize<T>(string value, bool deserializePublicPropertiesWithPrivateSetters, out T result)
        {
            result = default(T);
            var resolver = new WritablePrivateSettersResolver();
            var settings = new JsonSerializerSettings()
            {
                ContractResolver = resolver
            };
            // Every exception is caught, whether from malformed JSON or a type mismatch, and
            // reported only as false with result still default(T).
            try
            {
                result = deserializePublicPropertiesWithPrivateSetters
                             ? JsonConvert.DeserializeObject<T>(value, settings)
                             : JsonConvert.DeserializeObject<T>(value);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private class WritablePrivateSettersResolver : DefaultContractResolver
        {
            /// <summary>
            /// Starts from the default property contract and only upgrades properties marked
            /// read-only. A property is made writable when it has a setter of any visibility.
            /// </summary>
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var jProperty = base.CreateProperty(member, memberSerialization);
                if (!jProperty.Writable)
                {
                    if (member is PropertyInfo property)
                    {
                        // Passing true includes non-public setters; a get-only property has no
                        // setter, so it stays read-only.
                        var hasPrivateSetter = property.GetSetMethod(true) != null;
                        jProperty.Writable = hasPrivateSetter;
                    }
                }
                return jProperty;
            }
        }
    }
}
