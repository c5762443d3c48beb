/*
 * Wraps the EasyMobile GameServices module behind static members for sign-in, leaderboard score
 * reporting and cloud saved games. Init subscribes to the library's login events and starts
 * sign-in. A successful login passes through m_onLoginSucceeded, which clears the cache of opened
 * saved games before raising the public event. Saved-game reads and writes first build a versioned
 * name, then DoOpenSavedGame either reuses an open cached handle or opens one from the service,
 * and the private helpers then call the library and store the returned handle in the shared
 * dictionary. All state is static, so every caller shares one cache and one set of events.
 */
using System;
using UnityEngine;
using EasyMobile;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;

/// <summary>
/// 共同的上線攻略，退休了改用google服務
/// </summary>
public class CommonGameServer  {

    /// <summary>
    /// ReportAllScore turns these member names into leaderboard IDs with ToString, so renaming a
    /// member changes the ID that is reported.
    /// </summary>
    public enum LeaderboardName
    {
        level = 0,
        samsara = 1,
        tap = 2,
        thunder = 3,
    }

    /// <summary>
    /// getSavedGameName turns these into slot names; singleton never gets a version suffix, and
    /// ShowAllSavedGame refuses to load it.
    /// </summary>
    public enum SavedGameName
    {
        autoSaved,
        userSaved,
        singleton,
    }

    static System.Action aub;
    /// <summary>
    /// Occurs when user login succeeded.
    /// </summary>
    public static event Action UserLoginSucceeded;
    public static event Action UserLoginFailed;
    public static event Action UserLoginOut;
    /// <summary>
    /// 登入成功后，由内部处理
    /// </summary>
    private static void m_onLoginSucceeded()
    {
        // The cache is cleared before subscribers run, so a handler that saves or loads opens
        // fresh handles for the new account instead of reusing handles from the previous session.
        Reset();
        if (UserLoginSucceeded != null)
            UserLoginSucceeded();
    }

    #region login
    public static void Init()
    {
        // Init is meant to run once: each call adds another pair of handlers, and every later
        // login would then raise the public events once per call.
        GameServices.UserLoginSucceeded += m_onLoginSucceeded;
        // Successes pass through m_onLoginSucceeded so the save cache is reset first.
        GameServices.UserLoginFailed += () => { if (UserLoginFailed != null) UserLoginFailed(); };
        RuntimeManager.Init();
        Login();
    }

    /// <summary>
    /// 是否登入
    /// </summary>
    public static bool IsConnect
    {
        get
        {
            // This class treats module initialization as being logged in. When it is false, UserID
            // and UserName return empty strings.
            return GameServices.IsInitialized();
        }
    }

    /// <summary>
    /// 进行登录
    /// </summary>
    public static void Login()
    {
        // An already initialized module only triggers an alert, and no new sign-in is started.
        if(GameServices.IsInitialized())
        {
            NativeUI.Alert("Alert", "The module is already initialized.");
            return;
        }
        else
        {
            GameServices.Init();
        } 
    }

    //一些唯一性标识，
    public static string UserID
    {
        get
        {
            if(IsConnect)
            {
                return GameServices.LocalUser.id;
            }
            else
                return string.Empty;
        }
    }

    public static string UserName
    {
        get
        {
            if(IsConnect)
            {
                return GameServices.LocalUser.userName;
            }
            return string.Empty;
        }
    }

    public static void ReLogin(Action<bool> callback)
    {
        if (callback != null)
        {
            // Both locals are declared as null first so each lambda can refer to the other and
            // remove both. The callback therefore fires at most once per attempt: for example, a
            // success calls callback(true) and unsubscribes both, so a later failure does not call
            // it.
            Action tempSuccess = null;
            Action tempFailed = null;
            tempSuccess = () =>
            {
                callback(true);
                UserLoginSucceeded -= tempSuccess;
                UserLoginFailed -= tempFailed;
            };
            tempFailed = () =>
            {
                callback(false);
                UserLoginSucceeded -= tempSuccess;
                UserLoginFailed -= tempFailed;
            };
            UserLoginSucceeded += tempSuccess;
            UserLoginFailed += tempFailed;
        }
        // Logout raises UserLoginOut before Login starts the new attempt, and the temporary
        // handlers are already attached by then.
        Logout();
        Login();
    }

    public static void Logout()
    {
        GameServices.SignOut();
        if (UserLoginOut != null)
            UserLoginOut();
    }

    #endregion

    #region leaderboard

    public static void ShowLeaderboardUI()
    {
        if (GameServices.IsInitialized())
        {
            GameServices.ShowLeaderboardUI();
        }
        else
        {
            NativeUI.Alert("空账号", "请先绑定账号，才能访问排行榜");
        }
    }

