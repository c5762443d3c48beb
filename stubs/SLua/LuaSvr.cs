// Stands in for SLua's LuaSvr and LuaSvrFlag: creates the process's one Lua state (MoonSharp underneath).
using System;

namespace SLua
{
    [Flags]
    public enum LuaSvrFlag
    {
        LSF_BASIC = 1,
        LSF_DEBUG = 2,
    }

    public class LuaSvr
    {
        public static LuaState mainState { get; private set; }

        // Sets mainState at once and reports completion; tick is never called (nothing loads in steps).
        public void init(Action<int> tick, Action complete, LuaSvrFlag flag = LuaSvrFlag.LSF_BASIC)
        {
            mainState = new LuaState();
            if (complete != null) complete();
        }
    }
}
