// Stands in for SLua's LuaState and LoaderDelegate: runs Lua text on a MoonSharp Script and hands results back
// as SLua does (double, string, bool, null, LuaTable, LuaFunction). doFile and require read through loaderDelegate.
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace SLua
{
    public delegate byte[] LoaderDelegate(string fn, ref string absoluteFn);

    public class LuaState
    {
        internal readonly Script script;

        public LoaderDelegate loaderDelegate { get; set; }

        public LuaState()
        {
            // MoonSharp sees the UnityEngine stand-in and tries Unity's asset loader once, printing its failure to
            // standard output, which is the host's screen; this loader replaces it anyway.
            var screen = System.Console.Out;
            System.Console.SetOut(System.IO.TextWriter.Null);
            try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); }
            finally { System.Console.SetOut(screen); }
            script = new Script();
            script.Options.ScriptLoader = new Loader(this);
        }

        public object doString(string str)
        {
            return ToObject(script.DoString(str));
        }

        public object doFile(string fn)
        {
            return ToObject(script.DoFile(fn));
        }

        internal static object ToObject(DynValue v)
        {
            switch (v.Type)
            {
                case DataType.Number: return v.Number;
                case DataType.String: return v.String;
                case DataType.Boolean: return v.Boolean;
                case DataType.Table: return new LuaTable(v.Table);
                case DataType.Function: return new LuaFunction(v.Function);
                case DataType.Tuple: return v.Tuple.Length > 0 ? ToObject(v.Tuple[0]) : null;
                case DataType.UserData: return v.UserData.Object;
                default: return null;
            }
        }

        internal static DynValue ToLua(Script script, object o)
        {
            if (o is LuaTable t) return DynValue.NewTable(t.table);
            if (o is LuaFunction f) return DynValue.NewClosure(f.closure);
            return DynValue.FromObject(script, o);
        }

        // Routes file and module names unchanged to loaderDelegate, as SLua does.
        class Loader : ScriptLoaderBase
        {
            readonly LuaState state;

            public Loader(LuaState state) { this.state = state; }

            public override bool ScriptFileExists(string name) { return true; }

            public override string ResolveModuleName(string modname, Table globalContext) { return modname; }

            public override object LoadFile(string file, Table globalContext)
            {
                string absoluteFn = file;
                byte[] bytes = state.loaderDelegate != null ? state.loaderDelegate(file, ref absoluteFn) : null;
                if (bytes == null) throw new ScriptRuntimeException("cannot load " + file);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
        }
    }
}
