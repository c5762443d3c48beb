using System;

/// <summary>
/// Makes effect agents: each effect is the class named after its EFFECTIDS (EFFECT_ATTR_EXP ...),
/// made anew on every call; a fight agent is the class with "_FIGHT" after the name (null if none).
/// </summary>
public static class EffectManager
{
    public static EffectAgent GetAgent(string id)
    {
        return GetAgent(Utils.StrToEnum<EFFECTIDS>(id, EFFECTIDS.NON, true));
    }

    public static EffectAgent GetAgent(EFFECTIDS id)
    {
        return m_create(id.ToString(), id);
    }

    public static EffectAgent GetFightAgent(EFFECTIDS id)
    {
        return m_create(id + "_FIGHT", id);
    }

    static EffectAgent m_create(string name, EFFECTIDS id)
    {
        Type t = id == EFFECTIDS.NON ? null : Type.GetType(name);
        if (t == null || !typeof(EffectAgent).IsAssignableFrom(t) || t.GetConstructor(new Type[] { typeof(EFFECTIDS) }) == null)
            return null;
        return (EffectAgent)Activator.CreateInstance(t, id);
    }
}
