// Stands in for UnityEngine.Resources and TextAsset: text files, view files (DESIGN.md "Views") and blank art placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            // Paths resolve to loose files under Engine.ResourcesRoot on disk, not to assets built
            // into the player as in Unity.
            string file = Path.Combine(Engine.ResourcesRoot, path), name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                return Cached("text:" + path, () =>
                {
                    // Only .lua, .txt and .bytes files are tried, in that order, so other text
                    // files Unity imports, such as .json, give null here.
                    foreach (var ext in new[] { ".lua", ".txt", ".bytes" })
                        if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { m_Name = name };
                    return null;
                });
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A path with no view file gives a blank GameObject rather than null, unlike
                // Unity, which returns null for a missing prefab.
                var go = (GameObject)Cached("go:" + path, () => File.Exists(file + ".view") ? BuildView(file + ".view", name) : Asset(() => new GameObject(name)));
                if (type == typeof(GameObject)) return go;
                var c = go.GetComponent(type);
                // On such a placeholder a missing concrete component is added, where Unity would
                // give null; a view file that lacks the component gives null.
                if (c == null && !File.Exists(file + ".view") && !type.IsAbstract && !type.IsInterface) c = Asset(() => go.AddComponent(type));
                return c;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Any other concrete Object type gets a fresh blank instance for a missing path
            // instead of Unity's null.
            return Cached(type.FullName + ":" + path, () => { var o = (Object)Activator.CreateInstance(type, true); o.m_Name = name; return o; });
        }

        static Object Cached(string key, Func<Object> load)
        {
            Object o;
            if (s_Cache.TryGetValue(key, out o) && o) return o;
            o = load();
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static T Asset<T>(Func<T> make)
        {
            bool was = Engine.s_BuildingAsset;
            Engine.s_BuildingAsset = true;
            try { return make(); }
            finally { Engine.s_BuildingAsset = was; }
        }

        // One object a line: "path Component Component(Field=value,...)"; '.' is the root, '#' starts a comment.
        static GameObject BuildView(string file, string name)
        {
            // Objects come from a text view file rather than a Unity prefab, and field values are
            // applied only after every line has built its objects, so a value may name an object
            // from a later line.
            return Asset(() =>
            {
                var root = new GameObject(name);
                root.AddComponent<RectTransform>();
                var values = new List<Tuple<Component, string, string, int>>();
                var lines = File.ReadAllLines(file);
                for (int n = 0; n < lines.Length; n++)
                {
                    var line = lines[n].Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    var tokens = Tokenize(line);
                    var go = Ensure(root, tokens[0]);
                    foreach (var token in tokens.Skip(1))
                    {
                        int p = token.IndexOf('(');
                        string typeName = p < 0 ? token : token.Substring(0, p);
                        var type = FindType(typeName);
                        if (type == null) throw new InvalidDataException(file + ":" + (n + 1) + ": no component type " + typeName);
                        var c = go.m_Components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
                        if (p < 0) continue;
                        var args = new List<string>();
                        foreach (var part in token.Substring(p + 1, token.Length - p - 2).Split(','))
                            if (part.Contains("=") || args.Count == 0) args.Add(part); else args[args.Count - 1] += "," + part;
                        foreach (var a in args)
                        {
                            int eq = a.IndexOf('=');
                            if (a.Trim().Length == 0) continue;
                            if (eq < 0) throw new InvalidDataException(file + ":" + (n + 1) + ": expected Field=value in " + token);
                            values.Add(Tuple.Create(c, a.Substring(0, eq).Trim(), a.Substring(eq + 1).Trim(), n + 1));
                        }
                    }
                }
                foreach (var v in values)
                {
                    try { SetMember(v.Item1, v.Item2, v.Item3, root); }
                    catch (Exception e) { throw new InvalidDataException(file + ":" + v.Item4 + ": " + v.Item2 + "=" + v.Item3 + ": " + e.Message, e); }
                }
                return root;
            });
        }

        static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            int depth = 0;
            foreach (char ch in line)
            {
                if (ch == '(') depth++;
                if (ch == ')') depth--;
                if (char.IsWhiteSpace(ch) && depth == 0) { if (sb.Length > 0) tokens.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(ch);
            }
            if (sb.Length > 0) tokens.Add(sb.ToString());
            return tokens;
        }

        static GameObject Ensure(GameObject root, string path)
        {
            var t = root.transform;
            if (path == ".") return root;
            foreach (var part in path.Split('/'))
            {
                var next = t.Find(part);
                if (next == null)
                {
                    var go = new GameObject(part);
                    next = go.AddComponent<RectTransform>();
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t.gameObject;
        }

        // By simple name: the game's own (global) types first, then UnityEngine, UnityEngine.UI, UnityEngine.EventSystems.
        static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            var order = new[] { "", "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems" };
            int best = order.Length;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.Name != name || t.IsNested || !typeof(Component).IsAssignableFrom(t)) continue;
                    int rank = Array.IndexOf(order, t.Namespace ?? "");
                    if (rank >= 0 && rank < best) { best = rank; found = t; }
                }
            }
            if (found != null) s_Types[name] = found;
            return found;
        }

        static void SetMember(Component c, string name, string value, GameObject root)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                var p = f == null ? t.GetProperty(name, all) : null;
                if (f == null && (p == null || p.GetSetMethod(true) == null)) continue;
                var member = (MemberInfo)f ?? p;
                object v = Convert(value, f != null ? f.FieldType : p.PropertyType, root);
                if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
                if (t.Assembly != typeof(Object).Assembly) Engine.ViewSetOf(c).Add(member);
                return;
            }
            throw new MissingMemberException(c.GetType().Name, name);
        }

        static object Convert(string value, Type type, GameObject root)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type, inv);
            var n = typeof(Object).IsAssignableFrom(type) ? null : value.Split(',').Select(s => float.Parse(s, inv)).ToArray();
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var t = value == "." ? root.transform : root.transform.Find(value);
                if (t == null) throw new InvalidDataException("no object " + value);
                if (type == typeof(GameObject)) return t.gameObject;
                return t.GetComponent(type) ?? throw new InvalidDataException(value + " has no " + type.Name);
            }
            if (typeof(Object).IsAssignableFrom(type)) return Load(value, type);
            throw new NotSupportedException("values of type " + type.Name);
        }
    }
}
