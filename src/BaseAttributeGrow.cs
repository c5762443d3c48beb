/// <summary>
/// Growth factors of the six base battle stats: soul and body HP, attack and defence. A race, an
/// immortal's config and its grow/star-up give them; BattleAttributeSet multiplies the base stats by them.
/// </summary>
public class BaseAttributeGrow
{
    public float SoulHP, SoulAT, SoulDF, BodyHP, BodyAT, BodyDF;

    /// <summary>
    /// A new all-zero growth (a fresh one each time, since callers change the one they hold).
    /// </summary>
    public static BaseAttributeGrow Zeor
    {
        get { return new BaseAttributeGrow(); }
    }

    /// <summary>
    /// The six factors in the order SoulHP, SoulAT, SoulDF, BodyHP, BodyAT, BodyDF.
    /// </summary>
    public float[] Values
    {
        get { return new float[] { SoulHP, SoulAT, SoulDF, BodyHP, BodyAT, BodyDF }; }
        set
        {
            SoulHP = value[0]; SoulAT = value[1]; SoulDF = value[2];
            BodyHP = value[3]; BodyAT = value[4]; BodyDF = value[5];
        }
    }

    /// <summary>
    /// This growth scaled factor by factor by another one (a race's multipliers).
    /// </summary>
    public BaseAttributeGrow And(BaseAttributeGrow o)
    {
        float[] a = Values, b = o.Values;
        for (int i = 0; i < a.Length; i++)
        {
            a[i] *= b[i];
        }
        return new BaseAttributeGrow { Values = a };
    }
}
