/// <summary>
/// Plain data pair of a numeric id and a description.
/// </summary>
public class VipInfo
{
    public int ID;
    public string Desc;
}
