/// <summary>
/// 指引: the guides, by their row id in Config/guide_config.
/// </summary>
public enum GuideType
{
    NON = 0,
    UIMain = 1,
    XueyuNewer = 2,
}
