/*
 * Keeps the buff rows of buff_configs as the saved data and a list of the buffs now running.
 * Loading silently stops whatever runs, lays the saved values over fresh rows, restarts the rows
 * still active and sets a repeating timer whose check stops each buff whose time is up. Start
 * stamps a row's use_ts with the current time and turns on its effect agent. A stop turns the
 * agent off; only a stop for expiry also clears use_ts and raises OnBuffStop and Buff_OnEnd.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// BUFF: the timed effects of Config/buff_configs. A buff runs from its saved start time for its
/// effect time; its effect is on while it runs and goes off when the time is up.
/// </summary>
public class BuffCore : Singleton<BuffCore>, IArchive
{
    public Action<BuffInfo> OnBuffStart;
    public Action<BuffInfo> OnBuffStop;

    BuffConfig[] m_configs = new BuffConfig[0];
    List<BuffInfo> m_buffs = new List<BuffInfo>();
    /// <summary>
    /// The rows' version at the last load, handed by reference to CoreArchive.SaveData; -1 before
    /// any load.
    /// </summary>
    int m_saveVersion = -1;
    int m_timer = -1;

    public BuffCore()
    {
        MessageCenter.Instance.RegisterMessage("Buff_OnStart");
        MessageCenter.Instance.RegisterMessage("Buff_OnEnd");
    }

    //---------------------------------archive
    public string getSaveFileName()
    {
        return "Buff";
    }

    public string getSaveString()
    {
        return CoreArchive.ToString(m_configs);
    }

    public object getSaveData(bool noVersion = false)
    {
        return CoreArchive.SaveData(this, CoreArchive.Version(m_configs), ref m_saveVersion, noVersion);
    }

    public bool loadSaveString(string data)
    {
        // Stops without telling and keeps use_ts, so only the loaded rows decide what runs; it
        // walks backwards because m_stop removes from the list.
        for (int i = m_buffs.Count - 1; i >= 0; i--)
            m_stop(m_buffs[i], false);
        // Rows are cloned each load, so the saved values never change the shared config; an empty
        // array stands in when there are none.
        m_configs = Configs<BuffConfigs, BuffConfig>.Instance.CloneAll() ?? new BuffConfig[0];
        CoreArchive.Load(m_configs, data);
        for (int i = 0; i < m_configs.Length; i++)
        {
            BuffInfo info = new BuffInfo(m_configs[i]);
            if (info.IsActive)
                m_start(info);
        }
        m_saveVersion = CoreArchive.Version(m_configs);
        // Cancels the previous timer so that repeated loads do not stack checks.
        XTimer.CancelCall(m_timer);
        m_timer = XTimer.RepeatCall(m_check, 1, 1);
        return true;
    }
    //------------------------------------------

    void m_start(BuffInfo info)
    {
        info.Effect = EffectManager.GetAgent(info.Config.Get<string>("effect_id"));
        if (info.Effect != null)
        {
            info.Effect.SetValue(ConfigValue.ConvertScriptValue<XNumber>(info.Config.Get<string>("effect_value")));
            info.Effect.SetParam(info);
            info.Effect.Do();
        }
        m_buffs.Add(info);
        if (OnBuffStart != null) OnBuffStart(info);
        MessageCenter.Instance.SendMessage(info, "Buff_OnStart");
    }

    void m_stop(BuffInfo info, bool tell)
    {
        if (info.Effect != null)
            info.Effect.Done();
        m_buffs.Remove(info);
        if (!tell)
            return;
        // Clearing use_ts on expiry is what keeps the row inactive after the next load.
        info.Config.Set<long>("use_ts", 0);
        if (OnBuffStop != null) OnBuffStop(info);
        MessageCenter.Instance.SendMessage(info, "Buff_OnEnd");
    }

    void m_check()
    {
        for (int i = m_buffs.Count - 1; i >= 0; i--)
        {
            if (!m_buffs[i].IsActive)
                m_stop(m_buffs[i], true);
        }
    }

    /// <summary>
    /// Starts buff id now (a running one of the same id starts over); refused with the goods
    /// error text while another buff of the same effect runs, unless same_effect_add.
    /// </summary>
    public string Start(long id)
    {
        BuffConfig cfg = Array.Find(m_configs, (c) => c.ID == id);
        if (cfg == null)
            return GoodsErrCode.Instance.BuffFailed;
        BuffInfo info = new BuffInfo(cfg);
        BuffInfo old = m_buffs.Find((b) => b.ID == id);
        // Refuses a different buff whose effect is already running, but lets the same id start
        // over.
        if (old == null && ExistEffect(info.EFFECTID) && !cfg.Get<bool>("same_effect_add"))
            return GoodsErrCode.Instance.BuffSame;
        // The old effect runs Done before the new agent's Do, so the two never apply at once.
        if (old != null)
            m_stop(old, false);
        cfg.Set<long>("use_ts", DateTimeManager.Now);
        m_start(info);
        return null;
    }

    public BuffInfo[] GetAllBuffInfo()
    {
        return m_buffs.ToArray();
    }

    public bool ExistEffect(EFFECTIDS id)
    {
        return m_buffs.Exists((b) => b.EFFECTID == id && b.IsActive);
    }
}
