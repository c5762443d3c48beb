// Stands in for EasyMobile's saved games (SavedGame, SavedGameInfoUpdate, the GameServices.SavedGames client):
// each slot is a file named after it in <persistentDataPath>/SavedGames, where persistentDataPath is the folder in
// GAME_DATA_DIR, else ~/.local/share/game (the engine stand-in's rule).
using System;
using System.IO;
using System.Linq;

namespace EasyMobile
{
    public class SavedGame
    {
        internal SavedGame(string name, bool isOpen)
        {
            Name = name;
            IsOpen = isOpen;
        }

        public string Name { get; private set; }
        public bool IsOpen { get; private set; }
    }

    public struct SavedGameInfoUpdate
    {
        public string UpdatedDescription { get; private set; }
        public TimeSpan UpdatedPlayedTime { get; private set; }

        public class Builder
        {
            string mDescription;
            TimeSpan mPlayedTime;

            public Builder WithUpdatedDescription(string description) { mDescription = description; return this; }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime) { mPlayedTime = playedTime; return this; }

            public SavedGameInfoUpdate Build()
            {
                return new SavedGameInfoUpdate { UpdatedDescription = mDescription, UpdatedPlayedTime = mPlayedTime };
            }
        }
    }

    public class SavedGameClient
    {
        static string Folder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                return Path.Combine(root, "SavedGames");
            }
        }

        static string PathOf(SavedGame game) { return Path.Combine(Folder, game.Name); }

        // There is only one copy of each slot, so there is never a conflict to resolve.
        public void OpenWithAutomaticConflictResolution(string name, Action<SavedGame, string> callback)
        {
            Directory.CreateDirectory(Folder);
            callback(new SavedGame(name, true), null);
        }

        public void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback)
        {
            if (savedGame == null || !savedGame.IsOpen) { callback(savedGame, null, "The saved game is not open."); return; }
            string path = PathOf(savedGame);
            callback(savedGame, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0], null);
        }

        public void WriteSavedGameData(SavedGame savedGame, byte[] data, SavedGameInfoUpdate infoUpdate, Action<SavedGame, string> callback)
        {
            if (savedGame == null || !savedGame.IsOpen) { callback(savedGame, "The saved game is not open."); return; }
            // The description and played time are only logged, not kept with the slot as the real
            // saved-game service keeps them as metadata.
            File.WriteAllBytes(PathOf(savedGame), data);
            Console.Error.WriteLine("[SavedGames] wrote " + savedGame.Name + " (" + infoUpdate.UpdatedDescription + ", played " + infoUpdate.UpdatedPlayedTime + ")");
            callback(savedGame, null);
        }

        // No picker is shown: the first slot by name is chosen.
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SavedGame, string> callback)
        {
            string first = Directory.Exists(Folder) ? Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).FirstOrDefault() : null;
            // The title, the display limit and the create and delete options are all ignored, and
            // the chosen slot comes back not open, so Read and Write refuse it until it is opened
            // by name.
            if (first == null) callback(null, "No saved game.");
            else callback(new SavedGame(first, false), null);
        }
    }
}
