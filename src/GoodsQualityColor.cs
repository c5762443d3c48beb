/*
 * Maps an item quality number to a display color and to a localized quality name. ToColor reads a
 * fixed table of seven colors. ColorName translates seven language keys and one suffix key through
 * the language config on its first call, then keeps the translated strings in static fields for
 * every later call.
 */
using UnityEngine;

//物品品质颜色
public class GoodsQualityColor
{
    /// <summary>
    /// Seven colors, indexed by quality 0 to 6; each entry's trailing comment gives its index.
    /// </summary>
    private static Color[] colors = new Color[] {
        new Color(150.0f / 255, 150.0f / 255, 150.0f / 255),    //0
        new Color(220.0f / 255, 220.0f / 255, 220.0f / 255),    //1
        new Color(45.0f / 255, 255.0f / 255, 100.0f / 255),     //2
        new Color(45.0f / 255, 200.0f / 255, 255.0f / 255),     //3
        new Color(255.0f / 255, 45.0f / 255, 255.0f / 255),     //4
        new Color(255.0f / 255, 255.0f / 255, 45.0f / 255),     //5
        new Color(255.0f / 255, 45.0f / 255, 45.0f / 255)       //6
    };

    public static Color ToColor(int q)
    {
        // Any value outside 0 to 6 falls back to entry 0, so both ToColor(9) and ToColor(-1)
        // return the first color.
        if (q >= colors.Length || q < 0)
        {
            q = 0;
        }

        return colors[q];
    }

    public static Color ToColor(GoodsQuality q)
    {
        return ToColor((int)q);
    }

    /////////////////////////计算字符串部分
    private static string com_color_name_ex = "com_color_name_ex";
    /// <summary>
    /// Holds one translated name per quality 0 to 6, filled by m_initWord; each entry stays null
    /// until that runs.
    /// </summary>
    private static string[] com_color_name = new string[7];
    private static bool s_initedWord = false;
    private static void m_initWord()
    {
        if (s_initedWord)
        {
            return;
        }
        // The flag is set before the lookups, so later calls return at once. Each key is
        // overwritten in place by its translation, so the translation runs only once.
        s_initedWord = true;

        com_color_name[0] = "com_color_name_0";
        com_color_name[1] = "com_color_name_1";
        com_color_name[2] = "com_color_name_2";
        com_color_name[3] = "com_color_name_3";
        com_color_name[4] = "com_color_name_4";
        com_color_name[5] = "com_color_name_5";
        com_color_name[6] = "com_color_name_6";

        com_color_name_ex = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name_ex);
        com_color_name[0] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[0]);
        com_color_name[1] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[1]);
        com_color_name[2] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[2]);
        com_color_name[3] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[3]);
        com_color_name[4] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[4]);
        com_color_name[5] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[5]);
        com_color_name[6] = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(com_color_name[6]);
    }

    public static string ColorName(GoodsQuality q, bool baddEx = false)
    {
        m_initWord();
        int ix = (int)q;
        // Unlike ToColor, out-of-range values are clamped to the nearest end: -3 becomes 0 and 9
        // becomes 6.
        if (ix < 0)
        {
            ix = 0;
        }
        else if (ix > 6)
        {
            ix = 6;
        }
        string s = com_color_name[ix];
        // With baddEx the translated suffix is joined directly after the name, with no separator
        // between them.
        if (baddEx)
        {
            return string.Format("{0}{1}", s, com_color_name_ex);
        }

        return s;
    }
}
