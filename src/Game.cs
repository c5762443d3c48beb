/*
 * Holds the game's running state in a singleton MonoBehaviour that survives scene loads.
 * RestartGame is the entry point: it clears IsRunning, checks the client version against the
 * archive, registers the time messages and starts m_startGame, which loads every archived
 * subsystem and sets IsRunning only after all steps succeed. Update, m_saveGame and the quit and
 * pause handlers do nothing while IsRunning is false. Once running, Update advances the world
 * clock in whole real seconds and autosaves on an interval, and pausing or quitting saves as well.
 * Init chooses the cloud or the local archive by login state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
/// <summary>
/// 
/// Game 游戏类，只掌控游戏状态
/// </summary>
public class Game : MonoBehaviour {

    Action m_onUserLoginSuccess;
    /// <summary>
    /// Set by the first Game to wake; later instances leave it unchanged.
    /// </summary>
    public static Game Instance { get ; private set; }
    public long BeginPlayTime;
    /// <summary>
    /// Static hook that m_startGame wires to WorldClock ticks.
    /// </summary>
    public static Action<WorldTime> OnClock;
    public static void OnWebUserLogin(bool success)
    {
        
    }

    void Awake()
    {
        Debug.Log("game awake!");
        // Only the first Game becomes Instance, and Init returns false for any other Game.
        if (Instance == null)
        {
            Instance = this;            
        }
        DontDestroyOnLoad(this);
    }

    public bool Init()
    {
        Debug.Log("game init game!");
        if ( Instance != null && Instance != this)
            return false;
        IsRunning = false;
        // Given to the archive start call, and sets the loading bar to full when that call
        // completes.
        Action callback = () => {
            GameLoading.Instance.Percent = 1f;
        };

        if (GameApplication.IsWebUserLogin)
        {
            GameLoading.Instance.Tips = "讀取云存檔數據...";
            Debug.Log("讀取云存檔數據...");
            Archive.StartServerSavedGame(callback);
        }
        else
        {
            GameLoading.Instance.Tips = "云存檔讀取失敗...使用本地存檔";
            Debug.Log("云存檔讀取失敗...使用本地存檔");
            Archive.StartLocalSavedGame(callback);
        }
        MessageCenter.Instance.RegisterMessage("GameLogic_Playing");
        return true;
    }

    /// <summary>
    /// The realtimeSinceStartup value up to which whole seconds have been handed to the world
    /// clock; 0 means no baseline yet.
    /// </summary>
    float m_timePass = 0;
    /// <summary>
    /// DateTimeManager.Now at the last save, in milliseconds, as the autosave interval and
    /// offline-time maths treat it.
    /// </summary>
    long m_saveTS = 0;

    public bool IsRunning { get; private set; }
    void updateTime()
    {
        if (WorldClock.Instance == null)
            return;
        // The first call only records a baseline and passes no time.
        if (m_timePass == 0)
            m_timePass = Time.realtimeSinceStartup;
        else
        {
            float delta = Time.realtimeSinceStartup - m_timePass;
            if (delta >= 1f)
            {
                // Only whole seconds pass, and only those are added to the baseline, so the
                // fraction carries over: a delta of 2.7 passes 2 and leaves 0.7 for later frames.
                long dd = (long)(delta);
                WorldClock.Instance.Pass(dd);
                m_timePass += dd ;
            }
        }
    }
    // Update is called once per frame
    void Update () {
        if (!IsRunning)
            return;
        updateTime();
        DateTimeManager.Update();
        // SaveTime is in minutes, so a value of 5 gives 300000 ms between autosaves.
        long save_ts = Setting.SaveTime * 60 * 1000;
        if ( m_saveTS +  save_ts <= DateTimeManager.Now )
        {
            Archive.SaveAll(false);
            m_saveTS = DateTimeManager.Now;
        }
    }

    void m_saveGame()
    {
        if (!IsRunning)
            return;
        // A clock that fails the check opens the time-error window and skips the save.
        if (!DateTimeManager.CheckTime())
        {
            WindowsRoot.Open<UIDateTimeError>();
            return;
        }
        // Saves less than a second apart are skipped, so a pause followed at once by a quit writes
        // only once.
        if (m_saveTS + 1000 > DateTimeManager.Now)
            return;
        // Stored so the next load can measure real time spent offline from it.
        Player.Current.LastPlayTimeTS = DateTimeManager.Now;
        Archive.SaveAll(false);
        m_saveTS = DateTimeManager.Now;
    }

    void OnApplicationQuit()
    {
        if (!IsRunning)
            return;
        Debug.Log("OnApplicationQuit  ");
        m_saveGame();
        Archive.SaveLastLoginUserID();
    }
    /// <summary>
    /// True between a pause and its resume, and read by m_onResume before it is cleared.
    /// </summary>
    bool m_isPause = false;
    void OnApplicationPause(bool isPause)
    {
        if (!IsRunning)
            return;
        Debug.Log("OnApplicationPause  " + isPause);
        if (isPause)
        {
            m_onPause();
            m_isPause = true;
        }
        else
        {
            // m_onResume runs before the flag is reset so that it can tell this resume follows a
            // real pause.
            m_onResume();
            m_isPause = false;
        }
       
    }

    void OnApplicationFocus(bool isfocus)
    {
        // Runs even when the game is not running.
        if (isfocus)
            StartCoroutine(DateTimeManager.CheckWebTime());
    }
    void m_onResume()
    {
        Debug.Log("m_onResume  ");
        if ( ! DateTimeManager.CheckTime() )
        {
            WindowsRoot.Open<UIDateTimeError>();
        }
        ChargeCore.Instance.CheckReceipts();
        // The offline window opens only after a real pause, for a live player, and when
        // CalcOfflineDao returns true.
        if (IsRunning && !Player.Current.IsDead && m_isPause && OffLineSys.Instance.CalcOfflineDao() )
        {
            WindowsRoot.Open<UIOffLineExp>();
        }
        if(m_isPause)
            TimerTreasure.Instance.GetPassTimeTreasure(!Player.Current.IsDead);
    }
    void m_onPause()
    {
        Debug.Log("m_onPause  ");
        // Offline tracking starts only for a live player, and it starts before the save.
        if ( !Player.Current.IsDead)
            OffLineSys.Instance.BeginCheck();
        m_saveGame();
        Archive.SaveLastLoginUserID();
    }
    public bool CheckVersionError()
    {
        Debug.Log(string.Format("CheckVersionError  GameVersion:{0}  Archive:{1}", GameApplication.Instance.GameVersion, Archive.GameVersion));
        // A client older than the archive blocks the restart; the box's button opens a store page
        // and ends the process.
        if (GameApplication.Instance.GameVersion < Archive.GameVersion)
        {
            UIMessageBox.Message("您的游戏客户端版本过低，请升级版本", "版本更新", () => {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
                ProcessThreadCollection etc = Process.GetCurrentProcess().Threads;
                foreach (ProcessThread pt in etc)
                    pt.Dispose();
                Process.GetCurrentProcess().Kill();
                Application.Quit();
            });
            return false;
        }
        return true;
    }
    /// <summary>
    /// Steps run in list order, one per frame. A step that throws is logged with its index and the
    /// load stops there: IsRunning stays false, so nothing saves over the data that failed to load.
    /// </summary>
    IEnumerator m_startGame( Action cb)
    {
        List<Action> m_model = new List<Action>();
        m_model.Add(() =>
        {
            GameLoading.Instance.Tips = "角色数据..";
            // Clears the current player before the next step loads its archive data into it.
            Player.Current.Clear();
        });
        m_model.Add(() =>
        {
            GameLoading.Instance.Tips = "角色数据...";
            Archive.LoadData(Player.Current);
            Player.Current.LoadAttr();
            GameFormula.Init(); // its formulas read game_const; nothing else called it
            GameLoading.Instance.Tips = "装备数据...";
            Archive.LoadData(EquipManager.Instance);
            GameLoading.Instance.Tips = "金身数据...";
            Archive.LoadData(PlayerBodyCore.Instance);
            GameLoading.Instance.Tips = "VIP数据...";
            VipCore.Instance.Init(Archive.ArchiveSingleton, Archive.GameArchive);
            GameLoading.Instance.Tips = "道具数据...";
            Player.Current.LoadWarehouse();
            Player.Current.LoadMode();
            // A stored audio flag of 0 mutes the game by zeroing the volume scale.
            if ( Setting.BAudioOn == 0 )
            {
                GameAudioManager.Instance.VolumeScale = 0;
            }
        });
        m_model.Add(() =>
        {
            GameLoading.Instance.Tips = "BUFF数据...";
            Archive.LoadData(BuffCore.Instance);
            GameLoading.Instance.Tips = "历练数据...";
            Archive.LoadData(WorldCore.Instance);
            GameLoading.Instance.Tips = "法宝数据...";
            Archive.LoadData(WeaponCore.Instance);
            GameLoading.Instance.Tips = "仙缘数据...";
            Archive.LoadData(ImmortalCore.Instance);
            GameLoading.Instance.Tips = "经脉数据...";
            Archive.LoadData(MeridianCore.Instance);
            GameLoading.Instance.Tips = "心法数据...";
            Archive.LoadData(PlayerSkillCore.Instance);
            GameLoading.Instance.Tips = "指引数据...";
            Archive.LoadData(GuideCore.Instance);
        });
        m_model.Add(() =>
        {
            GameLoading.Instance.Tips = "天工数据...";
            Archive.LoadData(DuanZaoCore.Instance);
            GameLoading.Instance.Tips = "炼金数据...";
            Archive.LoadData(LianJinCore.Instance);
            GameLoading.Instance.Tips = "卜卦数据...";
            Archive.LoadData(DailySuanguaCore.Instance);
            GameLoading.Instance.Tips = "礼包数据...";
            Archive.LoadData(GiftCode.Instance);
            GameLoading.Instance.Tips = "任务数据...";
            Archive.LoadData(TaskManager.Instance);
            GameLoading.Instance.Tips = "雪狱数据...";
            Archive.LoadData(XueYuCore.Instance);
            GameLoading.Instance.Tips = "工坊数据...";
            Archive.LoadData(WorkshopManager.Instance);
            UnityEngine.Debug.Log("game init WorldClock!");
            GameLoading.Instance.Tips = "时间数据...";
            PlayerConfig pc = Player.Current.Config;
            long lpt = 0;
            long lpw = DateTimeManager.Now;
            long delta = 0;
            // Without a player config, the world clock starts at the current time and no offline
            // time passes.
            if (pc != null)
            {
                lpw = Player.Current.Config.Get<long>("lastPlayWorldTime");
                lpt = Player.Current.LastPlayTimeTS; // a new save has no lastPlayTruthTime: 0 aged the player past his life
                // Real time since the last play in seconds: Now and LastPlayTimeTS are
                // milliseconds, so a gap of 90000 gives a delta of 90.
                delta = (long)((DateTimeManager.Now - lpt) * 0.001f);
            }
            // Forwards each tick to the static OnClock, which is read at call time so later
            // subscribers are reached too.
            WorldClock.Instance.OnClock = (wt) => {
                if (OnClock != null)
                    OnClock(wt);
            };
            // The clock must be started at the saved world time before the offline seconds are
            // passed into it.
            WorldClock.Instance.Begin(lpw);
            WorldClock.Instance.Pass(delta);

            BeginPlayTime = DateTimeManager.Now;
            // Resetting the save time here makes the first autosave come a full interval after
            // loading.
            m_saveTS = DateTimeManager.Now;
        });
        m_model.Add( () => {
            GameLoading.Instance.Tips = "进入谪仙世界...";
            MessageCenter.Instance.SendMessage(this, "GameLogic_Playing");
            // The time-error check runs once the main scene has opened.
            SceneMgr.Instance.Open<MainScene>((v) => {
                if (DateTimeManager.IsDateTimeError)
                {
                    WindowsRoot.Open<UIDateTimeError>();
                }
            });
        });
        // The caller's callback becomes the last step and counts toward the progress bar.
        if (cb != null)
            m_model.Add(cb);
        // Splits what remains of the bar evenly across the steps: starting from 0.4 with 6 steps,
        // each step adds 0.1.
        float delta_t = (1 - GameLoading.Instance.Percent) / m_model.Count;
        for ( int i = 0;i < m_model.Count;i ++)
        {
            var act = m_model[i];
            try
            {
                act();
            }catch(Exception e)
            {
                Debug.LogError(string.Format("m_startGame Err:{0}+{1}", i, e.ToString()));
                yield break;
            }
            GameLoading.Instance.Percent += delta_t;
            yield return null;
        }
        IsRunning = true;
    }

    public static GameSettingConfig Setting { get; private set; }
    public void RestartGame(Action cb = null)
    {
        // Cleared first so that Update and the save handlers stop while data reloads.
        IsRunning = false;
        if (!CheckVersionError())
            return;
        // A null Setting leaves the language unchanged.
        Setting = Archive.Setting;
        if ( Setting != null)
        {
            LanguageConfigs.LanguageType = Setting.Language;
        }
        GameLoading.Instance.Show();
        GameLoading.Instance.Tips = "加载游戏存档数据...";
        GameApplication.Instance.ResetEvent();
        MessageCenter.Instance.RegisterMessage("GameLogic_Playing");
        MessageCenter.Instance.RegisterMessage("GameLogic_TimeDay");
        MessageCenter.Instance.RegisterMessage("GameLogic_TimeHour");
        MessageCenter.Instance.RegisterMessage("GameLogic_TimeMinute");
        MessageCenter.Instance.RegisterMessage("Battle_End");
        // Baseline for updateTime, so clock ticks count from this restart.
        m_timePass = Time.realtimeSinceStartup;
        // Relays each DateTimeManager minute, hour and day event as the matching message
        // registered above.
        DateTimeManager.OnNewMin += () => {
            MessageCenter.Instance.SendMessage( null, "GameLogic_TimeMinute");
        };
        DateTimeManager.OnNewHour += () => {
            MessageCenter.Instance.SendMessage(null, "GameLogic_TimeHour");
        };
        DateTimeManager.OnNewDay += () => {
            MessageCenter.Instance.SendMessage(null, "GameLogic_TimeDay");
        };
        GameAudioManager.Instance.GameStart();
        // Loading continues over later frames, and IsRunning stays false until it finishes.
        StartCoroutine(m_startGame(cb));
    }
}