    public static void ReportAllScore()
    {
        Player player = Player.Current;
        // With no current player nothing is reported. If the module is not initialized, each
        // ReportScore call below only logs a warning.
        if (player == null)
            return;
        int maxLevel = player.MaxLevel;
        long samsaraCount = player.SamsaraCount;
        long practiceCount = player.TotalPracticeCount;
        long dujieCount = player.DujieCount;
        // The int MaxLevel widens to long. Each of the four stats goes to the board named after
        // its enum member.
        ReportScore(maxLevel, LeaderboardName.level.ToString());
        ReportScore(samsaraCount, LeaderboardName.samsara.ToString());
        ReportScore(practiceCount, LeaderboardName.tap.ToString());
        ReportScore(dujieCount, LeaderboardName.thunder.ToString());
    }

    /// <summary>
    /// leaderboardName 要與服務器上面建立一致的名稱
    /// </summary>
    public static void ReportScore(long score, string leaderboardName, Action<bool> callback = null)
    {
        if (GameServices.IsInitialized())
        {
            GameServices.ReportScore(score, leaderboardName, callback);
        }
        else
        {
            Debug.LogWarning("ReportScore 没有登录账号");
        }
    }
    #endregion

    #region savedgame

    /// <summary>
    /// 手動保存存檔
    /// </summary>
    public static void WriteSavedGameData(SavedGameName savedname, byte[] data, string desc, double totaltime, Action<string> callback, int nowVS)
    {
        if (!GameServices.IsInitialized())
        {
            Debug.LogWarning("WriteAutoSavedGameData:You need to initialize the module first.");
            return;
        }

        // For example, nowVS 3 and desc "auto" give the description "v3.auto", and the slot name
        // below becomes "autoSaved_v3".
        desc = string.Format("v{0}.{1}", nowVS, desc);
        string name = getSavedGameName(savedname, nowVS);
        DoOpenSavedGame(name, delegate(SavedGame savedGame){
            // With null data the handle is still opened and cached, but nothing is written and
            // callback is never called.
            if (data == null)
                return;
            // Only a write with no error refreshes the cache. callback receives err, and null or
            // empty means success.
            m_writeSaveGameData(savedGame, data, desc, totaltime, delegate(SavedGame update, string err) {
                if (string.IsNullOrEmpty(err))
                {
                    if (m_mySavedGames.ContainsKey(name))
                    {
                        m_mySavedGames[name] = update;
                    }
                    else
                    {
                        m_mySavedGames.Add(name, update);
                    }
                }
                if (callback != null)
                    callback(err);
            });
        });
    }



    /// <summary>
    /// Examples: (autoSaved, 2) gives "autoSaved_v2", (userSaved, 0) gives "userSaved", and
    /// singleton always gives "singleton" whatever the version.
    /// </summary>
    private static string getSavedGameName(SavedGameName name, int version)
    {
        if (name == SavedGameName.singleton || version <= 0)
            return name.ToString();
        return string.Format("{0}_v{1}", name, version);
    }


    /// <summary>
    /// 自動保存讀取 內部用
    /// </summary>
    public static void ReadSavedGameData(SavedGameName savedname, Action<byte[], string> callback, int version)
    {
        if (!GameServices.IsInitialized())
        {
            Debug.LogWarning("ReadAutoSavedGameData:You need to initialize the module first.");
            return;
        }
        string name = getSavedGameName(savedname, version);
        DoOpenSavedGame(name, delegate(SavedGame savedGame) {
            // A null callback still opens and caches the slot, but no data is read.
            if (callback == null)
                return;
            m_readSavedGameData(savedGame, delegate(SavedGame game, byte[] data, string error)
            {
                if (string.IsNullOrEmpty(error))
                {
                    if (m_mySavedGames.ContainsKey(name))
                    {
                        m_mySavedGames[name] = game;
                    }
                    else
                    {
                        m_mySavedGames.Add(name, game);
                    }
                }

                if (callback != null)
                    callback(data, error);
            });
        });

    }

    private static void m_writeSaveGameData(EasyMobile.SavedGame savedGame, byte[] data, string desc, double totaltime, Action<EasyMobile.SavedGame, string> callback)
    {
        // Both early returns here skip the callback, so a caller waiting on WriteSavedGameData
        // hears nothing when the handle is missing or closed or the data is empty.
        if (savedGame == null || !savedGame.IsOpen)
        {
            Debug.LogError(string.Format("WriteSaveGameData is null {0} or not open {1}", savedGame == null, savedGame != null && !savedGame.IsOpen));
            return;
        }
        if(data == null || data.Length == 0)
        {
            Debug.LogError("WriteSaveGameData data is null");
            return;
        }
        SavedGameInfoUpdate.Builder builder = new SavedGameInfoUpdate.Builder();
        builder.WithUpdatedDescription(desc);
        // totaltime is read as milliseconds, so 90000 becomes a played time of 1.5 minutes.
        builder.WithUpdatedPlayedTime(TimeSpan.FromMilliseconds(totaltime));
        var update = builder.Build();
        GameServices.SavedGames.WriteSavedGameData(savedGame, data, update, callback);
    }


