// A plain stand-in for Unity's object model (UnityEngine is not rebuilt): objects, game objects,
// components, transforms and behaviours, with the members the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            // Only a game object can be passed here; Unity's Destroy also takes a single component
            // or asset and an optional delay.
            Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Clones the hierarchy with its components; references into the original hierarchy point at
        /// the clone's counterparts.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            // Unlike Unity, the clone keeps the original's name, without the "(Clone)" suffix
            // Unity appends.
            var map = new Dictionary<Object, Object>();
            var clone = CloneObjects(original, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }
            Host.Refresh(clone);
            return clone;
        }

        private static GameObject CloneObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            go.activeSelf = original.activeSelf;
            go.transform.SetParent(parent);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var component in original.components)
            {
                if (!(component is Transform))
                {
                    map[component] = go.Attach((Component)Activator.CreateInstance(component.GetType()));
                }
            }
            foreach (var child in original.transform.children)
            {
                CloneObjects(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    field.SetValue(target, CloneValue(field.GetValue(source), map));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var counterpart) ? counterpart : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CloneValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            // Values that are neither Unity objects, arrays nor generic lists come back as the
            // same reference, so a clone shares nested class instances with its original, where
            // Unity's serialization gives it its own copy of a serializable class.
            return value;
        }

        /// <summary>
        /// Components on active objects of the loaded scenes, disabled components included.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            var found = new List<T>();
            foreach (var go in Host.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var component in go.components)
                    {
                        if (component is T t)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>()
        {
            var found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
            }
            go.dontDestroyOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;
        internal bool dontDestroyOnLoad;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Host.Refresh(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = (T)Attach(new T());
            Host.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>
        /// Calls the named method, private too, on every behaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Host.Call(behaviour, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// This object first, then its active children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(gameObject, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            foreach (var component in go.components)
            {
                if (component is T t)
                {
                    found.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, found);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            // Unity's SetParent keeps the world position by default; this keeps the local
            // position, rotation and scale instead, so the world placement changes with the new
            // parent.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (newParent != null && !newParent.gameObject.inScene)
            {
                Host.RemoveFromScene(gameObject);
            }
        }

        private Vector3 lossyScale
        {
            get { return parent == null ? localScale : Scale(parent.lossyScale, localScale); }
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * Scale(parent.lossyScale, localPosition); }
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                var unrotated = Quaternion.Euler(0, 0, -parent.rotation.z) * (value - parent.position);
                var scale = parent.lossyScale;
                localPosition = new Vector3(unrotated.x / scale.x, unrotated.y / scale.y, unrotated.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : Quaternion.Euler(0, 0, parent.rotation.z + localRotation.z); }
            set { localRotation = Quaternion.Euler(0, 0, value.z - (parent == null ? 0 : parent.rotation.z)); }
        }

        public void Rotate(Vector3 eulers)
        {
            // Only the z angle is added; Unity's Rotate also turns about x and y.
            localRotation.z += eulers.z;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Host.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        /// <summary>
        /// Unity's log, not the screen: it goes to standard error.
        /// </summary>
        public static void print(object message)
        {
            Console.Error.WriteLine(message);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine handle.
            Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
