/// <summary>
/// Something Archive saves and loads: its file name, its text (Lua table text), and its data object
/// (null when nothing changed since the last call, unless noVersion). loadSaveString takes null or ""
/// for a new game.
/// </summary>
public interface IArchive
{
    string getSaveFileName();
    string getSaveString();
    bool loadSaveString(string data);
    object getSaveData(bool noVersion = false);
}
