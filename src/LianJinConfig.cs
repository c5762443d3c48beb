/*
 * Holds one alchemy slot: level, exp and the list of formula ids. The formula column is kept as a
 * semicolon-separated string, and its parser and formatter convert between that string and
 * FormulaID.
 */
using System;
using System.Collections.Generic;

public class LianJinConfig : Config
{
    /// <summary>
    /// The formula parser clears this list and refills it each time the formula is parsed.
    /// </summary>
    public List<long> FormulaID = new List<long>();

    public LianJinConfig()
    {
        Define<int>("level", GetOnly);
        Define<int>("exp", GetOnly);
        // Splits on ';' and keeps only parts that parse as long, so "3;x;5" gives [3,5]; it
        // returns an empty string, so FormulaID holds the data.
        Define<string>("formula", (v) =>
        {
            string str = v.ToString();
            string[] ss = str.Split(';');            
            FormulaID.Clear();
            long fID = 0;
            for (int i = 0; i < ss.Length; i++)
            {
                if (long.TryParse(ss[i], out fID))
                {
                    FormulaID.Add(fID);
                }
            }
            return string.Empty;
        }, (v) =>
        {
            if (FormulaID.Count == 0)
                return string.Empty;
            // 2n-1 slots fit n ids with n-1 separators between them; [3,5] is rebuilt as "3;5".
            string[] str = new string[FormulaID.Count * 2 - 1];
            for (int i = 0; i < FormulaID.Count; i++)
            {
                //使用;分割
                str[i * 2] = FormulaID[i].ToString();
                if (i < FormulaID.Count - 1)
                {
                    str[i * 2 + 1] = ";";
                }
            }
            return string.Format("{0}", string.Concat(str));
        }, GetOnly);
        Set<string>("formula", "1");//默认存储配方1
    }
}
