/// <summary>
/// Which message box a save reports when it is done; NONE shows nothing.
/// </summary>
public enum MessageBoxID
{
    NONE = 0,
}
