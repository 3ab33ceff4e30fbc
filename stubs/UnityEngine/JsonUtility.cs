// Stand-in for UnityEngine.JsonUtility (not Unity's code): reads and writes the serialized fields (public or
// [SerializeField]) of plain classes, case-sensitive, over System.Text.Json. Reading is lenient: numbers given
// as "12.0" or as strings fill int/long fields, a number fills a string field, unknown keys are ignored and
// missing keys keep the field's default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            using var doc = Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            // A MonoBehaviour or ScriptableObject type is built here as a detached instance
            // through Create, while Unity's FromJson refuses such types with an exception and asks
            // for FromJsonOverwrite instead.
            return Read(doc.RootElement, type, null);
        }

        static readonly JsonDocumentOptions Options =
            new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, Options); }
            catch (JsonException e)
            {
                // MsgPack's ToString writes short escapes such as "\u1" for binary; pad them and retry.
                var fixedJson = System.Text.RegularExpressions.Regex.Replace(json, @"\\u([0-9a-fA-F]{1,3})(?![0-9a-fA-F])",
                    m => "\\u" + m.Groups[1].Value.PadLeft(4, '0'));
                try { return JsonDocument.Parse(fixedJson, Options); }
                catch (JsonException) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(Object); b = b.BaseType)
                chain.Insert(0, b);
            foreach (var b in chain)
                foreach (var f in b.GetFields(Fields | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                        (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) &&
                        !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void Fill(JsonElement e, object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                try { f.SetValue(target, Read(v, f.FieldType, f.GetValue(target))); }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException) { }
            }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        static object Read(JsonElement e, Type t, object existing)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (u != null) return e.ValueKind == JsonValueKind.Null ? null : Read(e, u, null);
            if (t == typeof(string))
                return e.ValueKind switch
                {
                    JsonValueKind.String => e.GetString(),
                    JsonValueKind.Null => existing,
                    JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => e.GetRawText(),
                    _ => e.GetRawText()
                };
            if (t == typeof(bool))
                return e.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => e.GetDouble() != 0,
                    JsonValueKind.String => bool.TryParse(e.GetString(), out var b) ? b : e.GetString() == "1",
                    _ => existing ?? false
                };
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var ev)) return ev;
                var n = Number(e);
                return n.HasValue ? Enum.ToObject(t, (long)n.Value) : existing ?? Default(t);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(char))
                    return e.ValueKind == JsonValueKind.String && e.GetString().Length > 0 ? e.GetString()[0] : existing ?? '\0';
                var n = Number(e);
                if (!n.HasValue) return existing ?? Default(t);
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                    return Convert.ChangeType(n.Value, t, CultureInfo.InvariantCulture);
                return Convert.ChangeType(Math.Truncate(n.Value), t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? existing ?? Default(t) : null;
            if (t.IsArray)
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (var item in e.EnumerateArray()) arr.SetValue(Read(item, et, null), i++);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, et, null));
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object || t.IsAbstract || t.IsInterface || typeof(IDictionary).IsAssignableFrom(t))
                return existing;
            var obj = existing ?? Create(t);
            Fill(e, obj);
            return obj;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static double? Number(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return 1;
                case JsonValueKind.False: return 0;
                case JsonValueKind.String:
                    return double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double?)null;
                default: return null;
            }
        }

        // ---- writing ----
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            using (var w = new Utf8JsonWriterHolder(prettyPrint)) { Write(w.Writer, obj, obj.GetType(), 0); sb.Append(w.Text()); }
            return sb.ToString();
        }

        sealed class Utf8JsonWriterHolder : IDisposable
        {
            readonly System.IO.MemoryStream ms = new System.IO.MemoryStream();
            public readonly Utf8JsonWriter Writer;
            public Utf8JsonWriterHolder(bool indented)
            {
                Writer = new Utf8JsonWriter(ms, new JsonWriterOptions
                { Indented = indented, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            }
            public string Text() { Writer.Flush(); return Encoding.UTF8.GetString(ms.ToArray()); }
            public void Dispose() { Writer.Dispose(); ms.Dispose(); }
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { WriteFloat(w, (float)v); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            // Arrays and lists nest to any depth up to the limit of 10 here, where Unity's
            // serializer skips arrays of arrays and lists of lists.
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null && depth < 10)
                    foreach (var item in (IEnumerable)v) Write(w, item, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            // Every UnityEngine.Object, even the object handed to ToJson itself, is written as
            // just its instanceID. Unity's ToJson instead writes the serialized fields of a
            // MonoBehaviour or ScriptableObject passed to it.
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            w.WriteStartObject();
            // Any concrete class is written field by field whether or not its type carries
            // [Serializable]. Unity skips fields of custom types that lack the attribute, and Read
            // fills such fields here in the same way.
            if (depth < 10 && !typeof(IDictionary).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
            {
                v ??= Create(t);
                foreach (var f in SerializedFields(t))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) { w.WriteNumberValue(0); return; }
            w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