    private static void m_readSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback)
    {
        if (savedGame == null || !savedGame.IsOpen)
        {
            Debug.LogError(string.Format("ReadSaveGameData is null{0} or not open{1}", savedGame == null, savedGame == null ? false : !savedGame.IsOpen));
            return;
        }
        GameServices.SavedGames.ReadSavedGameData(savedGame, delegate (SavedGame game, byte[] data, string error)
        {
            // Empty data is only logged and is still passed on as a success, so callers must check
            // its length themselves.
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(string.Format("m_readSavedGameData successfully!{0}", savedGame != null ? savedGame.Name : "null"));
                if (data == null || data.Length == 0)
                {
                    Debug.Log("The saved game has no data!");
                }
            }
            else
            {
                Debug.Log("Reading saved game data failed with error: " + error);
                
            }

            if (callback != null)
                callback(game, data, error);
        });
    }

    /// <summary>
    /// Only the dictionary is cleared; handles held elsewhere are not touched.
    /// </summary>
    public static void Reset()
    {
        m_mySavedGames.Clear();
    }

    /// <summary>
    /// Maps each slot name to the last handle that was opened, read or written. It is shared by
    /// every save path and emptied on each login.
    /// </summary>
    private static Dictionary<string,SavedGame> m_mySavedGames = new Dictionary<string, SavedGame>();

    /// <summary>
    /// 打開這個存檔，獲得存檔
    /// </summary>
    private static void DoOpenSavedGame(string name, Action<SavedGame> callback)
    {
        SavedGame game = null;
        m_mySavedGames.TryGetValue(name,out game);
        // A cached handle is reused only while it is still open; a closed or missing handle leads
        // to a new open request to the service.
        if (game != null && game.IsOpen)
        {
            if (callback != null)
                callback(game);
            return;
        }

        Action<SavedGame, string> action = delegate (SavedGame savedGame, string err)
        {
            if (!string.IsNullOrEmpty(err))
            {
                Debug.LogError(string.Format("Open savedgame Err {0}:{1}", name, err));
            }
            // A non-null handle is cached and passed on even when err is set. A null handle leaves
            // the cache unchanged and is passed to callback as null, which the read and write
            // helpers log as an error.
            if(savedGame != null)
            {
                if (m_mySavedGames.ContainsKey(name))
                {
                    m_mySavedGames[name] = savedGame;
                }
                else
                {
                    m_mySavedGames.Add(name, savedGame);
                }
            }
            if (callback != null)
                callback(savedGame);
        };
        Debug.Log(string.Format("Open savedgame player state {0}:{1}", name,GameServices.LocalUser.state.ToString()));
        // Opening relies on the library to settle conflicts between saved copies without prompting
        // the player.
        GameServices.SavedGames.OpenWithAutomaticConflictResolution(name, action);
    }

    /// <summary>
    /// 顯示Android的存檔UI
    /// </summary>
    public static void ShowAllSavedGame(Action<byte[]> usedsavegame)
    {
        if (!GameServices.IsInitialized())
        {
            Debug.LogWarning("ShowAllSavedGame:You need to initialize the module first.");
            return;
        }
        GameServices.SavedGames.ShowSelectSavedGameUI("遊戲存檔", 5, false, false, delegate (SavedGame game, string error) {
            if(!string.IsNullOrEmpty(error))
            {
                NativeUI.Alert(string.Empty, error);
                return;
            }
            // The singleton slot is rejected with an alert before anything is opened.
            if(game.Name == SavedGameName.singleton.ToString())
            {
                NativeUI.Alert(string.Empty, "非數據存檔，無法加載，請加載其他存檔");
                return;
            }
            if (usedsavegame == null)
                return;
            // The slot is reopened by name so a cached open handle can be reused. The read then
            // goes straight to the library instead of m_readSavedGameData, so the cache is not
            // refreshed with its result.
            DoOpenSavedGame(game.Name, delegate (SavedGame savedgame) {
                GameServices.SavedGames.ReadSavedGameData(savedgame, delegate (SavedGame sg, byte[] bdata, string err) {
                    if (!string.IsNullOrEmpty(err))
                    {
                        NativeUI.Alert(string.Empty, err);
                        return;
                    }
                    if (bdata == null || bdata.Length == 0)
                    {
                        NativeUI.Alert(string.Empty, "該存檔無效，無法正常加載");
                        return;
                    }
                    // usedsavegame is called only with non-empty data and no error; every failure
                    // path shows an alert instead.
                    usedsavegame(bdata);
                    return;
                });
            });

        });
    }
    #endregion





}
