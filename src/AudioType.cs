/// <summary>
/// Which volume scale a GameAudio follows.
/// </summary>
public enum AudioType
{
    Normal = 0,
    BGM = 1,
}
