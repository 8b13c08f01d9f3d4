// Stand-in for the Unity engine, not Unity itself: time, keys, sound, animation, camera, gizmos,
// saved preferences, scenes and text. Its screen and speakers are the console; a text shows
// while its object is active.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// A plain field that stays at 0.02 unless set by hand, whereas Unity's deltaTime is
        /// read-only and measured each frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    public enum KeyCode
    {
        Space, A, D, S, W
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_heldLastFrame = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_held.Contains(key) && !s_heldLastFrame.Contains(key);
    }

    // No animation is played: parameters are taken and dropped.
    public class Animator : Behaviour
    {
        public void SetFloat(string name, float value) { }
        public void SetTrigger(string name) { }
        public void SetLayerWeight(int layer, float weight) { }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound " + clip.name);
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys;
        }

        // Linear between keys, held at the ends.
        public float Evaluate(float t)
        {
            // Unity eases between keys along their tangents; this stub ignores tangents, so values
            // between keys differ from Unity's.
            var i = Array.FindIndex(m_keys, k => k.time > t);
            if (i <= 0)
                return m_keys[i < 0 ? m_keys.Length - 1 : 0].value;
            var a = m_keys[i - 1];
            var b = m_keys[i];
            return Mathf.Lerp(a.value, b.value, (t - a.time) / (b.time - a.time));
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        /// <summary>
        /// isPlaying never turns false here, whereas Unity clears it once the system has stopped.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine("gizmo line " + from + " " + to);
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine("gizmo sphere " + center + " " + radius);
    }

    // Kept in a file, PLAYERPREFS in the environment or playerprefs.txt, so that they survive a
    // restart of the program.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_prefs;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";

        static Dictionary<string, int> Prefs => s_prefs ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void Save() => File.WriteAllLines(Path, Prefs.Select(p => p.Key + "=" + p.Value));
        public static void DeleteAll() => s_prefs = new Dictionary<string, int>();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.s_sceneToLoad = name;
        public static Scene GetActiveScene() => new Scene { name = Engine.s_sceneName };
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        string m_text;

        public string text
        {
            get => m_text;
            set
            {
                var changed = value != m_text;
                m_text = value;
                if (changed && gameObject.activeInHierarchy)
                    Show();
            }
        }

        internal void Show() => Console.WriteLine(gameObject.name + ": " + m_text);
    }
}
