/*
 * Defines the forging table "duanzao_configs" and its row type, whose formula key is a
 * semicolon-separated id list kept in FormulaID.
 */
using System;
using System.Collections.Generic;

public class DuanZaoConfigs : Configs<DuanZaoConfigs, DuanZaoConfig>
{

    public override string GetConfigName()
    {
        return "duanzao_configs";
    }

    public DuanZaoConfig Data()
    {
        // Returns the row with id 1 whenever any row exists; with no rows it returns null without
        // calling Get.
        if (m_configs.Count > 0)
        {
            return Get(1);
        }
        return null;
    }
}

public class DuanZaoConfig : Config
{
    public List<long> FormulaID = new List<long>();

    public DuanZaoConfig()
    {
        this.Define<int>("level", 2);
        this.Define<long>("exp", 2);
        this.Define<string>("formula", (v) =>
        {
            string id = v.ToString();
            // Parsing "3;x;7" adds 3 and 7 and skips x; ids are appended to whatever FormulaID
            // already holds.
            string[] ids = id.Split(new char[] { ';' });
            for (int i = 0; i < ids.Length; i++)
            {
                long formulaid = 0;
                if (long.TryParse(ids[i], out formulaid))
                {
                    FormulaID.Add(formulaid);
                }
            }
            return string.Empty;
        }, (v) =>
        {
            if (FormulaID.Count == 0)
            {
                return string.Empty;
            }
            // For [3, 7, 9] the array has 5 slots, "3", ";", "7", ";", "9", which concatenate to
            // "3;7;9"; the empty-list check above keeps the length from going to -1.
            string[] ids = new string[FormulaID.Count * 2 - 1];
            for (int i = 0; i < FormulaID.Count; i++)
            {
                ids[i * 2] = FormulaID[i].ToString();
                if (i < FormulaID.Count - 1)
                {
                    ids[i * 2 + 1] = ";";
                }
            }
            return string.Format("{0}", string.Concat(ids));
        }, 2);
        this.Set<string>("formula", "1");
    }
}
