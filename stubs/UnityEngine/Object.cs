// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): only what the scripts call. The frame loop and scenes are in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        string nameValue;
        internal bool destroyed;

        public virtual string name { get { return nameValue; } set { nameValue = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) {
            if (obj != null) { Host.pendingDestroy.Add(obj); }
        }
        public static void DestroyImmediate(Object obj) {
            if (obj != null) { obj.destroyNow(); }
        }
        internal virtual void destroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object obj) {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static Object[] FindObjectsOfType(Type type) { return Host.find(type).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Host.find(typeof(T)).Cast<T>().ToArray(); }

        public static GameObject Instantiate(GameObject original) {
            return Instantiate(original, original.transform.position, original.transform.rotation, null);
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            return Instantiate(original, position, rotation, null);
        }
        // Copies the object with its children and components, field by field, then wakes the copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = cloneTree(original, map);
            foreach (var pair in map) {
                copyFields(pair.Key, pair.Value, map);
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.awakeTree();
            return copy;
        }

        static GameObject cloneTree(GameObject original, Dictionary<Object, Object> map) {
            GameObject copy = original.transform is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.layer = original.layer;
            copy.activeSelf = original.activeSelf;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1)) {
                map[c] = copy.attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in original.transform.children) {
                cloneTree(child.gameObject, map).transform.setParentLocal(copy.transform);
            }
            return copy;
        }

        // Unity copies the serialized fields: public ones and [SerializeField] ones.
        internal static IEnumerable<FieldInfo> serializedFields(Type type) {
            for (Type t = type; t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Field types are not checked here, so a public Dictionary or interface field
                    // is copied too, whereas Unity leaves out fields of types its serializer
                    // cannot store.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) {
                        yield return f;
                    }
                }
            }
        }

        static void copyFields(Object source, Object target, Dictionary<Object, Object> map) {
            if (source is GameObject) { return; }
            foreach (FieldInfo f in serializedFields(source.GetType())) {
                f.SetValue(target, remap(f.GetValue(source), map));
            }
        }

        // Lists and arrays are copied, and references into the copied hierarchy point at the copy.
        static object remap(object value, Dictionary<Object, Object> map) {
            if (value is Object o) {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array) {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) { copy.SetValue(remap(array.GetValue(i), map), i); }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) { copy.Add(remap(item, map)); }
                return copy;
            }
            // Any other reference value, such as an instance of a plain serializable class, is
            // shared between original and copy here; Unity's Instantiate gives the copy its own
            // instance of such a class.
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, prefab;
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name) : this(name, new Type[0]) {}

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = (Transform)attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform))) { AddComponent(type); }
        }

        internal bool isPrefab { get { return prefab || (transform.parent != null && transform.parent.gameObject.isPrefab); } }
        internal bool inScene { get { return !destroyed && !isPrefab; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            activeSelf = value;
            awakeTree();
        }

        internal Component attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(r.requiredComponent) == null) { AddComponent(r.requiredComponent); }
            }
            Component c = attach((Component)Activator.CreateInstance(type, true));
            // Unity's serializer never leaves a serialized list or array null.
            foreach (FieldInfo f in serializedFields(type).Where(f => f.GetValue(c) == null)) {
                if (f.FieldType.IsArray) { f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0)); }
                else if (typeof(IList).IsAssignableFrom(f.FieldType)) { f.SetValue(c, Activator.CreateInstance(f.FieldType)); }
            }
            (c as MonoBehaviour)?.awake();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }

        public T[] GetComponentsInChildren<T>() { return componentsInChildren(typeof(T)).Cast<T>().ToArray(); }
        IEnumerable<Component> componentsInChildren(Type type) {
            if (!activeInHierarchy) { return new Component[0]; }
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed)
                .Concat(transform.children.ToList().SelectMany(child => child.gameObject.componentsInChildren(type)));
        }

        // Awake runs once a component's object is active in the scene.
        internal void awakeTree() {
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) { b.awake(); }
        }

        internal override void destroyNow() {
            if (destroyed) { return; }
            foreach (Transform child in transform.children.ToList()) { child.gameObject.destroyNow(); }
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) { b.destroyNow(); }
            transform.setParentLocal(null);
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Host.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        internal override void destroyNow() {
            // Destroying a Transform does nothing in this stub, without a message; Unity also
            // keeps the Transform but logs an error.
            if (destroyed || this is Transform) { return; }
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledValue = true;
        /// <summary>
        /// Setting enabled only stores the flag here; Unity also sends OnEnable or OnDisable to a
        /// script on an active object when the value changes.
        /// </summary>
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void awake() {
            if (!awoken && Host.deferAwake == 0 && gameObject.inScene && gameObject.activeInHierarchy) {
                awoken = true;
                engineAwake();
                call("Awake");
            }
        }

        // What the engine's own base classes do before the script's message.
        internal virtual void engineAwake() {}
        internal virtual void engineUpdate() {}

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Sends a message such as Update to the script, as Unity does, by its name.
        internal void call(string message, params object[] args) {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method)) {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            try {
                method?.Invoke(this, args);
            } catch (TargetInvocationException e) {
                // An exception from the script reaches the caller here, with its original stack
                // trace; Unity logs exceptions thrown from messages and goes on with the frame.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal override void destroyNow() {
            if (destroyed) { return; }
            if (awoken) { call("OnDestroy"); }
            base.destroyNow();
        }
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Quaternion localRotationValue = Quaternion.identity;
        [SerializeField] Vector3 localScaleValue = Vector3.one;
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 position {
            get { return parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.inverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }
        /// <summary>
        /// This is the product of the local scales, axis by axis, with rotation ignored; Unity
        /// derives lossyScale from the world matrix, so under a rotated parent with non-uniform
        /// scale the two differ.
        /// </summary>
        public Vector3 lossyScale {
            get {
                if (parent == null) { return localScale; }
                Vector3 p = parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Matrix4x4 localToWorldMatrix {
            get {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parent == null ? local : parent.localToWorldMatrix * local;
            }
        }

        Vector3 inverseTransformPoint(Vector3 world) {
            Vector3 local = Quaternion.Inverse(rotation) * (world - position), scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        // Setting the parent keeps the world position and rotation.
        public Transform parent { get { return parentValue; } set { SetParent(value); } }

        /// <summary>
        /// Only world position and rotation are kept; unlike Unity, which also adjusts localScale
        /// to keep the world scale, localScale is left as it was.
        /// </summary>
        public void SetParent(Transform newParent) {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            setParentLocal(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void setParentLocal(Transform newParent) {
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
        }

        public Transform root { get { return parent == null ? this : parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only direct children whose name matches exactly are searched; Unity's Find also takes a
        /// path such as "a/b" through descendants.
        /// </summary>
        public Transform Find(string childName) { return children.FirstOrDefault(c => c.name == childName); }
    }

    public class RectTransform : Transform {}
}
