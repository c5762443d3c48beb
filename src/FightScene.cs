/*
 * Runs one fight: Open builds a fresh FightLogic and turns on the scene camera, AddFighter fills
 * it, and StartFight starts it, shows the view and sets m_running. While running, Update advances
 * logic and view by the frame time, and each touch start becomes a tap for the current player.
 * EndFight closes the scene, reports through OnFightEnd whether the player's side won, then clears
 * the logic.
 */
using UnityEngine;
using System;

public class FightScene : IScene
{
    FightLogic              m_fightLogic;
    FightSceneView          m_view;

    private bool            m_running = true;

    public bool             TapEnable = true;
    /// <summary>
    /// Minimum gap in real seconds between two taps that reach the fight logic.
    /// </summary>
    private float           m_tapTimeLimit = 0.05f;
    private float           m_lastTapTime;

    public Action<bool>     OnFightEnd;
    public Action<FightSkill> OnUseSkill;

    public FightScene()
    {
    }

    public FightSceneView View
    {
        get { return m_view; }
    }

    public FightLogic GetCurFight()
    {
        return m_fightLogic;
    }
    
    protected override bool OnInit()
    {
        base.OnInit();

        InitEventListener();

        m_view = new FightSceneView();
        if (!m_view.Init(this, transform))
        {
            return false;
        }

        MessageCenter.Instance.RegisterMessage("FightScene_OnTap");

        return true;
    }

    public override void Open()
    {
        if (!Inited)
        {
            return;
        }

        InitEventListener();

        // m_fightLogic stays null until Open runs, so AddFighter, StartFight and UseSkill depend
        // on Open having been called first.
        m_fightLogic = new FightLogic();
        m_fightLogic.OnFightEnd = (int result) => { m_end(result); };

        // ~0 sets every bit, so the camera renders all layers.
        GameApplication.Instance.SceneCamera.cullingMask = ~0;
        GameApplication.Instance.SceneCamera.gameObject.SetActive(true);
    }

    public override void Close()
    {
        if (!Inited)
        {
            return;
        }

		m_view.Show (false);
        m_running = false;

        GameApplication.Instance.SceneCamera.gameObject.SetActive(false);
        UnInitEventListener();
    }

    protected override void OnUninit()
    {
        base.OnUninit();

        UnInitEventListener();
    }

    private void InitEventListener()
    {
        HedgehogTeam.EasyTouch.EasyTouch.On_TouchStart += m_onTap;
    }

    private void UnInitEventListener()
    {
        HedgehogTeam.EasyTouch.EasyTouch.On_TouchStart -= m_onTap;
    }

    void OnUpdate()
    {
        m_fightLogic.Update(Time.deltaTime);
        m_view.Update(Time.deltaTime);
    }

    void Update()
    {
        // Skips per-frame work before init, and after Close or EndFight until StartFight sets
        // m_running again.
        if (!Inited || !m_running)
            return;

        OnUpdate();
    }

    void m_onTap(HedgehogTeam.EasyTouch.Gesture gesture)
    {
        if (!TapEnable || !m_running)
            return;

        // Feedback comes before the throttle, so every touch shows even when it is not counted.
        m_view.JustTap(gesture.position);

        // 限制点击次数
        if (Time.realtimeSinceStartup - m_lastTapTime < m_tapTimeLimit)
            return;

        // Touches at 1.00 s and 1.03 s are 0.03 s apart, under 0.05, so only the first is counted.
        m_lastTapTime = Time.realtimeSinceStartup;

        m_fightLogic.Tap(Player.Current.UID);

        MessageCenter.Instance.SendMessage(this, "FightScene_OnTap", gesture.position);
    }

    public void AddFighter( FightSide s, FightRoleData data)
    {
        m_fightLogic.Add(s, data);
    }

    public void StartFight()
    {
        m_fightLogic.Start();

        m_view.Show(true);
        m_running = true;
    }

    void m_end(int result)
    {
    }

    public void EndFight()
    {
        Close();

        int result = m_fightLogic.Result;

        var fighter = m_fightLogic.GetFighter(Player.Current.UID);

        // Result 1 means side A won and 2 side B; a player on side B with result 2 gets true.
        bool win = fighter.side == FightSide.A && result == 1 || fighter.side == FightSide.B && result == 2;

        if (OnFightEnd != null)
        {
            OnFightEnd(win);
        }

        m_running = false;

        Clear();
    }

    public void UseSkill(int id)
    {
        m_fightLogic.UseSkill(Player.Current.UID, id, int.MaxValue, OnUseSkill);
    }

    /// <summary>
    /// Only clears the logic and does not call Uninit as IScene.Clear does.
    /// </summary>
    public override void Clear()
    {
        m_fightLogic.Clear();
    }
}
