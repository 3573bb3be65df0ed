// Stand-in for the Unity engine (UnityEngine): Unity's serialization rules as Instantiate and
// AddComponent need them -- which fields are serialized, default filling (a [Serializable] class
// field is never null, arrays/lists empty, strings ""), and the deep copy of a GameObject tree with
// references inside the copied tree remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Uses reflection to decide which fields count as serialized, caching the answer per type, and
    /// fills null serialized fields with "", empty arrays or lists, and new class instances.
    /// Instantiate clones the GameObject tree and records every original-to-copy pair in a map. It
    /// then copies component fields through that map, so references into the tree point at the
    /// copies, and registers the copy in the scene, activating it when it is active in the
    /// hierarchy. Engine components copy every field declared below Component or Behaviour, and
    /// scripts copy only their serialized fields. Other Objects are copied without a map.
    /// </summary>
    internal static class Serializer
    {
        /// <summary>
        /// Nested [Serializable] classes are filled and copied here to 7 levels, while Unity's own
        /// serialization depth limit is 10.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        /// <summary>A user type marked [Serializable] (not generic, abstract, a delegate, a System type or an Object).</summary>
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !t.IsInterface
                && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializableType(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == s_Engine) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            return IsSerializableClass(t);
        }

        /// <summary>
        /// Fields Unity serializes: public, or [SerializeField]; not static, readonly or [NonSerialized];
        /// of a serializable type. For scripts only the script's own levels count (not the engine's).
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                bool script = typeof(Object).IsAssignableFrom(type);
                for (Type t = type; t != null && t != typeof(object) && !(script && t.Assembly == s_Engine); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (IsSerializableType(f.FieldType)) list.Add(f);
                    }
                }
                return s_Fields[type] = list.ToArray();
            }
        }

        /// <summary>Engine components: every field below Component/Behaviour (their whole state).</summary>
        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared)) yield return f;
            }
        }

        /// <summary>What Unity gives a script's serialized fields: new [Serializable] instances, empty arrays/lists, "".</summary>
        internal static void FillDefaults(object obj, int depth)
        {
            Type type = obj.GetType();
            if (obj is Object && type.Assembly == s_Engine) return;
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) f.SetValue(obj, "");
                    else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft)) f.SetValue(obj, Create(ft));
                    else if (IsSerializableClass(ft) && depth < MaxDepth)
                    {
                        object inner = Create(ft);
                        FillDefaults(inner, depth + 1);
                        f.SetValue(obj, inner);
                    }
                }
                else if (IsSerializableClass(ft) && depth < MaxDepth)
                {
                    FillDefaults(value, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, value);
                }
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null) return CopyObject(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform)) CopyComponent(src, (Component)pair.Value, map);
            }
            if (position.HasValue) root.m_Transform.m_LocalPosition = position.Value;
            if (rotation.HasValue) root.m_Transform.m_LocalRotation = rotation.Value;
            PlaceInScene(root);
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static void PlaceInScene(GameObject go)
        {
            go.m_InScene = true;
            Engine.Register(go);
            foreach (Transform child in go.m_Transform.m_Children) PlaceInScene(child.m_GameObject);
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (parent != null)
            {
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                copy.m_GameObject = dst;
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, dt, map);
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            Type type = src.GetType();
            if (type.Assembly == s_Engine)
            {
                foreach (FieldInfo f in EngineFields(type)) f.SetValue(dst, CloneEngineValue(f.GetValue(src), map));
                dst.OnCopied(src);
            }
            else
            {
                foreach (FieldInfo f in SerializedFields(type)) f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, 0));
            }
        }

        /// <summary>Instantiate of a non-GameObject Object (ScriptableObject, Material, clip...).</summary>
        internal static Object CopyObject(Object original)
        {
            Type type = original.GetType();
            var copy = (Object)Create(type);
            if (type.Assembly == s_Engine)
            {
                for (Type t = type; t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared)) f.SetValue(copy, CloneEngineValue(f.GetValue(original), null));
                }
            }
            else
            {
                foreach (FieldInfo f in SerializedFields(type)) f.SetValue(copy, CloneValue(f.GetValue(original), f.FieldType, null, 0));
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Object Remap(Object o, Dictionary<Object, Object> map)
        {
            return o is null || map == null || !map.TryGetValue(o, out Object mapped) ? o : mapped;
        }

        static object CloneEngineValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return Remap(o, map);
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CloneEngineValue(arr.GetValue(i), map), i);
                    return arr;
                case IDictionary d:
                    var dict = (IDictionary)Create(v.GetType());
                    foreach (DictionaryEntry e in d) dict[e.Key] = CloneEngineValue(e.Value, map);
                    return dict;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Create(v.GetType());
                    foreach (object item in l) list.Add(CloneEngineValue(item, map));
                    return list;
                default:
                    return v;
            }
        }

        static object CloneValue(object v, Type ft, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(ft)) return Remap((Object)v, map);
            if (ft == typeof(string)) return v ?? "";
            if (ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && ft.Assembly == s_Engine)) return v;
            if (ft.IsArray || IsList(ft))
            {
                Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                var src = (IList)v;
                int n = src == null ? 0 : src.Count;
                IList dst = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Create(ft);
                for (int i = 0; i < n; i++)
                {
                    object item = CloneValue(src[i], et, map, depth);
                    if (ft.IsArray) dst[i] = item;
                    else dst.Add(item);
                }
                return dst;
            }
            if (depth >= MaxDepth) return v;
            object copy = v != null && ft.IsValueType ? v : Create(ft);
            if (v == null)
            {
                FillDefaults(copy, depth + 1);
                return copy;
            }
            foreach (FieldInfo f in SerializedFields(ft)) f.SetValue(copy, CloneValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
