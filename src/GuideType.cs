/// <summary>
/// The guides; the number is the row id in guide_config.
/// </summary>
public enum GuideType
{
    NON = 0,
    UIMain = 1,
    XueyuNewer = 2,
}
