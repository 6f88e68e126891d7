// Stand-in for Unity's JsonUtility, with Unity's rules: public (or [SerializeField]) non-readonly fields only, no
// properties; nested [Serializable] classes and structs, arrays and List<T> of those, enums as numbers; no dictionaries,
// no UnityEngine.Object references; a null string is written "", a null array [], a null nested object as a default one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // [Serializable] and [NonSerialized] are what Unity reads

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly JsonSerializerOptions StrOpt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            if (obj != null) WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        /// <summary>
        /// Malformed JSON throws System.Text.Json's JsonException here, unlike Unity, which throws
        /// an ArgumentException.
        /// </summary>
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T), null);

        private static List<FieldInfo> Fields(Type t)
        {
            var l = t.BaseType == null || t.BaseType == typeof(object) || t.BaseType == typeof(ValueType) ? new List<FieldInfo>() : Fields(t.BaseType);
            l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Supported(f.FieldType)));
            return l;
        }

        private static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool Supported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            var e = Element(t);
            if (e != null) return (!t.IsArray || t.GetArrayRank() == 1) && Element(e) == null && Supported(e);
            return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        private static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        private static void WriteObject(StringBuilder sb, object o, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(o.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                Write(sb, f.GetValue(o), f.FieldType, depth);
            }
            sb.Append('}');
        }

        private static void Write(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? "", StrOpt));
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum || t == typeof(char)) sb.Append(Convert.ToInt64(v));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, Inv));
            else if (Element(t) is Type et)
            {
                sb.Append('[');
                int i = 0;
                foreach (var x in (IEnumerable)v ?? Array.Empty<object>()) { if (i++ > 0) sb.Append(','); Write(sb, x, et, depth); }
                sb.Append(']');
            }
            else if (v != null || depth < 10) WriteObject(sb, v ?? New(t), depth + 1);
            else sb.Append("{}");
        }

        private static object Read(JsonElement e, Type t, object existing)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0);
            if (t.IsPrimitive)
                return e.ValueKind != JsonValueKind.Number ? Activator.CreateInstance(t)
                    : t == typeof(float) || t == typeof(double) ? Convert.ChangeType(e.GetDouble(), t, Inv) : Convert.ChangeType(e.GetDecimal(), t, Inv);
            if (Element(t) is Type et)
            {
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et, null)).ToList() : new List<object>();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            var o = existing ?? New(t);
            if (e.ValueKind != JsonValueKind.Object) return o;
            var fields = Fields(t);
            foreach (var p in e.EnumerateObject())
            {
                var f = fields.Find(x => x.Name == p.Name);
                if (f != null) f.SetValue(o, Read(p.Value, f.FieldType, f.GetValue(o)));
            }
            return o;
        }
    }
}
