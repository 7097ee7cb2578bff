// Stand-in for the Unity engine (UnityEngine): a plain engine that lets the game's scripts run without
// Unity. Only the members that src/ and example/ call. Objects live in one scene at a time; the frame
// loop itself is in Engine.cs. There is no renderer, no physics beyond 2D trigger circles, no audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity: a destroyed object compares equal to null and reads as false.
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original); }
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // The root of the hierarchy is kept even when obj sits under a parent; Unity keeps
            // only root objects and only warns when it is given a child.
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly List<IDisposable> onDestroy = new List<IDisposable>();
        [NonSerialized] internal bool activeSelfValue = true, keep, prefab;
        public int layer;
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            // Every object here gets a RectTransform as its first component, which transform casts
            // back; Unity's new GameObject gets a plain Transform.
            AddComponent<RectTransform>();
            Engine.Register(this);
        }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            // Turning an object off runs nothing here, while Unity calls OnDisable on its active
            // components.
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is Transform == false) Engine.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            // The name is matched as a whole, so a name with '/' is not read as a path the way
            // Unity reads it.
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName)
        {
            if (!Engine.Send(this, methodName, null)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it calls no OnEnable or OnDisable, while Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return Engine.StartCoroutine(this, methodName, (IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentValue; } }
        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            // Only the world position is kept; Unity with worldPositionStays also sets the local
            // scale and rotation so the world ones stay, and this transform has no rotation at
            // all.
            if (worldPositionStays) position = world;
            Engine.AwakeTree(gameObject);
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }
        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
            set
            {
                if (parentValue == null) { localPosition = value; return; }
                Vector3 s = parentValue.lossyScale, d = value - parentValue.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>A UI transform: the rect is sizeDelta around the position (the pivot is the centre).</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            // There are no anchors, so this is just localPosition's x and y; Unity measures
            // anchoredPosition from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        internal bool Contains(Vector2 screenPoint)
        {
            Vector3 s = lossyScale, p = position;
            return Math.Abs(screenPoint.x - p.x) <= Math.Abs(sizeDelta.x * s.x) / 2 && Math.Abs(screenPoint.y - p.y) <= Math.Abs(sizeDelta.y * s.y) / 2;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color Lerp(Color x, Color y, float t)
        {
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
        public static implicit operator Color32(Color c)
        {
            return new Color32(To255(c.r), To255(c.g), To255(c.b), To255(c.a));
        }
        static byte To255(float f) { return (byte)Math.Round(Mathf.Clamp(f, 0, 1) * 255); }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    // Yield instructions for coroutines.
    public class YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal float resumeAt;
        internal bool endOfFrame, done;
        internal long yieldedFrame;
    }

    /// <summary>Kept in prefs.txt in the data folder, one "key=value" a line, written at each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.dataPath, "prefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(loadedFrom))
                        foreach (string line in File.ReadAllLines(loadedFrom))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                        }
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.dataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(loadedFrom, lines);
        }

        internal static void Forget() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        /// <summary>
        /// Prefs are untyped text here, so GetInt also reads a key saved by SetString or SetFloat
        /// when the text parses as a whole number; Unity keeps each key's type and gives the
        /// default for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int i;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            float f;
            return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

    /// <summary>The settings come from environment variables that the README names.</summary>
    public static class Application
    {
        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        public static string dataPath { get { return Path.GetFullPath(Setting("FARM_DATA", "farmdata")); } }
        /// <summary>The writable folder for saves; here the same data folder.</summary>
        public static string persistentDataPath { get { return dataPath; } }
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability
        {
            get { return Setting("FARM_NETWORK", "on") == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        public static SystemLanguage systemLanguage
        {
            get { return Setting("FARM_LANGUAGE", "English").StartsWith("Chinese") ? SystemLanguage.ChineseSimplified : SystemLanguage.English; }
        }
        internal static string deviceModel { get { return Setting("FARM_DEVICE", "PC"); } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Application.deviceModel; } }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { None, Space, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>One touch at most; the mouse mirrors it. The host sets the touch and keys for the next frame.</summary>
    public static class Input
    {
        static bool touching;
        static Touch touch;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return touching ? 1 : 0; } }
        public static Touch[] touches { get { return touching ? new[] { touch } : new Touch[0]; } }
        public static Vector3 mousePosition { get { return touch.position; } }
        /// <summary>
        /// The button number is ignored, so every button reads as the one touch; Unity tells
        /// buttons 0, 1 and 2 apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return touching && touch.phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return touching && touch.phase == TouchPhase.Ended; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>Host: the touch that the next frame sees.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            touching = true;
            touch = new Touch { phase = phase, position = position };
        }
        /// <summary>Host: a key that is down in the next frame only.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) touching = false;
            else if (touching) touch.phase = TouchPhase.Stationary;
        }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;
        /// <summary>
        /// When no camera is alive this makes a new one named Main Camera; Unity returns null when
        /// no camera is tagged MainCamera.
        /// </summary>
        public static Camera main { get { return mainCamera ? mainCamera : (mainCamera = new GameObject("Main Camera").AddComponent<Camera>()); } }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 s = rect.lossyScale, p = rect.position;
            // The camera is ignored and the answer is always true; Unity returns false when the
            // point cannot be projected onto the rect's plane. A zero scale on an axis gives an
            // infinite or NaN coordinate here.
            localPoint = new Vector2((screenPoint.x - p.x) / s.x, (screenPoint.y - p.y) / s.y);
            return true;
        }
    }

    /// <summary>There is no renderer: the screenshot is a blank 1×1 PNG in the data folder.</summary>
    public static class ScreenCapture
    {
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllBytes(Path.Combine(Application.dataPath, filename), Convert.FromBase64String(BlankPng));
            Debug.Log("Screenshot saved: " + Path.Combine(Application.dataPath, filename));
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    /// <summary>No audio: a played clip is only remembered.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] public AudioClip lastPlayed;
        public void PlayOneShot(AudioClip c) { lastPlayed = c; }
    }

    /// <summary>A circle of radius (times the x scale) around the transform's position. The frame
    /// loop calls OnTriggerEnter2D on both objects when two active colliders start to overlap.</summary>
    public class Collider2D : Behaviour
    {
        public float radius = 30;
        internal float WorldRadius { get { return Math.Abs(radius * transform.lossyScale.x); } }
    }
}
