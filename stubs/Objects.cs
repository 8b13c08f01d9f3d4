// Stand-in for the Unity engine, not Unity itself: objects, components, the transform hierarchy,
// prefabs and resources, as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_destroyed;

        // A destroyed object is false and equals null, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // A prefab is built afresh by its builder, then woken.
        public static GameObject Instantiate(GameObject original)
        {
            GameObject go = null;
            Engine.Build(() => go = original.m_build());
            return go;
        }

        public static void Destroy(GameObject go) => Engine.s_destroyQueue.Add(go);
        public static void DontDestroyOnLoad(GameObject go) => go.m_keepOnLoad = true;
        public static T FindObjectOfType<T>() => Engine.Components<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => Engine.Components<T>().ToArray();
    }

    public class GameObject : Object
    {
        public int layer;
        internal List<Component> m_components = new List<Component>();
        internal Func<GameObject> m_build;
        internal bool m_keepOnLoad;
        bool m_active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_active = value;
            // Unity also calls OnEnable or OnDisable on the object's behaviours; this stub only
            // prints the change and shows texts.
            Console.WriteLine(name + (value ? " shown" : " hidden"));
            if (value)
                GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => t.text != null).ToList().ForEach(t => t.Show());
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake inside AddComponent on an active object; here Awake waits for
            // Engine.Build, so the builders' field values are already set when it runs.
            var c = new T { gameObject = this };
            m_components.Add(c);
            return c;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are included here; Unity's GetComponentsInChildren leaves them out
        /// unless asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            m_components.OfType<T>().Concat(transform.m_children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        public T GetComponentInParent<T>() =>
            GetComponent<T>() ?? (transform.parent == null ? default : transform.parent.gameObject.GetComponentInParent<T>());
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        // Lifecycle methods are found by name, private ones included, as Unity finds them.
        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    // Position and rotation are world values, kept as values relative to the parent.
    public class Transform : Component
    {
        internal List<Transform> m_children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class Resources
    {
        /// <summary>
        /// A path with no resource throws KeyNotFoundException here; Unity's Resources.Load returns
        /// null.
        /// </summary>
        public static Object Load(string path) => Engine.s_resources[path];
    }
}
