// Stand-in for the Unity engine (UnityEngine): reads .prefab and .anim files (JSON, parsed with
// System.Text.Json; comments and trailing commas allowed).
//
// Prefab format -- one node per GameObject, all keys optional:
//   { "name": "Root",            GameObject name (default: the file name without extension)
//     "active": true, "tag": "Untagged", "layer": 0,
//     "position": [x, y, z],     local position            (default [0, 0, 0])
//     "rotation": [x, y, z],     local Euler angles, degrees (or [x, y, z, w] quaternion)
//     "scale": [x, y, z],        local scale               (default [1, 1, 1])
//     "components": [ { "type": "TypeName", "enabled": false, "fields": { "member": value } } ],
//     "children": [ { ...node... } ] }
// "type" is a component class name, full ("UnityEngine.BoxCollider") or simple ("UpdateUI"),
// searched in every loaded assembly. A component added by [RequireComponent] is reused by a later
// entry of its type. "fields" sets fields (any visibility) or, failing that, settable properties
// (e.g. BoxCollider "size", AudioSource "clip", Camera "depth", Renderer "sharedMaterial").
// Values: numbers, strings, bools; enums by name (or number); Vector2/3/4, Color (r, g, b[, a]),
// Quaternion (Euler x, y, z or x, y, z, w), Rect (x, y, w, h) as arrays; arrays and List<T> as
// JSON arrays; other objects (a [Serializable] class, a struct, or an engine object such as
// Material, RuntimeAnimatorController) as JSON objects of their members, with an optional
// "type": "SubclassName"; a Shader as its name; null.
// References: {"ref": "path"} is the GameObject (or its Transform, or a component of the field's
// type) at path within this prefab ("" or "." = root, "Child/Sub" = descendant by names);
// {"ref": "path", "component": "TypeName"} a named component there; {"asset": "name"} another
// asset of the same folder (bundle or Resources), e.g. a clip or another prefab.
// Engine components keep their state in members of these names: Animation "clip" (default clip)
// and "m_Animations" (array of clips, played by clip name), "playAutomatically"; Animator
// "runtimeAnimatorController" ({"animationClips": [...]}) and "m_Behaviours" ([{"type":
// "AnimatorEvent"}]); AudioSource "clip", "volume", "loop", "playOnAwake"; ParticleSystem "loop",
// "duration", "startDelay", "startLifetime", "playOnAwake"; Renderer "sharedMaterial" ({"shader":
// "Name", "color": [...]}), "sortingOrder"; Camera "depth", "fieldOfView", "cullingMask"...
//
// Example:
//   { "name": "Door", "position": [0, 1, 0],
//     "components": [
//       { "type": "BoxCollider", "fields": { "size": [2, 3, 0.2], "isTrigger": true } },
//       { "type": "Animation", "fields": { "clip": { "asset": "open" } } },
//       { "type": "DoorScript", "fields": { "speed": 2.5, "mode": "Slow", "handle": { "ref": "Handle" },
//                                           "data": { "count": 3, "tags": ["a", "b"] } } } ],
//     "children": [ { "name": "Handle", "position": [0.8, 0, 0] } ] }
//
// Animation clip format (.anim): { "length": 1.0, "frameRate": 30, "wrapMode": "Loop",
//   "events": [ { "time": 0.5, "functionName": "OnHit", "stringParameter": "x",
//                 "floatParameter": 1, "intParameter": 2 } ] }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefab
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        sealed class Context
        {
            public GameObject Root;
            public AssetFolder Folder;
            public string File;
        }

        internal static GameObject Load(string json, string defaultName, AssetFolder folder)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
            {
                var ctx = new Context { Folder = folder, File = defaultName };
                var pending = new List<KeyValuePair<object, JsonElement>>();
                ctx.Root = Node(doc.RootElement, null, defaultName, pending);
                foreach (KeyValuePair<object, JsonElement> p in pending) Populate(p.Key, p.Value, ctx);
                return ctx.Root;
            }
        }

        internal static AnimationClip LoadClip(string json, AssetFolder folder)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
            {
                var clip = new AnimationClip();
                Populate(clip, doc.RootElement, new Context { Folder = folder, File = "clip" });
                clip.events = clip.events.OrderBy(e => e.time).ToArray();
                return clip;
            }
        }

        static GameObject Node(JsonElement el, Transform parent, string defaultName, List<KeyValuePair<object, JsonElement>> pending)
        {
            var go = new GameObject(Str(el, "name") ?? defaultName, false);
            if (el.TryGetProperty("active", out JsonElement a)) go.m_ActiveSelf = a.GetBoolean();
            go.tag = Str(el, "tag") ?? "Untagged";
            if (el.TryGetProperty("layer", out JsonElement l)) go.layer = l.GetInt32();
            Transform t = go.m_Transform;
            if (el.TryGetProperty("position", out JsonElement p)) t.m_LocalPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (el.TryGetProperty("rotation", out JsonElement r)) t.m_LocalRotation = (Quaternion)Convert(r, typeof(Quaternion), null);
            if (el.TryGetProperty("scale", out JsonElement s)) t.m_LocalScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            var required = new List<Component>();
            if (el.TryGetProperty("components", out JsonElement comps))
            {
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = Str(c, "type");
                    Type type = FindType(typeName, typeof(Component));
                    if (type == null)
                    {
                        Debug.LogError("Prefab '" + go.name + "': unknown component type '" + typeName + "'.");
                        continue;
                    }
                    Component comp = type == typeof(Transform) ? t : required.FirstOrDefault(x => x.GetType() == type);
                    if (comp == null)
                    {
                        int before = go.m_Components.Count;
                        comp = go.AddComponent(type);
                        required.AddRange(go.m_Components.Skip(before).Where(x => x != comp));
                    }
                    else required.Remove(comp);
                    if (c.TryGetProperty("enabled", out JsonElement en))
                    {
                        if (comp is Behaviour b) b.m_Enabled = en.GetBoolean();
                        else comp.GetType().GetProperty("enabled")?.SetValue(comp, en.GetBoolean());
                    }
                    if (c.TryGetProperty("fields", out JsonElement fields)) pending.Add(new KeyValuePair<object, JsonElement>(comp, fields));
                }
            }
            if (el.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray()) Node(child, t, "GameObject", pending);
            }
            return go;
        }

        static string Str(JsonElement el, string key) => el.ValueKind == JsonValueKind.Object && el.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        /// <summary>Component (or engine) type by full name, then by simple name; user assemblies first.</summary>
        internal static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                string key = name + "|" + baseType.FullName;
                if (s_Types.TryGetValue(key, out Type cached) && cached != null) return cached;
                Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies()
                    .OrderBy(a => a == typeof(Object).Assembly || a.GetName().Name == "Game" ? 0 : a.GetName().Name.StartsWith("System") || a.GetName().Name.StartsWith("Microsoft") ? 2 : 1).ToArray();
                Type found = asms.Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null && baseType.IsAssignableFrom(t));
                if (found == null)
                {
                    foreach (Assembly asm in asms)
                    {
                        Type[] types;
                        try
                        {
                            types = asm.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types.Where(t => t != null).ToArray();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        found = types.FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t));
                        if (found != null) break;
                    }
                }
                return s_Types[key] = found;
            }
        }

        /// <summary>Sets each JSON member on obj: a field of that name (any visibility), else a settable property.</summary>
        static void Populate(object obj, JsonElement members, Context ctx)
        {
            foreach (JsonProperty m in members.EnumerateObject())
            {
                if (m.Name == "type") continue;
                FieldInfo f = null;
                PropertyInfo p = null;
                for (Type t = obj.GetType(); t != null && f == null && p == null; t = t.BaseType)
                {
                    f = t.GetField(m.Name, Members | BindingFlags.DeclaredOnly);
                    if (f == null) p = t.GetProperty(m.Name, Members | BindingFlags.DeclaredOnly);
                    if (p != null && !p.CanWrite) p = null;
                }
                try
                {
                    if (f != null) f.SetValue(obj, Convert(m.Value, f.FieldType, ctx));
                    else if (p != null) p.SetValue(obj, Convert(m.Value, p.PropertyType, ctx));
                    else Debug.LogError("Prefab '" + ctx.File + "': " + obj.GetType().Name + " has no member '" + m.Name + "'.");
                }
                catch (Exception e) when (!(e is JsonException))
                {
                    Debug.LogError("Prefab '" + ctx.File + "': can't set " + obj.GetType().Name + "." + m.Name + ": " + e.Message);
                }
            }
        }

        static float[] Floats(JsonElement v) => v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();

        static object Convert(JsonElement v, Type t, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            Type nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null) t = nullable;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(char)) return v.GetString()[0];
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                float[] f = Floats(v);
                float F(int i, float d) => i < f.Length ? f[i] : d;
                if (t == typeof(Vector2)) return new Vector2(F(0, 0), F(1, 0));
                if (t == typeof(Vector3)) return new Vector3(F(0, 0), F(1, 0), F(2, 0));
                if (t == typeof(Vector4)) return new Vector4(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
                if (t == typeof(Quaternion)) return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(F(0, 0), F(1, 0), F(2, 0));
                if (t == typeof(Color)) return new Color(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
                if (t == typeof(Color32)) return new Color32((byte)F(0, 0), (byte)F(1, 0), (byte)F(2, 0), (byte)F(3, 255));
                if (t == typeof(Rect)) return new Rect(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                object[] items = v.EnumerateArray().Select(x => Convert(x, et, ctx)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                {
                    if (t.IsArray) list[i] = items[i];
                    else list.Add(items[i]);
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.ValueKind == JsonValueKind.String && t == typeof(Shader)) return Shader.Find(v.GetString());
                if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out JsonElement path)) return Reference(path.GetString(), Str(v, "component"), t, ctx);
                if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out JsonElement asset))
                {
                    Object o = ctx.Folder?.Load(asset.GetString(), t);
                    if (o == null) Debug.LogError("Prefab '" + ctx.File + "': no asset '" + asset.GetString() + "' of type " + t.Name + ".");
                    return o;
                }
            }
            if (v.ValueKind != JsonValueKind.Object) throw new FormatException("can't read " + v.GetRawText() + " as " + t.Name);
            Type actual = Str(v, "type") != null ? FindType(Str(v, "type"), t) ?? t : t;
            object obj = Serializer.Create(actual);
            Serializer.FillDefaults(obj, 0);
            Populate(obj, v, ctx);
            return obj;
        }

        static object Reference(string path, string componentName, Type t, Context ctx)
        {
            Transform target = string.IsNullOrEmpty(path) || path == "." ? ctx.Root.m_Transform : ctx.Root.m_Transform.Find(path);
            if (target == null)
            {
                Debug.LogError("Prefab '" + ctx.File + "': no object at path '" + path + "'.");
                return null;
            }
            if (componentName != null)
            {
                Type ct = FindType(componentName, typeof(Component));
                return ct == null ? null : target.m_GameObject.GetComponent(ct);
            }
            if (t.IsAssignableFrom(typeof(GameObject))) return target.m_GameObject;
            return target.m_GameObject.GetComponent(t);
        }
    }
}
