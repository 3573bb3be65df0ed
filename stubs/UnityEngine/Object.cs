// Stand-in for the Unity engine (UnityEngine): the object model -- Object with Unity's null
// semantics (a destroyed object equals null and tests false), GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject. Life-cycle calls are made by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
        string m_Name = "";
        internal volatile bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => (other == null || other is Object) && Compare(this, (Object)other);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Compare(Object a, Object b)
        {
            if (a is null) return b is null || b.m_Destroyed;
            if (b is null) return a.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Compare(a, b);
        public static bool operator !=(Object a, Object b) => !Compare(a, b);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;

        /// <summary>Destroys at the end of the current frame (Engine.Step), or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

        public static Object Instantiate(Object original) => Serializer.Instantiate(original, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Instantiate(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serializer.Instantiate(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }


        /// <summary>Scene objects only (no loaded templates), on active GameObjects.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in Engine.SceneSnapshot())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c)) list.Add(c);
                }
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        internal bool m_KeepOnLoad;

        /// <summary>
        /// The tag accepts any string here, unlike Unity, where setting a tag that is not defined
        /// in the project's tag list raises an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which only accepts layers 0 to 31 and reports an
        /// error for values outside that range.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object", true)
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        /// <summary>inScene false makes a template (loaded prefab or Instantiate's copy before placing).</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_InScene = inScene;
            if (inScene) Engine.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, before);
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined simply gives false,
        /// unlike Unity, which reports an error for a tag missing from the project's tag list.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Self first, then descendants depth first; inactive objects only with includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (Component c in go.m_Components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, list, includeInactive);
            }
        }

        /// <summary>Self first, then the parents.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name (any visibility, 0 or 1 parameter) on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.SendMessage(this, methodName, value, options);
        }


        /// <summary>First active scene object with that name; "a/b" is a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                foreach (GameObject root in Engine.SceneSnapshot())
                {
                    if (root.m_Destroyed || root.m_Transform.m_Parent != null || root.name != first) continue;
                    Transform found = cut < 0 ? root.m_Transform : root.m_Transform.Find(path.Substring(cut + 1));
                    if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneSnapshot())
            {
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject == null ? null : m_GameObject.m_Transform;

        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        /// <summary>Life-cycle hook of the built-in components ("Awake", "OnEnable", "OnDisable").</summary>
        internal virtual void OnEngine(string message)
        {
        }

        /// <summary>Called on Instantiate's copy after its fields were copied from source.</summary>
        internal virtual void OnCopied(Component source)
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.m_InScene && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; Engine.Step resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T obj = (T)Serializer.Create(typeof(T));
            Serializer.FillDefaults(obj, 0);
            return obj;
        }
    }
}
