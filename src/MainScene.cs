using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The idle screen: the player practises (taps) to fill the level's process bars. It owns the
/// level (LevelCtrl, built from the saved level fields) and the practice (PracticeAgent), and
/// passes their events to its MainSceneView.
/// </summary>
public class MainScene : IScene
{
    LevelCtrl m_level;
    PracticeAgent m_practice;
    SpellsCore m_spells = new SpellsCore();
    bool m_pause;
    int m_baGua = -1;
    // What changes the practice power; on each the meridians recompute their values and the practice
    // shows its new base.
    static readonly string[] s_powerMessages = { "Buff_OnStart", "Buff_OnEnd", "Weapon_Unlock", "Weapon_Level_Up",
        "World_Process", "Immortal_GetNew", "Immortal_Level_Up", "Skill_Level_Up", "Samsara", "Level_Up" };

    public MainSceneView SceneView { get; private set; }

    public LevelInfo LevelInfo
    {
        get { return m_level; }
    }

    public PracticeInfo PracticeInfo
    {
        get { return m_practice; }
    }

    protected override bool OnInit()
    {
        base.OnInit();
        m_practice = new PracticeAgent();
        SceneView = new MainSceneView();
        m_practice.OnInfoUpdate = SceneView.OnUpdatePracticeInfo;
        m_practice.OnRun = SceneView.OnPracticeRun;
        m_spells.OnAutoPractice = m_autoPractice;
        // The timer treasure counts its minutes from the start of play, not from the first resume.
        _ = TimerTreasure.Instance;
        return SceneView.Init(this, transform);
    }

    void m_newLevel(long level, int process, bool faild, int phase, XNumber exp)
    {
        m_level = new LevelCtrl(level, process, faild, phase, exp);
        m_bindLevel();
    }

    void m_bindLevel()
    {
        m_level.OnLevelEnd = m_onLevelEnd;
        m_level.OnProcessEnd = m_onProcessEnd;
        m_level.OnProcessCancel = SceneView.OnLevelCancel;
        m_level.OnProcessStart = SceneView.OnLevelProcess;
        m_level.OnProcessFaild = SceneView.OnLevelFaild;
        m_level.OnAddExp = SceneView.OnAddExp;
        m_level.OnThunder = SceneView.OnThunder;
    }

    // A stage's dao is the player's when the stage ends (the drops UIMain flies are its show).
    void m_onProcessEnd(LevelInfo info)
    {
        Player.Current.AddDao(info.Dao, this, "LEVEL_PROCESS");
        SceneView.OnLevelProcessEnd(info);
    }

    // The boss stage ends the level: its LevelReward is credited here, once, before the view shows it.
    void m_onLevelEnd(LevelInfo info, LevelReward reward)
    {
        Player.Current.AddDao(reward.dao, this, "LEVEL_END");
        m_credit(reward);
        if (info.IsTianJie)
            Player.Current.DujieCount += 1;
        SceneView.OnLevelEnd(info, reward);
    }

    static void m_credit(LevelReward reward)
    {
        Player p = Player.Current;
        p.AddGold((int)reward.gold, p, "LEVEL_END");
        p.AddImmortalPoint((int)reward.immortal, p, "LEVEL_END");
        for (int i = 0; reward.phase != null && i < reward.phase.Length; i++)
        {
            if (reward.phase[i] != 0)
                p.AddPhase(i + 1, reward.phase[i]);
        }
    }

    // Player.Level follows the level; Condition_PlayerLevel hears the new level.
    void m_levelUp()
    {
        Player.Current.SaveMainSceneLevelInfo();
        MessageCenter.Instance.SendMessage(this, "Level_Up", m_level.Level);
    }

    public override void Open()
    {
        if (!Inited)
            return;
        // The level may have moved on while the scene was closed (another save, a GM level).
        m_newLevel(Player.Current.Level, Player.Current.SavedLevelProcess, Player.Current.SavedLevelFaild,
            Player.Current.SavedLevelPhase, Player.Current.SavedLevelExp);
        m_pause = false;
        MessageCenter.Instance.AddListener("Screen_SimpleTap", m_onTap);
        foreach (string m in s_powerMessages)
            MessageCenter.Instance.AddListener(m, m_onPower);
        // What was loaded, or changed while the scene was closed, counts as a power message.
        m_onPower(null);
        SceneView.Show(true);
    }

