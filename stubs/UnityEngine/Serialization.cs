// Stand-in for Unity's serialization: the fields it keeps (public or [SerializeField]), the state a
// loaded component or asset starts in, Instantiate's copy of a hierarchy, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Copying, default-filling and JSON writing stop nesting past this depth in this stub,
        /// unlike Unity, whose serializer allows up to 10 levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (fieldCache.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every compiler backing field is skipped here, unlike Unity, which serializes
                    // an auto-property's backing field marked with field: SerializeField.
                    if (f.IsInitOnly || f.IsNotSerialized || f.Name.StartsWith("<")) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeFieldAttribute>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            // A list or array whose element type is itself a list or array counts as serializable
            // here, unlike Unity, which does not serialize nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType) return false;
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        private static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t);
        }

        /// <summary>Null fields get what deserializing gives them: "", an empty array or list, a new event or class.</summary>
        internal static void FillDefaults(object obj) { FillDefaults(obj, 0); }

        private static void FillDefaults(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    if (t == typeof(string)) f.SetValue(obj, string.Empty);
                    else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                    else if (IsPlainClass(t) && depth < MaxDepth)
                    {
                        object created = Create(t);
                        f.SetValue(obj, created);
                        if (!t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t)) FillDefaults(created, depth + 1);
                    }
                }
                else if (IsPlainClass(t) && !t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t) && !(value is AnimationCurve))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Copies the serialized fields; references found in map point at their copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map != null && map.TryGetValue(obj, out copy) ? copy : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            // A copied event starts empty here, unlike Unity's Instantiate, which copies the
            // persistent listeners set on a UnityEvent.
            if (value is UnityEventBase) return Create(t);
            if (t.IsArray)
            {
                var src = (Array)value;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map, depth), i);
                return arr;
            }
            if (value is IList && t.IsGenericType)
            {
                var list = (IList)Create(t);
                foreach (object o in (IList)value) list.Add(CopyValue(o, map, depth));
                return list;
            }
            if (depth > MaxDepth) return null;
            object result = t.IsValueType ? value : Create(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
            return result;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? ((Component)original).gameObject;

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(go, map, pairs);
            root.name = go.name + "(Clone)";
            foreach (var pair in pairs) Serializer.CopyFields(pair.Key, pair.Value, map);

            root.transform.SetParent(parent, false);
            if (placeInWorld)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            Host.ActiveChanged(root, root.activeInHierarchy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.layer = src.layer;
            dst.tag = src.tag;
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = dst;
                dst.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.ParentRaw(dst.transform);
            }
            return dst;
        }
    }

    /// <summary>JSON of an object's serialized fields, as JsonUtility writes and reads it.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            var stream = new System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                WriteObject(writer, obj, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type is created here, including a MonoBehaviour or ScriptableObject, unlike
            // Unity, whose FromJson throws for those types and expects FromJsonOverwrite instead.
            object obj = Serializer.Create(type);
            FromJsonOverwrite(json, obj);
            Serializer.FillDefaults(obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                ReadInto(doc.RootElement, objectToOverwrite);
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)value ?? string.Empty); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (t == typeof(float)) { w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value == null ? 0 : ((Object)value).GetInstanceID());
                w.WriteEndObject();
                return;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object o in (IEnumerable)value) WriteValue(w, o, element, depth);
                }
                w.WriteEndArray();
                return;
            }
            if (value == null || depth > 7) value = Serializer.Create(t);
            WriteObject(w, value, depth + 1);
        }

        private static void ReadInto(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                JsonElement v;
                if (!e.TryGetProperty(f.Name, out v) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
            }
        }

        private static object ReadValue(JsonElement v, Type t, object existing)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(double)) return v.GetDouble();
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDecimal(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, element, null));
                }
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Serializer.Create(t);
                foreach (object o in items) list.Add(o);
                return list;
            }
            object target = existing ?? Serializer.Create(t);
            ReadInto(v, target);
            return target;
        }
    }
}
