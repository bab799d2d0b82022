// Stand-in for Unity's UnityEngine.JsonUtility: Unity's serialization rules over fields, on System.Text.Json's reader and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// JSON with Unity's rules: the serialized fields are the public or [SerializeField] instance fields (not readonly
    /// or [NonSerialized]) of serializable types: primitives, strings, enums (as numbers), Unity's structs,
    /// [Serializable] classes and structs, arrays and List&lt;T&gt; of them. As Unity's serializer, a null string is
    /// written "", a null list [], a null [Serializable] object as a default one; FromJson makes objects without
    /// running their constructors, so fields missing from the JSON keep the serializer's defaults (0, "", empty, a
    /// default object).
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options))
            {
                Json.WriteObject(writer, obj, 0);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Nothing here checks the type: Unity throws an ArgumentException when T derives from
            // MonoBehaviour or ScriptableObject, while this stub builds an uninitialized object of
            // any type.
            object result = Json.NewDefault(type, 0);
            using (var document = Json.Parse(json))
            {
                Json.ReadObject(document.RootElement, result, false, 0);
            }
            return result;
        }
    }

    /// <summary>The serializer behind JsonUtility and the Resources data assets.</summary>
    internal static class Json
    {
        private const int MaximumDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        public static JsonDocument Parse(string json)
        {
            return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        }

        /// <summary>
        /// Sets the fields present in json. In asset mode (Resources data) a UnityEngine.Object field holds a string:
        /// a Resources path for GameObject, component and ScriptableObject types, else the name of a blank placeholder.
        /// </summary>
        public static void Overwrite(string json, object target, bool assetMode)
        {
            using (var document = Parse(json))
            {
                ReadObject(document.RootElement, target, assetMode, 0);
            }
        }

        /// <summary>Serialized fields, base class fields first.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (FieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            var levels = new List<FieldInfo[]>();
            for (var current = type; current != null && current != typeof(object) && current != typeof(Object)
                && current != typeof(Component) && current != typeof(Behaviour) && current != typeof(MonoBehaviour)
                && current != typeof(ScriptableObject) && current != typeof(ValueType); current = current.BaseType)
            {
                levels.Insert(0, current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(field => (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && Cloner.IsSerializable(field.FieldType))
                    .ToArray());
            }
            fields = levels.SelectMany(level => level).ToArray();
            FieldCache[type] = fields;
            return fields;
        }

        private static bool IsPlainObject(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && type != typeof(decimal) && !type.IsArray
                && !typeof(Object).IsAssignableFrom(type) && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
        }

        /// <summary>An object as the serializer makes it: no constructor; strings "", lists empty, nested objects default.</summary>
        public static object NewDefault(Type type, int depth)
        {
            object result = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in Fields(type))
            {
                object value = DefaultValue(field.FieldType, depth + 1);
                if (value != null)
                {
                    field.SetValue(result, value);
                }
            }
            return result;
        }

        private static object DefaultValue(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (IsPlainObject(type) && !type.IsValueType && depth < MaximumDepth)
            {
                return NewDefault(type, depth);
            }
            return null;
        }

        public static void WriteObject(Utf8JsonWriter writer, object value, int depth)
        {
            writer.WriteStartObject();
            foreach (var field in Fields(value.GetType()))
            {
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(value), field.FieldType, depth + 1);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value is Object engineObject && engineObject ? engineObject.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                double number = Convert.ToDouble(value);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    writer.WriteNumberValue(0);
                }
                else if (type == typeof(float))
                {
                    writer.WriteNumberValue((float)value);
                }
                else
                {
                    writer.WriteNumberValue(number);
                }
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, elementType, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else if (depth >= MaximumDepth)
            {
                writer.WriteStartObject();
                writer.WriteEndObject();
            }
            else
            {
                WriteObject(writer, value ?? NewDefault(type, depth), depth);
            }
        }

        public static void ReadObject(JsonElement element, object target, bool assetMode, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (var field in Fields(target.GetType()))
            {
                JsonElement value;
                if (element.TryGetProperty(field.Name, out value))
                {
                    field.SetValue(target, ReadValue(value, field.FieldType, field.GetValue(target), assetMode, depth + 1));
                }
            }
        }

        private static object ReadValue(JsonElement element, Type type, object existing, bool assetMode, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return assetMode && element.ValueKind == JsonValueKind.String ? Resources.Resolve(element.GetString(), type) : null;
            }
            if (type == typeof(string))
            {
                return element.ValueKind == JsonValueKind.String ? element.GetString()
                    : element.ValueKind == JsonValueKind.Null ? "" : element.GetRawText();
            }
            if (type == typeof(bool))
            {
                return element.ValueKind == JsonValueKind.True || (element.ValueKind == JsonValueKind.Number && element.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                return element.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, element.GetString(), true)
                    : Enum.ToObject(type, ReadInteger(element));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    return Convert.ChangeType(ReadDouble(element), type);
                }
                return type == typeof(ulong) && element.ValueKind == JsonValueKind.Number && element.TryGetUInt64(out ulong unsigned)
                    ? unsigned
                    : Convert.ChangeType(ReadInteger(element), type);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = element.ValueKind == JsonValueKind.Array
                    ? element.EnumerateArray().Select(item => ReadValue(item, elementType, null, assetMode, depth)).ToList()
                    : new List<object>();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (depth >= MaximumDepth)
            {
                return existing;
            }
            object target = existing ?? NewDefault(type, depth);
            ReadObject(element, target, assetMode, depth);
            return target;
        }

        private static long ReadInteger(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Number)
            {
                return element.TryGetInt64(out long whole) ? whole : (long)element.GetDouble();
            }
            if (element.ValueKind == JsonValueKind.String && long.TryParse(element.GetString(), out long parsed))
            {
                return parsed;
            }
            return element.ValueKind == JsonValueKind.True ? 1 : 0;
        }

        private static double ReadDouble(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Number)
            {
                return element.GetDouble();
            }
            double parsed;
            return element.ValueKind == JsonValueKind.String
                && double.TryParse(element.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed)
                ? parsed : 0.0;
        }
    }
}
