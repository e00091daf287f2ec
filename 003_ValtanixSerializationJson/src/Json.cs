/*
 * Converts objects to and from JSON through one shared settings object that combines a resolver
 * and a converter. The resolver limits a type to its marked properties and falls back to
 * Newtonsoft's default members when none are marked. The converter hands ICustomJsonSerialization
 * types their own text, which is written raw and read back as compact JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Valtanix.Serialization.Json {

    /// <summary>
    /// JSON text and back. A type with [SerializeToJson] or [SerializeToJsonAs] properties writes
    /// and reads only those, under their Alias where one is given; an ICustomJsonSerialization
    /// type writes and reads its own text.
    /// </summary>
    public static class Json {

        private sealed class MarkedPropertiesResolver : DefaultContractResolver {

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) {
                // NonPublic lets private marked properties count.
                PropertyInfo[] marked = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(p => p.IsDefined(typeof(SerializeToJsonAttribute)) || p.IsDefined(typeof(SerializeToJsonAsAttribute)))
                    .ToArray();
                if (marked.Length == 0) {
                    return base.CreateProperties(type, memberSerialization);
                }

                return marked.Select(p => {
                    JsonProperty property = CreateProperty(p, memberSerialization);
                    // Alias takes precedence; with [SerializeToJson] alone the property name is
                    // used.
                    property.PropertyName = p.GetCustomAttribute<SerializeToJsonAsAttribute>()?.Alias ?? p.Name;
                    // A marked property with no getter is left out of the output; one with no
                    // setter is skipped on input.
                    property.Readable = p.GetMethod != null;
                    property.Writable = p.SetMethod != null;
                    return property;
                }).ToList();
            }
        }

        private sealed class CustomSerializationConverter : JsonConverter {

            public override bool CanConvert(Type objectType) {
                return typeof(ICustomJsonSerialization).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
                // The text is written unchanged, so it must itself be valid JSON for the output to
                // parse.
                writer.WriteRawValue(((ICustomJsonSerialization)value).SerializeToJson());
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
                // A JSON null gives null without creating an instance.
                if (reader.TokenType == JsonToken.Null) {
                    return null;
                }
                // An existing object is filled in place; otherwise one is created, and the true
                // argument allows a private parameterless constructor.
                var value = (ICustomJsonSerialization)(existingValue ?? Activator.CreateInstance(objectType, true));
                // The token is rendered again without formatting, so spaced input such as { "a" :
                // 1 } reaches DeserializeFromJson as {"a":1}.
                value.DeserializeFromJson(JToken.Load(reader).ToString(Formatting.None));
                return value;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
            ContractResolver = new MarkedPropertiesResolver(),
            Converters = { new CustomSerializationConverter() }
        };

        #region Methods

        public static string SerializeToString(object value) {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public static T DeserializeFromString<T>(string data) {
            return JsonConvert.DeserializeObject<T>(data, Settings);
        }

        #endregion
    }
}
