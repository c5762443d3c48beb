using System;

/// <summary>
/// Runs one effect. Do applies it once more (null on success, else an error text); UnDo takes
/// back all that the Do calls applied; Done ends a timed effect the same way. A number given by
/// SetParam is the Value until SetValue sets one.
/// </summary>
public abstract class EffectAgent : EffectInfo
{
    public Action SelfUpdate;
    public int KeepCount { get; private set; }

    protected object[] Args = new object[0];
    bool m_valueSet;

    protected EffectAgent(EFFECTIDS id, params object[] inner)
    {
        ID = id;
        InnerParams = inner;
    }

    public void SetValue(XNumber value)
    {
        Value = value;
        m_valueSet = true;
    }

    public void SetParam(params object[] p)
    {
        Args = p ?? new object[0];
        Params = Args;
        XNumber v;
        if (!m_valueSet && Args.Length > 0 && Args[Args.Length - 1] != null && XNumber.TryParse(Args[Args.Length - 1].ToString(), out v))
            Value = v;
    }

    public void SetKeepCount(int count)
    {
        KeepCount = count;
    }

    public string Do()
    {
        return OnDo();
    }

    public void UnDo()
    {
        OnUnDo();
    }

    public void Done()
    {
        OnUnDo();
    }

    public virtual bool Update()
    {
        return false;
    }

    protected abstract string OnDo();

    protected virtual void OnUnDo()
    {
    }
}
