using System;
using UnityEngine;

/// <summary>
/// 存档: the game save (ArchiveConfig, every IArchive's text by its file name) and the per-player
/// record (ArchiveSingletonConfig). Both are kept as files under persistentDataPath, zipped and
/// encrypted; with a signed-in cloud user they are copied to the cloud slots too.
/// </summary>
public static class Archive
{
    const string GameArchiveFile = "save/GameArchive";
    const string SingletonFile = "save/ArchiveSingleton";
    const string LastUserFile = "save/LastLoginUser";

    public static ArchiveConfig GameArchive { get; private set; }
    public static ArchiveSingletonConfig ArchiveSingleton { get; private set; }
    public static ArchiveConfig AutoSavedGameArchive { get; private set; }
    public static ArchiveConfig UserSavedGameArchive { get; private set; }

    public static Action OnUserLogin;
    public static Action<bool> OnUploadUserArchive;
    public static Action<bool> OnDownloadUserArchive;
    public static Action OnReadUserArchive;

    static long m_playTimeTS;

    public static GameSettingConfig Setting
    {
        get { return ArchiveSingleton.Setting; }
    }

    /// <summary>
    /// The client version that wrote the loaded save.
    /// </summary>
    public static int GameVersion
    {
        get { return GameArchive == null ? 0 : GameArchive.Get<int>("vs"); }
    }

    public static bool IsDefaultUser
    {
        get { return string.IsNullOrEmpty(CommonGameServer.UserID); }
    }

    public static string PlayerID
    {
        get { return CommonGameServer.UserID; }
    }

    public static int LoadSavedGameCountLeft
    {
        get { return (int)(Player.Current.GameConst.Get<long>("load_savedgame_count") - ArchiveSingleton.LoadGameCount); }
    }

    //===========读档===========
    public static void StartLocalSavedGame(Action cb)
    {
        ArchiveSingleton = m_read<ArchiveSingletonConfig>(FileUtils.ReadByte(SingletonFile)) ?? new ArchiveSingletonConfig();
        m_startGame(m_read<ArchiveConfig>(FileUtils.ReadByte(GameArchiveFile)));
        if (cb != null)
            cb();
    }

    /// <summary>
    /// Takes the cloud's auto save when it is newer than the local one, else the local save.
    /// </summary>
    public static void StartServerSavedGame(Action cb)
    {
        StartLocalSavedGame(null);
        if (!CommonGameServer.IsConnect)
        {
            if (cb != null)
                cb();
            return;
        }
        CommonGameServer.ReadSavedGameData(CommonGameServer.SavedGameName.autoSaved, (data, err) =>
        {
            AutoSavedGameArchive = m_read<ArchiveConfig>(data);
            if (AutoSavedGameArchive != null && AutoSavedGameArchive.Get<long>("save_ts") > GameArchive.Get<long>("save_ts"))
                m_startGame(AutoSavedGameArchive);
            if (cb != null)
                cb();
        }, AppliactionUtils.GetVersionCode());
    }

    /// <summary>
    /// Plays the given save (the bytes of a cloud slot) from the start.
    /// </summary>
    public static void StartWitdSavedGame(byte[] data)
    {
        ArchiveConfig cfg = m_read<ArchiveConfig>(data);
        if (cfg == null)
        {
            UIMessageBox.Message("該存檔無效，無法正常加載");
            return;
        }
        ArchiveSingleton.LoadGameCount += 1;
        ArchiveSingleton.LoadGameTS = DateTimeManager.Now;
        SaveArchiveSingleton(MessageBoxID.NONE);
        m_startGame(cfg);
        // The windows built for the game before (UIMain's gold is set when it is built) go with it.
        WindowsRoot.Clear();
        Game.Instance.RestartGame();
    }

    static void m_startGame(ArchiveConfig cfg)
    {
        if (cfg == null)
        {
            // No save: a new game.
            cfg = new ArchiveConfig();
            cfg.Set<long>("create_ts", DateTimeManager.Now);
        }
        GameArchive = cfg;
        m_playTimeTS = DateTimeManager.Now;
    }

    public static bool LoadData(IArchive archive)
    {
        return archive.loadSaveString(GameArchive.GetData(archive.getSaveFileName()));
    }

    //===========存档===========
    public static bool SaveData(IArchive archive)
    {
        return m_saveData(archive, false);
    }

    /// <summary>
    /// Only what changed since the last save is taken, unless noVersion asks for everything.
    /// </summary>
    static bool m_saveData(IArchive archive, bool noVersion)
    {
        object data = archive.getSaveData(noVersion);
        if (data == null)
            return false;
        string str = archive.getSaveString();
        if (string.IsNullOrEmpty(str))
        {
            if (data is Config)
                str = ((Config)data).ToString(ConfigValueFlag.CanSave);
            else if (data is ConfigsBase)
                str = ((dynamic)data).ToString(0, null);
            else
                str = data as string;
        }
        GameArchive.SetData(archive.getSaveFileName(), str);
        return true;
    }

