// Stands in for EasyMobile.GameServices (Google Play Games): a local user that signs in when asked; leaderboards
// only log what they are given; saved games go to the file-backed SavedGameClient.
using System;
using UnityEngine.SocialPlatforms;

namespace EasyMobile
{
    public static class GameServices
    {
        public static event Action UserLoginSucceeded;
        public static event Action UserLoginFailed;

        static readonly LocalPlayer s_user = new LocalPlayer();

        public static ILocalUser LocalUser { get { return s_user; } }

        public static SavedGameClient SavedGames { get; } = new SavedGameClient();

        public static bool IsInitialized() { return s_user.signedIn; }

        public static void Init()
        {
            s_user.signedIn = true;
            Console.Error.WriteLine("[GameServices] signed in as " + s_user.userName);
            if (UserLoginSucceeded != null) UserLoginSucceeded();
        }

        public static void SignOut()
        {
            s_user.signedIn = false;
            Console.Error.WriteLine("[GameServices] signed out");
        }

        public static void ShowLeaderboardUI()
        {
            Console.Error.WriteLine("[GameServices] ShowLeaderboardUI");
        }

        public static void ReportScore(long score, string leaderboardName, Action<bool> callback = null)
        {
            Console.Error.WriteLine("[GameServices] ReportScore " + leaderboardName + " = " + score);
            if (callback != null) callback(true);
        }

        // The player is the account running the program.
        class LocalPlayer : ILocalUser
        {
            public bool signedIn;
            public string id { get { return Environment.UserName; } }
            public string userName { get { return Environment.UserName; } }
            public UserState state { get { return signedIn ? UserState.Online : UserState.Offline; } }
        }
    }
}
