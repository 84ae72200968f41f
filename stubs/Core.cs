// Stand-in for the Unity engine (not the engine): objects, game objects, components and transforms,
// with the engine's null rules, inspector defaults and Instantiate copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Reference equality only, so a destroyed object does not equal null here, which also
        /// affects List.Contains; Unity's Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object o) => Host.QueueDestroy(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Host.Clone(original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool asset;
        readonly Transform m_Transform;

        /// <summary>
        /// A plain field that takes any int; Unity's layer property accepts only 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Host.RegisterObject(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !asset && ActiveChain;
        internal bool ActiveChain => activeSelfFlag && (m_Transform.parent is null || m_Transform.parent.gameObject.ActiveChain);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            if (!value) Host.Deactivate(this);
            activeSelfFlag = value;
            if (value) Host.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serialization.ApplyInspectorDefaults(c);
            Attach(c);
            Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => m_Transform.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_Transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_Transform.GetComponentsInChildren<T>();
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>()
        {
            foreach (var c in go.components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Itself and its children, active ones only, as the engine's default.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.ActiveChain) return;
            foreach (var c in t.gameObject.components)
                if (c is T x && !c.destroyed) list.Add(x);
            foreach (var child in t.children) Collect(child, list);
        }

        /// <summary>
        /// Walks up from itself with no activity check; Unity's default returns components on
        /// active game objects only.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started, onEnabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Host.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Serialization.ApplyInspectorDefaults(o);
            return o;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (wasActive && !gameObject.activeInHierarchy) Host.Deactivate(gameObject);
            if (!wasActive && gameObject.activeInHierarchy) Host.Activate(gameObject);
        }

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        internal bool IsChildOf(Transform p)
        {
            for (var x = this; x != null; x = x.parentT) if (x == p) return true;
            return false;
        }

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
    }

    /// <summary>
    /// The engine's serialisation as the stand-in needs it: which fields the inspector keeps, the
    /// defaults it gives them, and the copy that Instantiate makes.
    /// </summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (fi.IsPublic || fi.IsDefined(typeof(SerializeField))) list.Add(fi);
                }
            }
            return cache[type] = list.ToArray();
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
            && t.GetConstructor(Type.EmptyTypes) != null;

        internal static void ApplyInspectorDefaults(object o)
        {
            foreach (var fi in Fields(o.GetType()))
            {
                if (fi.GetValue(o) != null) continue;
                Type t = fi.FieldType;
                if (t == typeof(string)) fi.SetValue(o, "");
                else if (t.IsArray) fi.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) fi.SetValue(o, Activator.CreateInstance(t));
                else if (IsSerializableClass(t)) { var v = Activator.CreateInstance(t); ApplyInspectorDefaults(v); fi.SetValue(o, v); }
            }
        }

        static readonly object Skip = new object();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var fi in Fields(from.GetType()))
            {
                object v = Copy(fi.GetValue(from), fi.FieldType, map);
                if (v != Skip) fi.SetValue(to, v);
            }
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type vt = v.GetType();
            if (vt.IsValueType || vt == typeof(string)) return v;
            if (vt.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), vt.GetElementType(), map), i);
                return n;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) n.Add(Copy(e, vt.GetGenericArguments()[0], map));
                return n;
            }
            if (IsSerializableClass(vt))
            {
                var n = Activator.CreateInstance(vt);
                CopyFields(v, n, map);
                return n;
            }
            return Skip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// Header and Space drop their arguments here; Unity's attributes keep them in header and
    /// height fields for the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; }
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}
