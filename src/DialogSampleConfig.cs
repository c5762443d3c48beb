/*
 * Loads dialog samples: each config's "words" key is a Lua list of line tables, which are turned
 * into DialogSampleData records, collected in m_words and handed out through Words.
 */
using System.Collections.Generic;
using SLua;

public class DialogSampleConfigs : Configs<DialogSampleConfigs, DialogSampleConfig>
{
    public override string GetConfigName()
    {
        return "dialog_sample";
    }
}

public class DialogSampleConfig : Config
{
    public DialogSampleConfig()
    {
        Define<object>("words", (v) =>
            {
                LuaTable tb = v as LuaTable;
                if (tb == null)
                {
                    return null;
                }
                LuaTable[] words = Lua.ToArray<LuaTable>(tb, null);
                if (words == null || words.Length == 0)
                {
                    return null;
                }
                // Entries that are null or have empty text are skipped, so a line needs text to
                // appear; role, side and tips may be absent.
                for (int i = 0; i < words.Length; i++ )
                {
                    var word = words[i];
                    if (word == null)
                    {
                        continue;
                    }
                    string text = word.GetStr("text", null);
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    // The stored text is the result of the LanguageConfigs Text lookup on the key,
                    // not the raw value.
                    text = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(text);

                    string roleID = word.GetStr("role", null);
                    string tsideText = word.GetStr("side", null);
                    string tips = word.GetStr("tips", null);
                    // Right is passed to StrToEnum as the default side.
                    UIDialog.RoleSide side = (UIDialog.RoleSide)Utils.StrToEnum<UIDialog.RoleSide>(tsideText, UIDialog.RoleSide.Right, true);
                    DialogSampleData sample = new DialogSampleData()
                    {
                        text = text,
                        tips = tips,
                        roleID = roleID,
                        side = side,
                    };

                    // Lines are appended, so parsing words twice on the same object doubles the
                    // list.
                    m_words.Add(sample);
                }

                return null;
            }, null);
    }

    private List<DialogSampleData> m_words = new List<DialogSampleData>();
    public DialogSampleData[] Words
    {
        // ToArray builds a new array on each read, so callers cannot change m_words through it.
        get { return m_words.ToArray(); }
    }

}
