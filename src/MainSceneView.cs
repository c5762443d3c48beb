/*
 * Drives the visuals of the main practice scene. Init binds it to a scene transform, finds the
 * three elixir anchors and the qi field areas, attaches the practice and meridian views, and
 * subscribes to meridian events. The scene then calls the On* methods as level and process events
 * happen. Most of these pause the scene, run a practice-view animation, then resume and forward
 * the info to the main UI window if it exists. Init must run before Show, because Show and the
 * handlers use the transform, the fly-exp view and the practice view it sets. Timers from level
 * end and failure are kept so Clear and ResetPracticeView can cancel them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainSceneView
{
    /// <summary>
    /// Starts as a text key; Init replaces it with the localized text, which SetBaGuaByTap uses as
    /// a format string taking one percent value.
    /// </summary>
    private static string sys_main_exp_add = "sys_main_exp_add";

    private UIMain m_ui;

    private PracticeView m_practiceView;
    private MeridianView m_meridianView;

    private Transform transform;
    private MainScene m_scene;

    private Transform m_QiField;
    /// <summary>
    /// One rectangle per active QiField child, in QiField local space: the child's local position
    /// is the centre and its local scale the size; RandomQiPosition samples from these.
    /// </summary>
    private Rect[] m_qiFieldRect;

    private long m_tapCount = 0;
    /// <summary>
    /// Pool of five ripple animations, reused round robin by OnTap and created lazily.
    /// </summary>
    private XYZAnimation[] m_tapAni = new XYZAnimation[5];

    private Transform m_elixirUp;
    private Transform m_elixirMid;
    private Transform m_elixirLow;
    private Transform m_playerModeRoot;
    private RoleModeView m_playerMode;

    private XYZAnimation m_aniLevelUp;
    private FlyExpView m_flyExpView;
    /// <summary>
    /// Tint for the lowest crit tier (Blue1); the next two fields serve Blue2 and Blue3.
    /// </summary>
    public static Color CritExpColor1 = new Color(1, 0, 1);
    public static Color CritExpColor2 = new Color(1, (float)0.95, 0);
    public static Color CritExpColor3 = new Color(1, 0, 0);

    private GameAudio m_bgm;

    public MainSceneView()
    {
    }

    public MainScene Scene
    {
        get { return m_scene; }
    }

    public RoleModeView PlayerMode
    {
        get
        {
            return m_playerMode;
        }
    }

    /// <summary>
    /// Detaches and then reattaches the four meridian handlers, so calling this again (as Init and
    /// Samsara do) leaves each handler subscribed once rather than twice.
    /// </summary>
    private void m_onViewEvents()
    {
        if(MeridianCore.Instance.OnMeridianUnlock != null)
            MeridianCore.Instance.OnMeridianUnlock -= m_meridianView.AddMeridain;
        if (MeridianCore.Instance.OnMeridianDoEffect != null)
            MeridianCore.Instance.OnMeridianDoEffect -= m_meridianView.MeridainDoEffect;
        if (MeridianCore.Instance.OnMeridianHurt != null)
            MeridianCore.Instance.OnMeridianHurt -= m_meridianView.MeridainHurt;
        if (MeridianCore.Instance.OnMeridianRecover != null)
            MeridianCore.Instance.OnMeridianRecover -= m_meridianView.MeridainRecover;

        MeridianCore.Instance.OnMeridianUnlock += m_meridianView.AddMeridain;
        MeridianCore.Instance.OnMeridianDoEffect += m_meridianView.MeridainDoEffect;
        MeridianCore.Instance.OnMeridianHurt += m_meridianView.MeridainHurt;
        MeridianCore.Instance.OnMeridianRecover += m_meridianView.MeridainRecover;
    }

    public bool Init(MainScene scene, Transform t)
    {
        LanguageConfigs LanguageCfg = Configs<LanguageConfigs, LanguageConfig>.Instance;
        sys_main_exp_add = LanguageCfg.Text(sys_main_exp_add);

        transform = t;
        m_scene = scene;

        m_elixirUp = transform.Find("Player/Elixir/Up");
        m_elixirMid = transform.Find("Player/Elixir/Mid");
        m_elixirLow = transform.Find("Player/Elixir/Low");
        m_playerModeRoot = transform.Find("Player/Body");

        m_aniLevelUp = XYZAnimationManager.Get("Package/Prefabs/LevelUp");
        SetPlayerMode(Player.Current.Mode);

        m_practiceView = UnityEx.SafeAddComponent<PracticeView>(t.gameObject);
        if (m_practiceView != null)
        {
            m_practiceView.Init(this);
        }

        m_meridianView = UnityEx.SafeAddComponent<MeridianView>(t.gameObject);
        if (m_meridianView != null)
        {
            m_meridianView.Init(MeridianCore.Instance.GetAllMeridianInfo());
        }
        m_onViewEvents();
      
        m_QiField = transform.Find("QiField");
        m_flyExpView = FlyExpView.Instance;

        // Example: a child at local position (2,3) with scale (4,2) gives Rect(0, 2, 4, 2);
        // inactive children are skipped. The array is rebuilt on each pass, so after the loop it
        // holds every active child.
        int cc = m_QiField.childCount;
        List<Rect> rects = new List<Rect>();
        for (int i = 0; i < cc; i++)
        {
            Transform childT = m_QiField.GetChild(i);
            if (childT != null && childT.gameObject.activeSelf)
            {
                Vector3 size = childT.localScale;
                Vector3 pos = childT.localPosition;
                Rect r = new Rect(pos.x - size.x / 2, pos.y - size.y / 2, size.x, size.y);
                rects.Add(r);
            }

            m_qiFieldRect = rects.ToArray();
        }

        // The level-up effect waits for OnLevelEnd to play it, hides itself when done, and sits
        // under the scene at (0,-6,-9) at double size.
        m_aniLevelUp.AutoPlay = false;
        m_aniLevelUp.AfterEnd = AnimationEndState.Hide;
        m_aniLevelUp.transform.SetParent(transform);
        m_aniLevelUp.transform.localPosition = new Vector3(0, -6, -9);
        m_aniLevelUp.transform.localScale = Vector3.one * 2;
        m_bgm = transform.GetComponent<GameAudio>();

        PlayerSkillCore.Instance.InitSkillPerform();
        FlyDaoManager.Instance.Reset();

        // Opening a window or changing the top window both recheck whether the main UI is visible
        // and show or hide the scene to match.
        MessageCenter.Instance.AddListener("Window_Top", m_onWindowTop);
        MessageCenter.Instance.AddListener("Window_Open", m_onWindowTop);

        return true;
    }

    /// <summary>
    /// A null mode returns early and keeps the current model. Otherwise each elixir anchor moves to
    /// the model's matching point in x and y only, keeping its own z depth.
    /// </summary>
    public void SetPlayerMode(RoleModeView info)
    {
        if (info == null)
            return;
        m_playerMode = info.Instantiate(m_playerModeRoot);

        if (m_playerMode.ElixirUp != null)
        {
            Vector3 pos = m_elixirUp.position;
            pos.x = m_playerMode.ElixirUp.position.x;
            pos.y = m_playerMode.ElixirUp.position.y;
            m_elixirUp.position = pos;
        }
        if (m_playerMode.ElixirMid != null)
        {
            Vector3 pos = m_elixirMid.position;
            pos.x = m_playerMode.ElixirMid.position.x;
            pos.y = m_playerMode.ElixirMid.position.y;
            m_elixirMid.position = pos;
        }

        if (m_playerMode.ElixirLow != null)
        {
            Vector3 pos = m_elixirLow.position;
            pos.x = m_playerMode.ElixirLow.position.x;
            pos.y = m_playerMode.ElixirLow.position.y;
            m_elixirLow.position = pos;
        }
    }

    /// <summary>
    /// Shows the scene only while the main UI window is visible.
    /// </summary>
    private void m_onWindowTop(GameMessage msg)
    {
        m_scene.Show(m_ui.IsVisible);
        return;
    }

    /// <summary>
    /// Each show reopens the main UI through InitUI, starts the music, and points the flying
    /// effects at the main camera. Hiding closes the UI and stops music and flying effects.
    /// </summary>
    public void Show(bool bshow)
    {
        transform.gameObject.SetActive(bshow);
        if (bshow)
        {
            InitUI();
            if (m_bgm != null) m_bgm.Play();
            m_flyExpView.Camera = Camera.main;
            FlyDaoManager.Instance.StandLine = new Vector3(25, -11, 0);
        }
        else
        {
            if (m_ui != null)
                m_ui.Close();
            if (m_bgm != null) m_bgm.Stop();
            m_flyExpView.Stop();
            FlyDaoManager.Instance.Stop();
        }
    }


    public void OnPlayerSkillLevelUp(PlayerSkillInfo info)
    {
    }

    public void OnTap(Vector2 position, int critType, bool bAuto)
    {
        // The count is incremented first, so the first tap uses slot 1 and the fifth uses slot 0.
        m_tapCount++;
        long index = m_tapCount % m_tapAni.Length;
        XYZAnimation tapAni = m_tapAni[index];
        if (tapAni == null)
        {
            tapAni = XYZAnimationManager.Get("Package/Prefabs/ShuiBo");
            tapAni.AfterEnd = AnimationEndState.Hide;
            tapAni.AutoPlay = false;
            tapAni.Loop = AnimationLoopType.No;
            m_tapAni[index] = tapAni;
        }

        Vector3 pos = Camera.main != null ? Camera.main.ScreenToWorldPoint(position) : Vector3.zero;
        // Fixed depth keeps the ripple in front of the scene content.
        pos.z = -999;
        tapAni.transform.position = pos;
        tapAni.Play();

        m_practiceView.OnTap(bAuto);

        FlyPracticeExp(critType, bAuto);
    }

    /// <summary>
    /// Maps crit tiers to tint colours; any other value uses the normal cyan. Sound plays only for
    /// manual taps, never automatic ones.
    /// </summary>
    public void FlyPracticeExp(int critType, bool bAuto)
    {
        if (critType == (int)PracticeCritType.Blue3)
        {
            FlyExp(CritExpColor3, !bAuto, null);
        }
        else if (critType == (int)PracticeCritType.Blue2)
        {
            FlyExp(CritExpColor2, !bAuto, null);
        }
        else if (critType == (int)PracticeCritType.Blue1)
        {
            FlyExp(CritExpColor1, !bAuto, null);
        }
        else
        {
            FlyExp(!bAuto, null);
        }
    }

    /// <summary>
    /// The scene stays paused until NewLevel resumes it. If the UI is visible, the level-up
    /// animation plays, and at its end the reward window opens only if the UI is still visible and
    /// not busy. Otherwise, after 0.4 s the process finishes instantly. Either way the UI is told
    /// and a new level starts.
    /// </summary>
    public void OnLevelEnd(LevelInfo levelInfo, LevelReward lr)
    {
        float  delay = 0.4f;
        m_scene.Pause();

        if (m_ui != null && m_ui.IsVisible)
        {
            m_aniLevelUp.OnEndCallback = () =>
            {
                if( m_ui != null && m_ui.IsVisible && !m_ui.IsBusy)
                    WindowsRoot.Open<UILevelUp>(levelInfo, lr);

                if (m_ui != null)
                    m_ui.OnLevelEnd(levelInfo);

                NewLevel();
            };
            m_aniLevelUp.AutoPlayAudio = true;
            m_aniLevelUp.Play();
        }
        else
        {
            m_timer_OnLevelEnd = XTimer.DelayCall(() =>
            {
                m_practiceView.ProcessFinish(0, null);

                if (m_ui != null)
                    m_ui.OnLevelEnd(levelInfo);

                NewLevel();
            }, delay);
        }
    }

    /// <summary>
    /// The scene resumes before it is asked for the new level.
    /// </summary>
    public LevelInfo NewLevel()
    {
        // Resume application
        m_scene.Resume();
        return m_scene.NewLevel();
    }

    /// <summary>
    /// Pauses while the finish animation runs for 0.4 s, then resumes and starts the next process.
    /// </summary>
    public void OnLevelProcessEnd(LevelInfo info)
    {
        // Pause application
        m_scene.Pause();
        if (m_ui != null)
            m_ui.OnProcesslEnd(info);

        m_practiceView.ProcessFinish(0.4f, () =>
        {
            m_scene.Resume();
            m_scene.NewProcess();
        });
    }

    /// <summary>
    /// Pauses until the practice view's 0.2 s start animation completes; the UI gets the new level
    /// info only after that.
    /// </summary>
    public void OnLevelProcess(LevelInfo levelInfo)
    {
        // Pause application
        m_scene.Pause();
        m_practiceView.ProcessStart(levelInfo, 0.2f, () =>
        {
            m_scene.Resume();
            if (m_ui != null)
                m_ui.OnUpdateLevelInfo(levelInfo);
        });
    }

    /// <summary>
    /// No pause here: after 0.5 s a new process starts; the timer id is kept so Clear can cancel
    /// it.
    /// </summary>
    public void OnLevelFaild(LevelInfo info)
    {
        m_timer_OnLevelFaild = XTimer.DelayCall(() =>
        {
            m_scene.NewProcess();
        }, 0.5f);
    }

    public void OnLevelCancel(LevelInfo info)
    {
        if (m_ui != null)
            m_ui.OnUpdateLevelInfo(info);
    }

    /// <summary>
    /// Same pause-and-resume pattern as OnLevelProcess, but the UI is notified as a new level.
    /// </summary>
    public void OnNewLevel(LevelInfo info)
    {
        // Pause application
        m_scene.Pause();
        m_practiceView.ProcessStart(info, 0.2f, () =>
        {
            m_scene.Resume();
            if (m_ui != null)
                m_ui.OnNewLevel(info);
        });
    }

    public void OnAddExp(LevelInfo info, XNumber exp)
    {
        if (m_ui != null)
            m_ui.OnUpdateLevelExp(info, exp);
    }

    /// <summary>
    /// The UI learns of the thunder only after its animation finishes.
    /// </summary>
    public void OnThunder(ThunderInfo info, MeridianInfo m, long goodid, long reward)
    {
        m_practiceView.PlayThunderAni(info, m, goodid, () =>
        {
            if (m_ui != null) m_ui.OnThunder(info, m, goodid, reward);
        });
    }

    /// <summary>
    /// Called on every show; OnLevelProcess pauses the scene until the practice start animation
    /// ends.
    /// </summary>
    private void InitUI()
    {
        m_ui = WindowsRoot.Open<UIMain>(this);
        m_updateDao();
        OnLevelProcess(GetLevelInfo());
        m_ui.OnUpdatePracticeInfo(GetPracticeInfo());
    }

    private void m_updateDao()
    {
        if (m_ui != null)
            m_ui.OnUpdateDaoInfo();
    }

    /// <summary>
    /// Only boss levels with a positive limit update the countdown. Example: limit 30, used 12
    /// gives time 18 and percent 0.6.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        LevelInfo levelInfo = GetLevelInfo();

        if (levelInfo.IsBoss)
        {
            if (levelInfo.LimitTime > 0)
            {
                float time = levelInfo.LimitTime - levelInfo.UsedTime;
                m_ui.TimePercent = time / levelInfo.LimitTime;
                m_ui.LevelTime = time;
            }
        }
    }

    private Color normalExpColor = new Color(0f, 1, 1);
    public void FlyExp(System.Action callback)
    {
        FlyExp(normalExpColor, true, callback);
    }
    public void FlyExp(Color c, System.Action callback)
    {
        FlyExp(c, true, callback);
    }

    public void FlyExp(bool playAudio, System.Action callback)
    {
        FlyExp(normalExpColor, playAudio, callback);
    }

    /// <summary>
    /// Start points lie on a circle of radius 20 around the middle elixir, or (0,5,0) without it,
    /// stepping 75° per call and 9 units nearer on z. Example: index 0 gives (+20, 0), index 1
    /// about (+5.2, +19.3).
    /// </summary>
    public void FlyExp(Color c, bool playAudio, System.Action callback)
    {
        Vector3 pos = new Vector3(0, 5, 0);
        if (m_elixirMid != null)
        {
            pos = m_elixirMid.position;
        }
        Vector3 start = pos;

        float rad = flyExpIndex * 75 * Mathf.Deg2Rad;
        float x = Mathf.Cos(rad) * flyExpR;
        float y = Mathf.Sin(rad) * flyExpR;
        Vector3 offset = new Vector3(start.x + x, start.y + y, start.z - 9);
        FlyExp(offset, c, playAudio, callback);
        flyExpIndex++;
    }

    private float flyExpR = 20;
    private long flyExpIndex = 0;
    /// <summary>
    /// Without a fly view the callback runs at once, so callers waiting on it still continue. The
    /// flight lasts 0.5 s toward the middle elixir, 9 units in front of the qi field; the tint
    /// applies only if Fly returned an animation.
    /// </summary>
    public void FlyExp(Vector3 start, Color color, bool playAudio, System.Action callback)
    {
        if (m_flyExpView == null)
        {
            if (callback != null) callback();
            return;
        }

        Vector3 end = new Vector3(0, 5, 0);
        if (m_elixirMid != null)
        {
            end = m_elixirMid.position;
        }

        if (m_QiField != null)
        {
            end.z = m_QiField.position.z - 9;
        }
        FlyExpView.AniInfo ani = m_flyExpView.Fly(0.5f, start, end, playAudio, callback);

        if (ani != null)
        {
            ani.SetColor(color);
        }
    }

    public void OnLevelRetry()
    {
    }

    public void OnUpdatePracticeInfo(PracticeInfo info)
    {
        if (m_ui != null)
            m_ui.OnUpdatePracticeInfo(info);
    }

    public void OnPracticeRun(PracticeInfo info)
    {
        if (m_ui != null)
            m_ui.OnPracticeRun(info);
    }

    public void LevelRetry()
    {
        m_scene.LevelRetry();

    }

    public LevelInfo GetLevelInfo()
    {
        return Scene.LevelInfo;
    }

    public PracticeInfo GetPracticeInfo()
    {
        return Scene.PracticeInfo;
    }

    public Vector3 RandomQiPosition()
    {
        // Subtracting 0.001 keeps the index below Length when Random.value returns 1. With 3
        // rects, 1.0 gives 2.997, which truncates to 2, and 0 gives -0.003, which truncates to 0.
        int index = (int)((UnityEngine.Random.value - 0.001f) * m_qiFieldRect.Length);
        Rect rect = m_qiFieldRect[index];
        Vector3 scale = m_QiField.localScale;
        // The sampled point is scaled by QiField's local scale, and z takes the scale's z.
        return new Vector3(UnityEngine.Random.Range(rect.xMin, rect.xMax) * scale.x, UnityEngine.Random.Range(rect.yMin, rect.yMax) * scale.y, scale.z);
    }

    /// <summary>
    /// 0 is low, 1 middle and 2 upper; any other value or a missing anchor gives Vector3.zero.
    /// </summary>
    public Vector3 GetElixirPos(int pos)
    {
        if (pos == 0 && m_elixirLow != null)
        {
            return m_elixirLow.position;
        }
        if (pos == 1 && m_elixirMid != null)
        {
            return m_elixirMid.position;
        }
        if (pos == 2 && m_elixirUp != null)
        {
            return m_elixirUp.position;
        }
        return Vector3.zero;
    }

    public void Pause()
    {
        m_scene.Pause();
    }

    public void Resume()
    {
        m_scene.Resume();
    }

    /// <summary>
    /// Cancels pending level-end and level-failed callbacks so they cannot start a level or process
    /// after the reset.
    /// </summary>
    public void ResetPracticeView()
    {
        if(m_timer_OnLevelEnd > 0)
        {
            XTimer.CancelCall(m_timer_OnLevelEnd);
            m_timer_OnLevelEnd = 0;
        }

        if (m_timer_OnLevelFaild > 0)
        {
            XTimer.CancelCall(m_timer_OnLevelFaild);
            m_timer_OnLevelFaild = 0;
        }

        m_practiceView.Reset();
    }

    /// <summary>
    /// Clear unsubscribes nothing, so the meridian handlers are rebound here before resuming. The
    /// practice restarts without a completion callback, and the UI is updated at once.
    /// </summary>
    public void Samsara(LevelInfo levelInfo)
    {
        Clear();

        m_onViewEvents();
        Resume();

        m_practiceView.ProcessStart(levelInfo, 0.2f, null);
        if (m_ui != null)
            m_ui.OnUpdateLevelInfo(levelInfo);
    }

    /// <summary>
    /// Besides cancelling timers, it resets skill performance, meridian visuals, the practice view
    /// and flying effects.
    /// </summary>
    public void Clear()
    {
        if (m_timer_OnLevelEnd > 0)
        {
            XTimer.CancelCall(m_timer_OnLevelEnd);
            m_timer_OnLevelEnd = 0;
        }

        if (m_timer_OnLevelFaild > 0)
        {
            XTimer.CancelCall(m_timer_OnLevelFaild);
            m_timer_OnLevelFaild = 0;
        }

        PlayerSkillCore.Instance.InitSkillPerform();
        m_meridianView.ClearAll();
        m_practiceView.Reset();
        FlyDaoManager.Instance.Reset();
    }

    /// <summary>
    /// Ids from XTimer.DelayCall; a positive value is treated as pending and reset to 0 once
    /// cancelled.
    /// </summary>
    private int m_timer_OnLevelEnd;
    private int m_timer_OnLevelFaild;

    public void LevelCancel()
    {
        m_scene.LevelCancel();
    }

    /// <summary>
    /// When the scene reports a bonus, a bubble appears at the model's mouth (or the origin) with
    /// inc as a truncated percent, e.g. 0.159 shows 15.
    /// </summary>
    public void SetBaGuaByTap(int idx)
    {
        m_scene.SetBaGuaByTap(idx, (badd, inc) =>
        {
            if (badd == true && m_ui != null)
            {
                Vector3 pos = Vector3.zero;
                if (m_playerMode.Mouth != null)
                {
                    pos = m_playerMode.Mouth.position;
                }
                m_ui.RoleBubble(pos, string.Format(sys_main_exp_add, (int)(inc * 100)));
            }
        });
    }

    /// <summary>
    /// Forwards only when the main UI exists.
    /// </summary>
    public void ShowSpells(bool bshow, float practiceRate)
    {
        if (m_ui != null)
        {
            m_ui.ShowSpells(bshow, practiceRate);
        }
    }
}
