// Stand-in for the Unity engine (not the engine): input as state the host sets, time, screen,
// application, cameras, scenes, JSON, logging and the plain data types (art, sound, lights).
using System;
using System.Collections.Generic;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKeyDown => down.Count > 0;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static Touch[] touches => touchList;
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
    }

    public static class Time
    {
        /// <summary>
        /// Both times are fixed at 0.02 s, while Unity's deltaTime changes from frame to frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720, while Unity reports the actual window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
        static string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-persistent");
        /// <summary>As in the engine, the folder always exists when read.</summary>
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }
        public static void Quit()
        {
            Host.SendAll("OnApplicationQuit");
            Host.HasQuit = true;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                // This returns the first enabled camera on an active object, whereas Unity picks
                // the camera by its MainCamera tag.
                foreach (var go in Host.Objects())
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float Tan => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            Transform t = transform;
            if (orthographic)
                return new Ray(t.position + t.right * (nx * orthographicSize * Aspect) + t.up * (ny * orthographicSize), t.forward);
            return new Ray(t.position, t.forward + t.right * (nx * Tan * Aspect) + t.up * (ny * Tan));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float nx, ny;
            if (orthographic) { nx = l.x / (orthographicSize * Aspect); ny = l.y / orthographicSize; }
            else { float z = Math.Max(l.z, 1e-4f); nx = l.x / (z * Tan * Aspect); ny = l.y / (z * Tan); }
            return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, l.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Both drawing calls do nothing in this stub.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor;
    }

    /// <summary>Public fields only, as the engine's JSON does.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Only public fields are written and read, while Unity's JsonUtility also handles private
        /// fields marked with SerializeField.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { for (int i = info.Properties.Count - 1; i >= 0; i--) if (info.Properties[i].AttributeProvider is System.Reflection.PropertyInfo) info.Properties.RemoveAt(i); } }
            },
        };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    // Plain data: blank placeholder art and sound.
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Mesh : Object { }
    public class TerrainData : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        /// <summary>Per-renderer copies, made on first use as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) { m_Materials = Array.ConvertAll(m_Materials, m => m == null ? null : new Material(m)); instanced = true; }
                return m_Materials;
            }
            set { m_Materials = value; instanced = true; }
        }
        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Terrain : Component { public TerrainData terrainData; }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
        public float shadowStrength = 1;
        public LightShadows shadows = LightShadows.Soft;
    }

    public class Animator : Behaviour
    {
        internal string state;
        /// <summary>
        /// This only records the state name; the duration, layer and offset are ignored, and no
        /// blending takes place.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
            => state = stateName;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Canvas : Behaviour { }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// Nothing is played and volume is ignored; the call is only reported through Host.Sound.
        /// </summary>
        public void Play() => Host.Sound("play " + (clip ? clip.name : "(none)"));
        public void Stop() => Host.Sound("stop");
        public void PlayOneShot(AudioClip clip, float volumeScale) => Host.Sound("one-shot " + (clip ? clip.name : "(none)"));
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// This always reports success, even for a name Unity would refuse as not exposed, and
        /// GetFloat finds only names that were set earlier.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject() => Host.PointerOverGUI;
        /// <summary>
        /// The pointer id is ignored, and both overloads read the same single host flag.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverGUI;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}

namespace UnityEngine.Networking
{
    // Only needs to exist: the game's files import the namespace and use nothing from it.
    internal static class NetworkingNamespace { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Button : MonoBehaviour { }
}
