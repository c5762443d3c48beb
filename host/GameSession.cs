// The host: does the part of Unity's player that the engine stand-in leaves out. It builds the first
// scene's objects, runs frames on the engine clock and carries out the commands of DESIGN.md
// (show, click, type, slide, tap, drag, wait, pause, resume, quit). The tests start the game with the
// same Start method.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;

namespace GameHost
{
    public class GameSession
    {
        // A phone's frame (30 per second): the game's motion (the flying dao's bounce) settles as on the device.
        public const float FrameTime = 1f / 30;

        public GameApplication Application { get; private set; }
        bool m_paused;

        /// <summary>Builds the first scene and runs frames until the game plays (or the start gives up).</summary>
        public static GameSession Start(float maxStartSeconds = 30f)
        {
            var session = new GameSession();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            // The idle scene's ground line for flying dao (MainSceneView: four lanes 25 units wide at
            // y -11) spans the 720 px screen's width: half a height of 25/2 * 1280/720 units.
            camera.orthographicSize = 25f / 2 * 1280 / 720;
            new GameObject("XTimer").AddComponent<XTimer>();
            new GameObject("Game").AddComponent<Game>();
            new GameObject("GameAudioManager").AddComponent<GameAudioManager>();
            new GameObject("GameLoading").AddComponent<GameLoading>();
            new GameObject("WindowsRoot").AddComponent<WindowsRoot>();
            session.Application = new GameObject("GameApplication").AddComponent<GameApplication>();
            // The player window has the focus once the first frame ran, and again on each resume.
            Engine.Frame(FrameTime);
            Engine.Broadcast("OnApplicationFocus", true);
            // The store's catalogue (EasyMobile's settings in the player): the charge table's products at its prices.
            foreach (var cfg in Configs<ChargeConfigs, ChargeConfig>.Instance.GetAll())
                EasyMobile.InAppPurchasing.Products.Add(new EasyMobile.IAPProduct(cfg.SID, cfg.SID, cfg.Get<string>("price")));
            for (float t = 0; t < maxStartSeconds && !(Game.Instance != null && Game.Instance.IsRunning); t += FrameTime)
                Engine.Frame(FrameTime);
            session.Wait(1f);
            return session;
        }

        public void Wait(float seconds)
        {
            for (double t = 0; t < seconds - 1e-4; t += FrameTime)
                Engine.Frame((float)Math.Min(FrameTime, seconds - t));
        }

        /// <summary>Carries out one command line; returns what it prints, or null for quit.</summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "show": return Show();
                case "click": return Act(rest, Click);
                case "type": return Act(rest, (t, v) => Set<InputField>(t, f => f.text = v));
                case "slide": return Act(rest, (t, v) => Set<Slider>(t, s => s.value = float.Parse(v, CultureInfo.InvariantCulture)));
                case "tap":
                {
                    var n = Numbers(rest);
                    Application.Tap(n[0], n[1]);
                    Wait(FrameTime);
                    return "";
                }
                case "drag":
                {
                    var n = Numbers(rest);
                    Application.Drag(n[0], n[1], n[2], n[3]);
                    Wait(FrameTime);
                    return "";
                }
                case "wait":
                    // A paused app runs no frames; only its device clock moves on.
                    if (m_paused) Engine.Sleep(float.Parse(rest, CultureInfo.InvariantCulture));
                    else Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "";
                case "pause": Engine.Broadcast("OnApplicationPause", true); m_paused = true; return "";
                case "resume": m_paused = false; Engine.Broadcast("OnApplicationPause", false); Engine.Broadcast("OnApplicationFocus", true); Wait(FrameTime); return "";
                case "quit": Engine.Broadcast("OnApplicationQuit"); return null;
                default: return "unknown command: " + parts[0];
            }
        }

        static float[] Numbers(string s)
        {
            return s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        string Act(string rest, Func<Transform, string, string> act)
        {
            var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "no path given";
            var target = FindPath(parts[0]);
            if (target == null) return "not found: " + parts[0];
            string said = act(target, parts.Length > 1 ? parts[1] : "");
            Wait(FrameTime);
            return said;
        }

        string Click(Transform target, string unused)
        {
            var button = target.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.Invoke();
                return "";
            }
            var handler = target.GetComponent<IPointerClickHandler>();
            if (handler == null) return "no button at " + target.name;
            handler.OnPointerClick(new PointerEventData { position = Vector2.zero });
            return "";
        }

        static string Set<T>(Transform target, Action<T> set) where T : Component
        {
            var c = target.GetComponent<T>();
            if (c == null) return "no " + typeof(T).Name + " at " + target.name;
            set(c);
            return "";
        }

        /// <summary>The open windows, bottom to top.</summary>
        public List<Window> OpenWindows()
        {
            var list = new List<Window>();
            WindowsRoot.TraverseWindows(w => { if (w.gameObject.activeInHierarchy) list.Add(w); return true; }, false);
            return list;
        }

        /// <summary>A path from the top window's root, or a full path from a scene root.</summary>
        public Transform FindPath(string path)
        {
            var windows = OpenWindows();
            for (int i = windows.Count - 1; i >= 0; --i)
            {
                var t = Find(windows[i].transform, path);
                if (t != null && t.gameObject.activeInHierarchy) return t;
                if (i == windows.Count - 1 && t != null) return t;
            }
            string first = path.Split('/')[0];
            foreach (var root in Engine.Roots)
            {
                if (root.name != first) continue;
                var t = path == first ? root.transform : Find(root.transform, path.Substring(first.Length + 1));
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Transform.Find, where a part "Name#N" is the N-th child so named (as show prints it).</summary>
        static Transform Find(Transform t, string path)
        {
            foreach (var part in path.Split('/'))
            {
                int at = part.LastIndexOf('#');
                int n;
                if (at < 1 || !int.TryParse(part.Substring(at + 1), out n)) { n = 1; at = part.Length; }
                string name = part.Substring(0, at);
                t = t.Cast<Transform>().Where(c => c.name == name).Skip(n - 1).FirstOrDefault();
                if (t == null) return null;
            }
            return t;
        }

        static string Name(Transform t)
        {
            int n = t.parent.Cast<Transform>().TakeWhile(c => c != t).Count(c => c.name == t.name);
            return n == 0 ? t.name : t.name + "#" + (n + 1);
        }

        public string Show()
        {
            var sb = new StringBuilder();
            foreach (var w in OpenWindows())
            {
                sb.Append("== ").Append(w.GetType().Name).Append('\n');
                Describe(w.transform, "", sb);
            }
            return sb.ToString();
        }

        static void Describe(Transform t, string path, StringBuilder sb)
        {
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeSelf) continue;
                var canvas = child.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) continue;
                string p = path == "" ? Name(child) : path + "/" + Name(child);
                var text = child.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    sb.Append("  ").Append(p).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
                var slider = child.GetComponent<Slider>();
                if (slider != null)
                    sb.Append("  ").Append(p).Append(" = ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append('\n');
                var image = child.GetComponent<Image>();
                if (image != null && image.type == Image.Type.Filled)
                    sb.Append("  ").Append(p).Append(" = ").Append(image.fillAmount.ToString(CultureInfo.InvariantCulture)).Append('\n');
                if (child.GetComponent<Button>() != null || child.GetComponent<IPointerClickHandler>() != null)
                    sb.Append("  [").Append(p).Append("]\n");
                Describe(child, p, sb);
            }
        }
    }
}
