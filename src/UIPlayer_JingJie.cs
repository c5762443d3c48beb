/*
 * Builds a scrolling list from the level-name config rows in their stored order: whenever a row's
 * title differs from the row before, a header row is added, then a stage row with that row's name
 * and level range. OnInit translates the range format once, wires the close button and detaches
 * the two row templates. It then sets how each row is drawn and adds the rows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The realm (境界) list the Soul tab opens: each realm title as a header, under it its stages
/// with their level ranges (level_name), as UIPlayer's realm tab listed them.
/// </summary>
public class UIPlayer_JingJie : Window
{
    static string sys_player_lb_lv_range = "sys_player_lb_lv_range";
    /// <summary>
    /// Static, so the key in sys_player_lb_lv_range is swapped for its translated text only once; a
    /// second window would otherwise look up the translated text as if it were a key.
    /// </summary>
    static bool s_initedWord = false;

    struct jingjieInfo
    {
        public string title;
        public string name;
        public long minLv;
        public long maxLv;
    }

    protected override bool OnInit()
    {
        if (!s_initedWord)
        {
            s_initedWord = true;
            sys_player_lb_lv_range = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_player_lb_lv_range);
        }
        Button close = GetChild<Button>("Root/Close");
        if (close != null)
        {
            close.onClick.AddListener(Close);
        }
        XScrollView list = GetChild<XScrollView>("Root/ScrollView/Jingjie");
        if (list == null)
        {
            return false;
        }
        RectTransform jingjieTemp = list.transform.Find("JingjieTemp") as RectTransform;
        RectTransform processTemp = list.transform.Find("ProcessTemp") as RectTransform;
        if (jingjieTemp == null || processTemp == null)
        {
            return false;
        }
        // Detached so the templates do not appear as list rows themselves; each Add below names
        // which one its row uses.
        jingjieTemp.parent = null;
        processTemp.parent = null;
        list.OnShow = (item) =>
        {
            var obj = (jingjieInfo)item.Data;
            Text name = item.UI.GetChild<Text>("Desc");
            if (name != null)
            {
                // Header rows carry only a title and stage rows only a name, so an empty title
                // marks a stage row, and only stage rows get the level range.
                name.text = string.IsNullOrEmpty(obj.title) ? obj.name : obj.title;
            }
            Text value = item.UI.GetChild<Text>("Value");
            if (value != null && string.IsNullOrEmpty(obj.title))
            {
                value.text = string.Format(sys_player_lb_lv_range, obj.minLv, obj.maxLv);
            }
        };
        // A header whenever the title changes from the row before, then the stage row.
        var all = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetAll();
        string title = string.Empty;
        for (int i = 0; all != null && i < all.Length; i++)
        {
            string t = all[i].Get<string>("title");
            // Example: rows titled A, A, B give header A, stage, stage, header B, stage; titles
            // that recur after a different one get a second header.
            if (title != t)
            {
                list.Add(new jingjieInfo() { title = t }, jingjieTemp);
                title = t;
            }
            list.Add(new jingjieInfo() { name = all[i].Get<string>("name"), minLv = all[i].Get<long>("min_level"), maxLv = all[i].Get<long>("max_level") }, processTemp);
        }
        return base.OnInit();
    }

    protected override void OnBack()
    {
        Close();
    }
}
