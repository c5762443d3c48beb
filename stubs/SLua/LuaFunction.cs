// Stands in for SLua's LuaFunction: calls a MoonSharp closure and returns its first result converted as SLua does.
using System;
using MoonSharp.Interpreter;

namespace SLua
{
    public class LuaFunction
    {
        internal readonly Closure closure;

        internal LuaFunction(Closure closure) { this.closure = closure; }

        public object call(params object[] args)
        {
            var luaArgs = Array.ConvertAll(args ?? new object[0], a => LuaState.ToLua(closure.OwnerScript, a));
            return LuaState.ToObject(closure.Call(luaArgs));
        }
    }
}
