/// <summary>
/// The home shown in UIHome: its level and the power bonus it gives (a fraction). Nothing raises
/// the home yet (UIHome's LevelUp button answers "not open"), so it is level 1 with no bonus.
/// </summary>
public class HomeCore : Singleton<HomeCore>
{
    int m_level = 1;

    public int Level
    {
        get { return m_level; }
    }

    public float TotalPowerValue
    {
        get { return 0f; }
    }
}
