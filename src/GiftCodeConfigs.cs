/*
 * Defines the gift code table and a separate record of used codes, which keeps the codes in m_used
 * and saves them as one '|'-separated string under "codes".
 */
using System;
using System.Collections.Generic;

public class GiftCodeConfigs : Configs<GiftCodeConfigs, GiftCodeConfig>
{

    public override string GetConfigName()
    {
        return "gift_code";
    }
}

public class GiftCodeConfig : Config
{
    public GiftCodeConfig()
    {
        this.Define<int>("goods");
    }
}

public class GiftCodeUsedConfig : Config
{
    private List<string> m_used = new List<string>();
    public GiftCodeUsedConfig()
    {
        this.Define<string>("codes", (v) =>
        {
            string src = v.ToString();
            string[] split = src.Split(new char[] { '|' });
            // Split keeps empty parts, so "a||b" adds "a", "" and "b"; codes are appended without
            // removing duplicates.
            m_used.AddRange(split);
            return src;
        }, (v) =>
        {
            if (m_used.Count == 0)
            {
                return string.Empty;
            }
            // For codes a, b and c the array holds a, |, b, |, c and joins to "a|b|c".
            string[] split = new string[m_used.Count * 2 - 1];
            for (int i = 0; i < m_used.Count; i++)
            {
                split[i * 2] = m_used[i];
                if (i < m_used.Count - 1)
                {
                    split[i * 2 + 1] = "|";
                }

            }
            return string.Concat(split);
        }, 2);
    }

    public bool Exist(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            // Null or empty codes count as existing, so Add never records them.
            return true;
        }
        return m_used.Contains(code);
    }

    public void Add(string code)
    {
        if (Exist(code))
        {
            return;
        }
        m_used.Add(code);
        Set<string>("codes", code);
    }
}
