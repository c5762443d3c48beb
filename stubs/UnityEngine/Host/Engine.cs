// The host's side of the Unity stand-in (what Unity's player loop does): frames, the scene, messages. Not used by the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Host
{
    public static class Engine
    {
        internal static bool s_BuildingAsset, s_QuitRequested;
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<Object> s_ToDestroy = new List<Object>();
        internal static double s_Time, s_RealTime;
        internal static float s_Delta, s_UnscaledDelta;
        internal static int s_Frame;
        internal static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_KeysNext = new HashSet<KeyCode>();
        internal static HashSet<int> s_MouseUp = new HashSet<int>(), s_MouseNext = new HashSet<int>();
        static ConditionalWeakTable<Object, HashSet<MemberInfo>> s_ViewSets = new ConditionalWeakTable<Object, HashSet<MemberInfo>>();
        static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static TextWriter Log { get; set; } = Console.Error;
        public static int AppVersionCode { get; set; }
        public static string Clipboard { get; set; }
        public static int ScreenWidth { get; set; } = 720;
        public static int ScreenHeight { get; set; } = 1280;
        public static bool QuitRequested { get { return s_QuitRequested; } }

        // Live scene roots in creation order.
        public static IEnumerable<GameObject> Roots
        {
            get { return s_Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null).ToArray(); }
        }

        // Input for the next frame.
        public static void PressKey(KeyCode key) { s_KeysNext.Add(key); }
        public static void ReleaseMouse(int button) { s_MouseNext.Add(button); }

        // One frame of Unity's player loop.
        public static void Frame(float deltaSeconds)
        {
            s_UnscaledDelta = deltaSeconds;
            // deltaSeconds is taken whole here; Unity caps Time.deltaTime at
            // Time.maximumDeltaTime.
            s_Delta = deltaSeconds * Time.timeScale;
            s_Time += s_Delta;
            s_RealTime += deltaSeconds;
            s_Frame++;
            var t = s_KeysDown; s_KeysDown = s_KeysNext; s_KeysNext = t; s_KeysNext.Clear();
            var m = s_MouseUp; s_MouseUp = s_MouseNext; s_MouseNext = m; s_MouseNext.Clear();

            foreach (var mb in s_Behaviours.ToArray())
                if (Live(mb) && !mb.m_Started)
                {
                    mb.m_Started = true;
                    if (Send(mb, "Start") is IEnumerator co) mb.StartCoroutine(co);
                }
            // No FixedUpdate is sent in this loop, while Unity's player loop calls it at fixed
            // time steps before Update.
            foreach (var mb in s_Behaviours.ToArray()) if (Live(mb) && mb.m_Started) Send(mb, "Update");
            foreach (var mb in s_Behaviours.ToArray())
            {
                foreach (var co in mb.m_Coroutines.ToArray()) if (!co.m_Done && !mb.m_Destroyed && co.Ready()) co.Step();
                if (mb.m_Invokes.Count == 0) continue;
                foreach (var inv in mb.m_Invokes.ToArray())
                    if (inv.Value <= Time.time && !mb.m_Destroyed && mb.m_Invokes.Remove(inv)) Send(mb, inv.Key);
            }
            foreach (var mb in s_Behaviours.ToArray()) if (Live(mb) && mb.m_Started) Send(mb, "LateUpdate");
            while (s_ToDestroy.Count > 0)
            {
                var list = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_KeysDown.Clear(); s_MouseUp.Clear();
        }

        // Time passing while the player loop is stopped (the app paused): the device's clock and
        // realtimeSinceStartup move on, no frame runs.
        public static void Sleep(float seconds) { s_RealTime += seconds; }

        // Sends a message (e.g. "OnApplicationPause", true) to every live MonoBehaviour that has it.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Send(mb, message, args);
        }

        // Destroys everything and clears caches and the clock (for tests).
        public static void Reset()
        {
            foreach (var g in Roots) DestroyNow(g);
            s_Objects.Clear(); s_Behaviours.Clear(); s_ToDestroy.Clear();
            s_Time = s_RealTime = 0; s_Delta = s_UnscaledDelta = 0; s_Frame = 0;
            Time.timeScale = 1; s_QuitRequested = false;
            s_KeysDown.Clear(); s_KeysNext.Clear(); s_MouseUp.Clear(); s_MouseNext.Clear();
            Resources.s_Cache.Clear();
            s_ViewSets = new ConditionalWeakTable<Object, HashSet<MemberInfo>>();
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;
        }

        // Calls a Unity message by name (any access level, base classes too); exceptions are logged as Unity does.
        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var type = mb.GetType();
            int n = args == null ? 0 : args.Length;
            string key = type.FullName + ":" + name + ":" + n;
            MethodInfo method;
            lock (s_Methods)
                if (!s_Methods.TryGetValue(key, out method))
                {
                    for (var t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == n && !mi.IsGenericMethod);
                    s_Methods[key] = method;
                }
            if (method == null) return n > 0 ? Send(mb, name) : null;
            try { return method.Invoke(mb, n == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Send(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        // Awake for a freshly instantiated tree, once all of it is copied.
        internal static void Wake(GameObject go)
        {
            if (go.activeInHierarchy) ActiveChanged(go, true);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.m_InScene || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (active)
                {
                    if (!mb.m_Awoken) Awake(mb);
                    else if (mb.m_Enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Send(mb, "OnEnable"); }
                }
                else
                {
                    if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Send(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                }
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.gameObject.m_Active) ActiveChanged(ch.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_GameObject.m_InScene || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Send(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.m_EnableCalled) { mb.m_EnableCalled = false; Send(mb, "OnDisable"); }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                foreach (var ch in go.transform.m_Children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Send(mb, "OnDisable"); }
                if (mb.m_Awoken) Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.m_Destroyed = true;
        }

        // Members a view file set on an object; Instantiate copies them like serialized fields.
        internal static HashSet<MemberInfo> ViewSet(Object o)
        {
            HashSet<MemberInfo> set;
            return s_ViewSets.TryGetValue(o, out set) ? set : null;
        }
        internal static HashSet<MemberInfo> ViewSetOf(Object o) { return s_ViewSets.GetValue(o, k => new HashSet<MemberInfo>()); }
    }
}
