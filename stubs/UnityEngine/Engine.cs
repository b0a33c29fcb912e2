// Stand-in for the Unity engine's player loop and its static services (Time, Application, Debug,
// Input, Camera, SceneManager, Resources, coroutines). Engine holds what the host example needs:
// a frame step, an input, marking a prefab and the builder of named scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal static double time;
        static bool loading;
        static string nextScene;
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static bool quit;

        /// <summary>Builds the objects of the named scene; an unknown name leaves the scene empty.</summary>
        public static Action<string> SceneBuilder;
        internal static string ActiveScene = "";

        /// <summary>Starts over: time from 0, then loads the named scene (which destroys the old one).</summary>
        public static void Begin(string sceneName)
        {
            time = 0;
            Time.timeScale = 1;
            Application.targetFrameRate = -1;
            quit = false;
            Run(() => SceneManager.LoadScene(sceneName));
        }

        public static void MarkPrefab(GameObject go)
        {
            go.prefab = true;
            Scene.Remove(go);
            foreach (var child in go.transform.children) MarkPrefab(child.gameObject);
        }

        /// <summary>One frame: Start, Update, coroutines, animators and tweens, then the end of the frame.</summary>
        public static void Step()
        {
            Time.deltaTime = Time.timeScale / Rate;
            time += Time.deltaTime;
            frame++;
            foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in Live()) if (b.started) Call(b, "Update");
            foreach (var c in coroutines.ToList()) c.Step();
            foreach (var a in FindAll<Animator>()) a.Tick();
            DG.Tweening.Tween.TickAll();
            EndOfFrame();
        }

        public static void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * Rate) && !quit; i++) Step();
        }

        static int Rate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        /// <summary>Runs an input handler (a button's call) inside a frame, then ends that frame.</summary>
        public static void Run(Action handler)
        {
            Guard(handler);
            EndOfFrame();
        }

        // As in Unity, an exception in a script's callback is logged and the frame goes on.
        internal static void Guard(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Debug.Log("exception: " + (e is TargetInvocationException ? e.InnerException : e).Message); }
        }

        /// <summary>A mouse press and release at a world point: the nearest collider under it gets both.</summary>
        public static void Click(float x, float y)
        {
            UnityEngine.Input.mousePosition = new Vector3(x, y, 0);
            var from = new Vector3(x, y, Camera.main ? Camera.main.transform.position.z : -10);
            if (!Physics.Raycast(from, Vector3.forward, out var hit, 1000, ~(1 << 2))) return;
            Run(() => hit.collider.gameObject.Message("OnMouseDown"));
            Run(() => hit.collider.gameObject.Message("OnMouseUp"));
        }

        /// <summary>True once Application.Quit was called.</summary>
        public static bool Quit => quit;

        // Checked again as each is reached, since a callback may disable or deactivate a later one.
        internal static IEnumerable<T> FindAll<T>() where T : Behaviour =>
            Object.FindObjectsOfType<T>().Where(b => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy);

        static IEnumerable<MonoBehaviour> Live() => FindAll<MonoBehaviour>();

        internal static void Call(MonoBehaviour b, string method, object arg = null)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, arg == null ? Type.EmptyTypes : new[] { arg.GetType() }, null);
            if (m != null) Guard(() => m.Invoke(b, arg == null ? null : new[] { arg }));
        }

        internal static void Awaken(GameObject go)
        {
            if (loading || go.prefab || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (var child in go.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void Destroy(Object obj, float t) => doomed.Add((obj, time + t));

        static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component c && !(obj is Transform)) c.gameObject.components.Remove(c);
            if (!(obj is GameObject go)) return;
            Scene.Remove(go);
            foreach (var part in go.components) part.destroyed = true;
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            go.transform.SetParent(null, false);
        }

        static void EndOfFrame()
        {
            foreach (var d in doomed.Where(d => d.at <= time + 1e-6).ToList())
            {
                doomed.Remove(d);
                Kill(d.obj);
            }
            if (nextScene == null) return;
            var name = nextScene;
            nextScene = null;
            foreach (var go in Scene.ToList()) Kill(go);
            doomed.Clear();
            ActiveScene = name;
            loading = true;
            try { SceneBuilder?.Invoke(name); }
            finally { loading = false; }
            foreach (var go in Scene.ToList()) if (go.transform.parent == null) Awaken(go);
        }

        internal static void LoadScene(string name) => nextScene = name;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void Stop(Coroutine c) => coroutines.Remove(c);
    }

    public class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        double resumeAt = double.MinValue;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { Engine.Stop(this); return; }
            if (Engine.frame == steppedFrame || Engine.time < resumeAt - 1e-6) return;
            steppedFrame = Engine.frame;
            bool more = false;
            Engine.Guard(() => more = routine.MoveNext());
            if (!more) { Engine.Stop(this); return; }
            resumeAt = routine.Current is WaitForSeconds w ? Engine.time + w.seconds : double.MinValue;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Debug.Log("url: " + url);
        public static void Quit() { Debug.Log("quit"); Engine.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        // Lines are drawn only in the editor's scene view, which is not here.
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Gizmos
    {
        // Gizmos are drawn only in the editor's scene view, which is not here.
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
        // The host's screen is the world's x-y plane, one unit a pixel.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Host: puts an asset under a Resources path.</summary>
        public static void Put(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var a) ? a as T : null;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        /// <summary>Loads at the end of the frame: the old scene's objects are destroyed, the host builds the new one.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