    public static void SaveAll(bool noVersion, MessageBoxID msg = MessageBoxID.NONE, Action done = null)
    {
        Player player = Player.Current;
        player.SaveMainSceneLevelInfo();
        // Each part saves on its own, so one that fails costs only its own data.
        Func<IArchive>[] all = {
            () => player, () => player.AttributeSet as IArchive, () => EquipManager.Instance, () => PlayerBodyCore.Instance,
            () => player.Warehouse, () => PlayerModeCore.Instance, () => BuffCore.Instance, () => WorldCore.Instance,
            () => WeaponCore.Instance, () => ImmortalCore.Instance, () => MeridianCore.Instance, () => PlayerSkillCore.Instance,
            () => GuideCore.Instance, () => DuanZaoCore.Instance, () => LianJinCore.Instance, () => DailySuanguaCore.Instance,
            () => GiftCode.Instance, () => TaskManager.Instance, () => XueYuCore.Instance, () => WorkshopManager.Instance,
        };
        foreach (Func<IArchive> get in all)
        {
            try
            {
                IArchive a = get();
                if (a != null)
                    m_saveData(a, noVersion);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        long now = DateTimeManager.Now;
        GameArchive.Set<int>("vs", AppliactionUtils.GetVersionCode());
        GameArchive.Set<long>("save_ts", now);
        GameArchive.Set<long>("level", player.Level);
        GameArchive.Set<long>("total_play_time", GameArchive.Get<long>("total_play_time") + now - m_playTimeTS);
        m_playTimeTS = now;
        byte[] bytes = m_write(GameArchiveFile, GameArchive);
        SaveArchiveSingleton(msg);

        if (CommonGameServer.IsConnect && bytes != null)
        {
            AutoSavedGameArchive = GameArchive;
            CommonGameServer.ReportAllScore();
            CommonGameServer.WriteSavedGameData(CommonGameServer.SavedGameName.autoSaved, bytes, GameArchive.ArchiveDesc(),
                GameArchive.Get<long>("total_play_time"), err => { if (done != null) done(); }, AppliactionUtils.GetVersionCode());
        }
        else if (done != null)
        {
            done();
        }
    }

    public static void SaveArchiveSingleton(MessageBoxID msg)
    {
        ArchiveSingleton.SaveTS = DateTimeManager.Now;
        byte[] bytes = m_write(SingletonFile, ArchiveSingleton);
        if (CommonGameServer.IsConnect && bytes != null)
            CommonGameServer.WriteSavedGameData(CommonGameServer.SavedGameName.singleton, bytes, string.Empty, 0, null, 0);
    }

    public static void SaveLastLoginUserID()
    {
        FileUtils.Write(LastUserFile, CommonGameServer.UserID);
    }

    //===========云存档===========
    /// <summary>
    /// On a cloud sign-in: reads the user slot (the backup the settings list) and tells the listeners.
    /// </summary>
    public static void OnCloudLogin()
    {
        CommonGameServer.ReadSavedGameData(CommonGameServer.SavedGameName.userSaved, (data, err) =>
        {
            UserSavedGameArchive = m_read<ArchiveConfig>(data);
            if (OnReadUserArchive != null)
                OnReadUserArchive();
        }, AppliactionUtils.GetVersionCode());
        if (OnUserLogin != null)
            OnUserLogin();
    }

    /// <summary>
    /// Backs the current save up to the cloud's user slot.
    /// </summary>
    public static void WriteUserSavedGame()
    {
        SaveAll(false);
        byte[] bytes = DataZip.PressAndCryptStr(GameArchive.ToString(ConfigValueFlag.CanSave));
        CommonGameServer.WriteSavedGameData(CommonGameServer.SavedGameName.userSaved, bytes, GameArchive.ArchiveDesc(),
            GameArchive.Get<long>("total_play_time"), err =>
            {
                if (string.IsNullOrEmpty(err))
                    UserSavedGameArchive = m_read<ArchiveConfig>(bytes);
                if (OnUploadUserArchive != null)
                    OnUploadUserArchive(string.IsNullOrEmpty(err));
            }, AppliactionUtils.GetVersionCode());
    }

    /// <summary>
    /// Plays the cloud's user slot; each use counts against LoadSavedGameCountLeft.
    /// </summary>
    public static void UseUserSavedGame()
    {
        CommonGameServer.ReadSavedGameData(CommonGameServer.SavedGameName.userSaved, (data, err) =>
        {
            bool ok = string.IsNullOrEmpty(err) && m_read<ArchiveConfig>(data) != null;
            if (OnDownloadUserArchive != null)
                OnDownloadUserArchive(ok);
            if (ok)
                StartWitdSavedGame(data);
        }, AppliactionUtils.GetVersionCode());
    }

    //===========文件===========
    static byte[] m_write(string file, Config cfg)
    {
        byte[] bytes = DataZip.PressAndCryptStr(cfg.ToString(ConfigValueFlag.CanSave));
        return FileUtils.Write(file, bytes) ? bytes : null;
    }

    static T m_read<T>(byte[] data) where T : Config, new()
    {
        if (data == null || data.Length == 0)
            return null;
        string str = DataZip.DepressAndDecryptStr(data);
        T cfg = new T();
        return cfg.FromString(str) ? cfg : null;
    }
}
