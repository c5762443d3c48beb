/*
 * Keeps one world view per world id and switches between them, reopening UIScene on the chosen
 * world each time. Open restores the world saved in the archive and falls back to the default id.
 * It then hooks touch, task and clock events and sets up tasks; Close unhooks them and stops task
 * guidance. Taps and drags go to the current world, and Update ticks WorkshopManager and the
 * current world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class XueYuScene : IScene
{
    private UIScene m_ui;

    public Camera Camera;

    /// <summary>
    /// World views built so far are kept after leaving, so entering a world again reuses them.
    /// </summary>
    private List<XueYuWorldView> m_worlds = new List<XueYuWorldView>();
    private XueYuWorldView m_curWorld;
    public XueYuWorldView CurWorld { get { return m_curWorld; } }

    GameObject m_worldTemp;


    protected override bool OnInit()
    {
        base.OnInit();

        // Message names, including the ones TaskConstructionCount listens to, are registered once
        // here at init rather than on each Open.
        InitMessage();

        return true;
    }

    public bool EnterWorld(string worldID, Action callback)
    {
        // Entering the current world again only reopens the UI and skips the level check.
        if (CurWorld != null && CurWorld.ID == worldID)
        {
            WindowsRoot.CloseAll();
            m_ui = WindowsRoot.Open<UIScene>(CurWorld.World);
            if (callback != null)
                callback();
            return true;
        }

        for (int i = 0; i < m_worlds.Count; i++)
        {
            XueYuWorldView world = m_worlds[i];
            if (world.ID == worldID)
            {
                // Entering fails while the PlayerBodyCore level is below the world's limit, and
                // the current world stays open.
                if (PlayerBodyCore.Instance.Level < world.World.LevelLimit)
                {
                    return false;
                }

                if (m_curWorld != null)
                {
                    m_curWorld.Close();
                }

                world.Show();
                m_curWorld = world;
                Archive.GameArchive.SystemState.LastXueYuWorld = world.ID;
                WindowsRoot.CloseAll();
                m_ui = WindowsRoot.Open<UIScene>(CurWorld.World);
                if (callback != null)
                    callback();
                return true;
            }
        }

        // With no cached view, the world data is loaded and a view is built from the template
        // prefab. Missing data, too low a level or a missing prefab return false before anything
        // changes.
        XueYuWorld data = XueYuCore.Instance.GetWorld(worldID);
        if (data == null)
        {
            return false;
        }

        if (PlayerBodyCore.Instance.Level < data.LevelLimit)
        {
            return false;
        }

        if (m_worldTemp == null)
        {
            m_worldTemp = ResourceMgr.LoadPrefab<GameObject>("XueYuWorldTemp");
        }

        if (m_worldTemp == null)
        {
            return false;
        }

        Transform trans = GameObject.Instantiate<Transform>(m_worldTemp.transform);
        // The new view is placed under the scene at its local origin and named after the world id.
        trans.SetParent(this.transform);
        trans.name = worldID;
        trans.localPosition = Vector3.zero;

        var world2 = new XueYuWorldView(Camera, trans, data);
        m_worlds.Add(world2);

        if (CurWorld != null)
        {
            CurWorld.Close();
        }

        world2.Show();
        m_curWorld = world2;
        Archive.GameArchive.SystemState.LastXueYuWorld = world2.ID;
        WindowsRoot.CloseAll();
        m_ui = WindowsRoot.Open<UIScene>(CurWorld.World);
        if (callback != null)
            callback();
        return true;
    }

    /// <summary>
    /// This is the default world id, used when the archive holds none or entering the saved world
    /// fails.
    /// </summary>
    private static string m_defWorld = "XueYuScene";
    public static string DefWorldID { get { return m_defWorld; } }

    public override void Open()
    {
        if (!Inited)
        {
            return;
        }

        string world = Archive.GameArchive.SystemState.LastXueYuWorld;
        if (string.IsNullOrEmpty(world))
        {
            world = m_defWorld;
        }

        // If neither the saved world nor the default world can be entered, Open returns before
        // hooking events or setting up tasks.
        if (!EnterWorld(world, null))
        {
            if (!EnterWorld(m_defWorld, null))
            {
                return;
            }
        }

        InitEventListener();

        TaskManager.Instance.Setup();

        OnBirthDay();
    }

    public override void Close()
    {
        if (!Inited)
        {
            return;
        }

        UnInitEventListener();

        TaskManager.Instance.StopGuide();

        WindowsRoot.Close<UIScene>();
    }

    private void InitMessage()
    {
        MessageCenter.Instance.RegisterMessage("Scene_PlayerMove");
        MessageCenter.Instance.RegisterMessage("Scene_VisitEntity");
        MessageCenter.Instance.RegisterMessage("Role_TalkWith");
        MessageCenter.Instance.RegisterMessage("XueYu_PrepareMine");
        MessageCenter.Instance.RegisterMessage("XueYu_PrepareBuilding");
        MessageCenter.Instance.RegisterMessage("XueYu_GetMineProduction");
        MessageCenter.Instance.RegisterMessage("XueYu_MineFull");
        MessageCenter.Instance.RegisterMessage("XueYu_ConstructionLevelUp");
        MessageCenter.Instance.RegisterMessage("Scene_DisperseFog");
    }

    private void InitEventListener()
    {
        if (Camera == null)
        {
            return;
        }

        // Unhooking first means repeated calls do not subscribe the handlers twice.
        UnInitEventListener();

        EasyTouch.AddCamera(Camera, false);
        EasyTouch.On_SimpleTap += m_onTap;
        EasyTouch.On_Drag += m_onSwip;
        EasyTouch.On_DragEnd += m_onSwipEnd;

        TaskManager.Instance.OnTaskEvent += OnTask;

        Game.OnClock += OnClock;
    }

    private void UnInitEventListener()
    {
        // Handlers are removed even without a camera; only the camera removal needs one.
        Game.OnClock -= OnClock;

        TaskManager.Instance.OnTaskEvent -= OnTask;

        EasyTouch.On_SimpleTap -= m_onTap;
        EasyTouch.On_Drag -= m_onSwip;
        EasyTouch.On_DragEnd -= m_onSwipEnd;

        if (Camera == null)
        {
            return;
        }

        EasyTouch.RemoveCamera(Camera);
    }

    void m_onTap(Gesture gesture)
    {
        if (m_curWorld == null)
        {
            return;
        }

        // A tap first closes the current UIInfo and then reaches the world.
        UIInfo.CloseCurrent();

        m_curWorld.onTap(gesture.position);
    }

    void m_onSwip(Gesture gesture)
    {
        if (m_curWorld != null)
            m_curWorld.ViewMove(gesture.deltaPosition);
    }

    void m_onSwipEnd(Gesture gesture)
    {
        // A drag end forwards its delta in the same way as a drag.
        if (m_curWorld != null)
            m_curWorld.ViewMove(gesture.deltaPosition);
    }

    void Update()
    {
        if (WorkshopManager.Instance != null)
            WorkshopManager.Instance.Update();

        // The world is ticked with the frame's delta time.
        if (m_curWorld != null)
            m_curWorld.World.Update(Time.deltaTime);
    }

    void OnTask(TaskInfo t)
    {
        // Refreshes the UI with the full task list and the task that changed.
        if (m_ui != null)
            m_ui.SetTask(TaskManager.Instance.All, t);
    }

    void OnBirthDay()
    {
        if (m_ui != null)
            m_ui.UpdateInfo();
    }

    void OnClock(WorldTime wt)
    {
        // Reads the time from WorldClock.Instance.
        if (m_ui != null)
            m_ui.Time = WorldClock.Instance.Now;
    }
}
