// Stand-in for the Unity engine's core API (Object, GameObject, Component, Transform, MonoBehaviour), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = System.Threading.Interlocked.Increment(ref nextId);
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
        // Loading a scene destroys the scene's root objects but these.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            var t = go?.transform;
            while (t != null && t.parent_ != null) t = t.parent_;
            // Given a child, this marks the topmost root of its hierarchy and so keeps the whole
            // tree; Unity keeps only root objects and, for a child, warns and keeps nothing.
            if (t != null) t.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineLoop.AllInScene())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t && !c.destroyed) return t;
            return null;
        }

        internal virtual Object CloneAsset()
        {
            var o = (Object)MemberwiseClone();
            o.id = System.Threading.Interlocked.Increment(ref nextId);
            return o;
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // An original that is not a GameObject gets a shallow member copy, so any list or
            // object it holds is shared with the copy, whereas Unity duplicates the asset's
            // serialized data.
            if (srcGo == null) { var copy = original.CloneAsset(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(srcGo, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) FixFields(c, map);
            clone.name = srcGo.name + "(Clone)";
            clone.transform.SetParent(parent, worldPositionStays);
            if (parent == null) { clone.transform.position = srcGo.transform.position; clone.transform.rotation = srcGo.transform.rotation; }
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag };
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            var st = src.transform; var t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            t.anchorMin_ = st.anchorMin_; t.anchorMax_ = st.anchorMax_; t.sizeDelta_ = st.sizeDelta_; t.pivot_ = st.pivot_;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // Every field of the component is copied, including private fields not marked for
                // serialization, while Unity's copy carries only serialized fields and leaves the
                // rest as a fresh instance has them.
                var copy = (Component)c.CloneAsset();
                copy.destroyed = false;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in st.children.ToList())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parent_ = t; t.children.Add(cc.transform);
            }
            return go;
        }

        // Unity copies serialized fields: references inside the copied tree point to the copies, events lose runtime listeners.
        static void FixFields(object target, Dictionary<object, object> map)
        {
            for (var type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType && f.FieldType != typeof(string) && f.Name != "go")
                        f.SetValue(target, CopyValue(f.GetValue(target), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate || v is Type || depth > 8) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            // A new empty event also drops the listeners set in the Inspector, which Unity keeps
            // on a copy.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var a = (Array)arr.Clone(); map[v] = a;
                if (!arr.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return a;
            }
            var t = v.GetType();
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t); map[v] = l;
                foreach (var e in list) l.Add(CopyValue(e, map, depth + 1));
                return l;
            }
            if (v is IDictionary dict && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var d = (IDictionary)Activator.CreateInstance(t); map[v] = d;
                foreach (DictionaryEntry e in dict) d[e.Key] = CopyValue(e.Value, map, depth + 1);
                return d;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                map[v] = copy;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsValueType) f.SetValue(copy, CopyValue(f.GetValue(copy), map, depth + 1));
                return copy;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // Every object's transform is a RectTransform: no scene says which objects are UI, so any may be asked for one.
        readonly RectTransform tr;
        bool active = true;
        internal bool isAsset, keptOnLoad;

        public string tag { get; set; } = "Untagged";
        public Transform transform => tr;
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            tr = new RectTransform();
            Attach(tr);
            if (inScene) EngineLoop.AddRoot(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) { mb.awoken = mb.started = false; EngineLoop.Register(mb); }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (tr.parent_ == null ? !isAsset : tr.parent_.gameObject.activeInHierarchy);
        /// <summary>
        /// No OnEnable or OnDisable is sent here, though Unity sends them to the object's enabled
        /// behaviours when its active state in the hierarchy changes.
        /// </summary>
        public void SetActive(bool value) => active = value;
        internal void SetActiveRaw(bool value) => active = value;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // A component the object lacks is added and returned whenever its type can be
            // instantiated, where Unity gives null.
            return CanAdd(type) ? AddComponent(type) : null;
        }

        static bool CanAdd(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            if (found.Length == 0) found = GetComponentsInChildren<T>(true); // one the object holds, though inactive, before a blank one is made
            // Even with includeInactive false, an inactive child's component is returned, and when
            // none is found at all GetComponent adds a blank one to this object; Unity gives null
            // in both cases.
            return found.Length > 0 ? found[0] : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(tr, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components)
                if (!c.destroyed && c is T x) result.Add(x);
            foreach (var child in t.children.ToList()) Collect(child, includeInactive, result);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        // Like Unity, only an active object is found and an inactive one gives null, but for a path the first
        // name alone must be active (the rest is found as Transform.Find finds it); no scenes ship, so a path
        // that nobody made at all is created blank.
        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            var parts = path.Split('/');
            var rest = parts.Length > 1 ? path.Substring(parts[0].Length + 1) : null;
            var all = EngineLoop.AllInScene();
            bool seen = false;
            foreach (var g in all)
            {
                if (g.name != parts[0]) continue;
                var hit = rest == null ? g : g.tr.FindExisting(rest);
                if (hit == null) continue;
                if (g.activeInHierarchy) return hit;
                seen = true;
            }
            if (seen) return null;
            var first = all.FirstOrDefault(g => g.name == parts[0] && g.tr.parent_ == null) ?? new GameObject(parts[0]);
            return rest == null ? first : first.tr.Find(rest).gameObject;
        }

        /// <summary>
        /// A tag that was never defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.AllInScene().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override Object CloneAsset() => throw new InvalidOperationException();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // The RectTransform values live here; see GameObject.tr.
        internal Vector2 anchorMin_ = new Vector2(0.5f, 0.5f), anchorMax_ = new Vector2(0.5f, 0.5f), sizeDelta_ = new Vector2(100, 100), pivot_ = new Vector2(0.5f, 0.5f);

        internal Transform() { }

        public Transform parent { get => parent_; set => SetParent(value); }
        public int childCount => children.Count;

        internal Vector3 lossyScale
        {
            get
            {
                var s = localScale;
                for (var p = parent_; p != null; p = p.parent_) s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
                return s;
            }
        }

        public Vector3 position
        {
            get => parent_ == null ? localPosition : parent_.TransformPoint(localPosition);
            set => localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent_ == null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var s = lossyScale;
            return rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + position;
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && (p == this || p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; var wr = rotation;
            if (parent_ != null) parent_.children.Remove(this); else EngineLoop.RemoveRoot(gameObject);
            parent_ = p;
            if (p != null) p.children.Add(this); else if (!gameObject.isAsset) EngineLoop.AddRoot(gameObject);
            if (!worldPositionStays) return;
            position = wp; rotation = wr;
            var ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
        }

        bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parent_) if (t == p) return true;
            return false;
        }

        internal GameObject FindExisting(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t.gameObject;
        }

        // No scenes ship: a child path that is not there is created blank. A trailing '/' names no further child.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var next = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (next == null)
                {
                    next = new GameObject(part, false).transform;
                    next.gameObject.isAsset = gameObject.isAsset;
                    next.parent_ = t; t.children.Add(next);
                }
                t = next;
            }
            return t;
        }

        // Likewise a child index past the end is filled with blank children.
        public Transform GetChild(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            while (children.Count <= index) Find("GameObject (" + children.Count + ")");
            return children[index];
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity reorders it among the scene's root
            // objects.
            if (parent_ == null) return;
            var list = parent_.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        [Obsolete] public void RotateAround(Vector3 axis, float angle) => rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.magnitude > 1e-5f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get => anchorMin_; set => anchorMin_ = value; }
        public Vector2 anchorMax { get => anchorMax_; set => anchorMax_ = value; }
        public Vector2 sizeDelta { get => sizeDelta_; set => sizeDelta_ = value; }
        // With no parent layout to measure, the anchored position is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        // Switched on or off on an active object, a MonoBehaviour is sent OnEnable or OnDisable.
        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (this is MonoBehaviour b && go != null && go.activeInHierarchy) EngineLoop.Send(b, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        // Unity stops by name only the coroutines started by name, and the game starts none that way.
        public void StopCoroutine(string methodName) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }
}
