// Stand-in helper for the engine's serializer: turns JSON values into field values of a given type (used
// by JsonUtility and by the Resources loader) and writes serialized fields out as JSON (JsonUtility).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class JsonValues
    {
        internal static readonly JsonDocumentOptions kOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        private const BindingFlags kDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Resolves a UnityEngine.Object reference written in JSON (a string) to an object of
        /// the given type; null when references are not supported (JsonUtility).</summary>
        internal delegate Object ReferenceResolver(string reference, Type type);

        // ---- reading ----------------------------------------------------------------------------

        // A field (any visibility, also under a FormerlySerializedAs name) or a writable property.
        internal static MemberInfo FindMember(Type type, string name, bool serializedOnly)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kDeclared))
                {
                    if (f.IsLiteral || f.IsStatic) continue;
                    if (serializedOnly && !Cloner.IsSerialized(f)) continue;
                    if (f.Name == name) return f;
                    foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                    {
                        if (old.oldName == name) return f;
                    }
                }
            }
            // Properties and non-serialized fields are matched only when serializedOnly is false,
            // which is the Resources path. Unity's serializer only ever sets serialized fields.
            if (serializedOnly) return null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, kDeclared);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        internal static Type MemberType(MemberInfo m)
        {
            FieldInfo f = m as FieldInfo;
            return f != null ? f.FieldType : ((PropertyInfo)m).PropertyType;
        }

        internal static void SetMember(object target, MemberInfo m, object value)
        {
            FieldInfo f = m as FieldInfo;
            if (f != null) f.SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value);
        }

        // Sets the members named in a JSON object on target.
        internal static void Fill(object target, JsonElement fields, bool serializedOnly, ReferenceResolver resolver, string where)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                MemberInfo m = FindMember(type, p.Name, serializedOnly);
                if (m == null)
                {
                    if (resolver != null) Debug.LogWarning(where + ": " + type.Name + " has no field '" + p.Name + "'.");
                    continue;
                }
                Type memberType = MemberType(m);
                if (resolver == null && typeof(Object).IsAssignableFrom(memberType)) continue;
                try
                {
                    object value = Convert(p.Value, memberType, resolver, where);
                    SetMember(target, m, value);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogWarning(where + ": can't set " + type.Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        internal static object Convert(JsonElement e, Type type, ReferenceResolver resolver, string where)
        {
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                return e.ValueKind == JsonValueKind.Null ? null : Convert(e, nullable, resolver, where);
            }
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True) return true;
                if (e.ValueKind == JsonValueKind.False) return false;
                if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
                return bool.Parse(e.GetString());
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, e.GetInt64());
                // Enum names are also accepted here, case-insensitively, as in "red" for Red.
                // Unity's JsonUtility reads enums only as numbers.
                return Enum.Parse(type, e.GetString(), true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(char))
                {
                    if (e.ValueKind == JsonValueKind.String) return e.GetString()[0];
                    return (char)e.GetInt32();
                }
                string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                return System.Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (resolver == null) return null;
                if (e.ValueKind == JsonValueKind.String) return resolver(e.GetString(), type);
                if (e.ValueKind == JsonValueKind.Object) return Resources.BuildInlineAsset(e, type, where);
                return null;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> items = ReadList(e, element, resolver, where);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadList(e, element, resolver, where)) list.Add(item);
                return list;
            }
            if (type == typeof(object))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: return e.GetString();
                    case JsonValueKind.Number: return e.GetDouble();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return e.GetRawText();
                }
            }
            // A struct or plain class: its members by name.
            object instance = Cloner.NewInstance(type);
            if (e.ValueKind == JsonValueKind.Object)
            {
                Fill(instance, e, resolver == null, resolver, where);
            }
            return instance;
        }

        private static List<object> ReadList(JsonElement e, Type element, ReferenceResolver resolver, string where)
        {
            List<object> items = new List<object>();
            if (e.ValueKind != JsonValueKind.Array) return items;
            foreach (JsonElement item in e.EnumerateArray()) items.Add(Convert(item, element, resolver, where));
            return items;
        }

        // ---- writing (JsonUtility) --------------------------------------------------------------

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(kDeclared))
                {
                    if (!f.IsLiteral && Cloner.IsSerialized(f)) yield return f;
                }
            }
        }

        internal static void WriteObject(Utf8JsonWriter w, object value, int depth)
        {
            w.WriteStartObject();
            if (value != null && depth < 10)
            {
                foreach (FieldInfo f in SerializedFields(value.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(value), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (type.IsEnum) { w.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
            if (type == typeof(float)) { WriteFloat(w, (float)value); return; }
            if (type == typeof(double)) { w.WriteNumberValue((double)value); return; }
            if (type == typeof(char)) { w.WriteNumberValue((int)(char)value); return; }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                w.WriteRawValue(System.Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object && (Object)value ? ((Object)value).GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value) WriteValue(w, item, element, depth + 1);
                }
                w.WriteEndArray();
                return;
            }
            WriteObject(w, value ?? (type.IsAbstract ? null : Cloner.NewInstance(type)), depth + 1);
        }

        private static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) { w.WriteNumberValue(0); return; }
            w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
