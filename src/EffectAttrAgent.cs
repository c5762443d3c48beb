/// <summary>
/// An effect that adds its Value to one attribute of the player's AttributeGroup (PlayerAttribute,
/// Game.Core.cs) on each Do; UnDo and Done take off all it added.
/// </summary>
public abstract class EffectAttrAgent : EffectAgent
{
    readonly string m_attr;
    XNumber m_added = 0;

    protected EffectAttrAgent(EFFECTIDS id, string attr, params object[] inner) : base(id, inner)
    {
        m_attr = attr;
    }

    protected virtual AttributeGroup Attrs
    {
        get { return Player.Current.AttributeSet; }
    }

    protected override string OnDo()
    {
        Result = m_add(Value);
        return null;
    }

    protected override void OnUnDo()
    {
        m_add(XNumber.Zero - m_added);
    }

    XNumber m_add(XNumber v)
    {
        AttributeGroup attrs = Attrs;
        XNumber before = attrs.Get(m_attr);
        attrs.Set(m_attr, before + v);
        XNumber done = attrs.Get(m_attr) - before;
        m_added += done;
        return done;
    }
}
