// Stand-in for the Unity engine, not Unity itself: the engine-side calls a start program needs.
// Scenes and prefabs are builders run in code; frames are stepped one at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<GameObject> s_destroyQueue = new List<GameObject>();
        internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static string s_sceneName;
        internal static string s_sceneToLoad;
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();

        public static void AddScene(string name, Action build) => s_scenes[name] = build;
        public static void AddResource(string name, Object prefab) => s_resources[name] = prefab;
        public static void SetKeys(params KeyCode[] keys) => Input.s_held = new HashSet<KeyCode>(keys);
        public static void DrawGizmos() => Behaviours().ForEach(b => b.Call("OnDrawGizmos"));

        // Sets a field as a scene would, private serialized ones included.
        public static void SetField(Object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        public static GameObject Prefab(Func<GameObject> build)
        {
            var prefab = new GameObject("prefab") { m_build = build };
            s_objects.Remove(prefab);
            return prefab;
        }

        // Start before a behaviour's first frame, then FixedUpdate, the physics step and Update;
        // destroyed objects go and a requested scene loads at the end of the frame.
        public static void Step()
        {
            foreach (var b in Behaviours().Where(b => !b.m_started))
            {
                b.m_started = true;
                b.Call("Start");
            }

            Behaviours().Where(b => b.m_started).ToList().ForEach(b => b.Call("FixedUpdate"));
            Physics.Step();
            Behaviours().Where(b => b.m_started).ToList().ForEach(b => b.Call("Update"));
            Input.s_heldLastFrame = new HashSet<KeyCode>(Input.s_held);

            s_destroyQueue.ForEach(Kill);
            s_destroyQueue.Clear();
            if (s_sceneToLoad != null)
            {
                s_objects.Where(o => o.transform.parent == null && !o.m_keepOnLoad).ToList().ForEach(Kill);
                s_sceneName = s_sceneToLoad;
                s_sceneToLoad = null;
                Console.WriteLine("scene " + s_sceneName);
                Build(s_scenes[s_sceneName]);
            }
        }

        internal static IEnumerable<T> Components<T>() =>
            s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<T>();

        internal static void Send(GameObject go, string method, params object[] args) =>
            go.m_components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(method, args));

        // Awake for every behaviour that the builder made, once it has made them all.
        internal static void Build(Action build)
        {
            var first = s_objects.Count;
            build();
            s_objects.Skip(first).SelectMany(o => o.m_components).OfType<MonoBehaviour>().ToList().ForEach(b => b.Call("Awake"));
        }

        static List<MonoBehaviour> Behaviours() =>
            Components<MonoBehaviour>().Where(b => b.enabled).ToList();

        static void Kill(GameObject go)
        {
            go.transform.SetParent(null);
            foreach (var t in go.GetComponentsInChildren<Transform>())
            {
                s_objects.Remove(t.gameObject);
                t.gameObject.m_destroyed = true;
                t.gameObject.m_components.ForEach(c => c.m_destroyed = true);
            }
        }
    }
}