    public override void Close()
    {
        if (!Inited)
            return;
        MessageCenter.Instance.RemoveListener("Screen_SimpleTap", m_onTap);
        foreach (string m in s_powerMessages)
            MessageCenter.Instance.RemoveListener(m, m_onPower);
        Player.Current.SaveMainSceneLevelInfo();
        SceneView.Show(false);
    }

    public void Show(bool bshow)
    {
        gameObject.SetActive(bshow);
    }

    public void Pause()
    {
        m_pause = true;
    }

    public void Resume()
    {
        m_pause = false;
    }

    public LevelInfo NewLevel()
    {
        LevelInfo info = m_level.NewLevel();
        if (info != null)
        {
            m_levelUp();
            SceneView.OnNewLevel(info);
        }
        return info;
    }

    public LevelInfo NewProcess()
    {
        return m_level.NewProcess();
    }

    public void LevelRetry()
    {
        m_level.Retry();
    }

    public void LevelCancel()
    {
        m_level.Cancel();
    }

    /// <summary>
    /// Rebuilds the level from the player's level, e.g. after a GM code set it; what listens for
    /// Level_Up hears the new level.
    /// </summary>
    public void ReloadLevel()
    {
        m_newLevel(Player.Current.Level, 1, false, 0, 0);
        m_levelUp();
        SceneView.ResetPracticeView();
        SceneView.OnNewLevel(m_level);
    }

    public void AddLevelExp(XNumber exp)
    {
        if (!m_pause)
            m_level.AddExp(exp);
    }

    /// <summary>
    /// Offline play finished its own copy of the level; it becomes the current one. The levels'
    /// gold, immortal points and phases are credited here; the dao waits for UIOffLineExp.
    /// </summary>
    public void AddOfflineLevel(LevelCtrl level, LevelReward reward)
    {
        bool up = level.Level > m_level.Level;
        m_level = level;
        m_bindLevel();
        m_credit(reward);
        if (up)
            m_levelUp();
        else
            Player.Current.SaveMainSceneLevelInfo();
        SceneView.ResetPracticeView();
        SceneView.OnNewLevel(m_level);
    }

    /// <summary>
    /// Fast practice lights the bagua: the taps of the last second speed up the meridians
    /// (MeridianCore.RunRate = 1 / (1 + rate)), so the callback hears whether a new tier was
    /// reached and that speed-up ("修炼速度+N%").
    /// </summary>
    public void SetBaGuaByTap(int idx, Action<bool, float> cb)
    {
        bool badd = idx > m_baGua;
        m_baGua = idx;
        if (cb != null)
            cb(badd, 1f / MeridianCore.Instance.RunRate - 1f);
    }

    void m_onPower(GameMessage msg)
    {
        foreach (MeridianAgent a in MeridianCore.Instance.GetAllMeridianInfo())
            a.Update();
        m_practice.UpdateInfo();
    }

    void m_onTap(GameMessage msg)
    {
        // Hidden under a full window, the scene takes no taps.
        if (m_pause || !gameObject.activeInHierarchy)
            return;
        // Taps on a button belong to the UI, not to practice.
        GameObject go = msg.Param[0] as GameObject;
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent<Button>() != null)
                return;
        }
        XNumber exp = m_practice.Run();
        Player.Current.PracticeCount += 1;
        Player.Current.TotalPracticeCount += 1;
        m_level.AddExp(exp);
        SceneView.OnTap((Vector2)msg.Sender, m_practice.CritType, false);
    }

    // The month card's auto taps (VipCore.AutoPractieSpeed, which holds auto_practice_rate_add
    // that SetBasePracticeRate adds again) land on a random spot of the qi field.
    void m_updateSpells()
    {
        int speed = VipCore.Instance.MoonLeftDay > 0 ? VipCore.Instance.AutoPractieSpeed : 0;
        if (speed > 0 && !m_spells.IsRunning)
        {
            m_spells.SetBasePracticeRate(speed - (int)Player.Current.AttributeSet.Get("auto_practice_rate_add"));
            m_spells.Start(Time.time);
        }
        else if (speed <= 0)
            m_spells.End();
        m_spells.Update(Time.deltaTime);
    }

    void m_autoPractice()
    {
        m_level.AddExp(m_practice.RunAuto());
        Vector3 pos = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(SceneView.RandomQiPosition());
        SceneView.OnTap(pos, m_practice.CritType, true);
    }

    void Update()
    {
        if (!Inited || m_pause)
            return;
        m_level.Update();
        m_updateSpells();
        m_practice.UpdateRunRate();
        if (m_practice.RunSpeed < 5)
            m_baGua = -1;
        SceneView.OnUpdate(Time.deltaTime);
    }
}
