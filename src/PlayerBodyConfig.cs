/*
 * Holds the player's body level, exp and three id lists: equipment, weapons and jewelry. The lists
 * are stored as semicolon-separated strings, and the array properties convert on every access
 * through m_strToArray and m_arrayToStr.
 */
using System;
using System.Collections.Generic;

/// <summary>
///玩家身体屬性
/// </summary>
public class PlayerBodyConfig : Config
{
    public PlayerBodyConfig()
    {
        Define<long>("level", GetOnly);
        Define<XNumber>("exp", GetOnly);
        Define<string>("e_lst", GetOnly);//equip
        Define<string>("w_lst", GetOnly);//weapon
        Define<string>("j_lst", GetOnly);//jewelry
    }

    /// <summary>
    /// Keeps only parts that parse as int, so "1;a;3" gives [1,3]; it returns null rather than an
    /// empty array when the string is empty or nothing parses.
    /// </summary>
    private int[] m_strToArray(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
        string[] idStr = str.Split(';');
        List<int> array = new List<int>();
        int tmp = 0;
        for (int i = 0; i < idStr.Length; i++)
        {
            if (int.TryParse(idStr[i], out tmp))
            {
                array.Add(tmp);
            }
        }
        if (array.Count == 0)
            return null;
        return array.ToArray();
    }

    /// <summary>
    /// len is the last index, so 2*len+1 slots hold every id plus the separators between them;
    /// [4,7] gives "4;7".
    /// </summary>
    private string m_arrayToStr(int[] array)
    {
        if (array == null || array.Length == 0)
            return string.Empty;
        int len = array.Length - 1;
        string[] str = new string[len * 2 + 1];
        for (int i = 0; i <= len; i++)
        {
            //使用;分割
            str[i * 2] = array[i].ToString();
            if (i < len)
            {
                str[i * 2 + 1] = ";";
            }
        }
        return string.Concat(str);
    }

    /// <summary>
    /// Each get builds a new array, so changing its elements does not persist until the array is
    /// assigned back.
    /// </summary>
    public int[] EquipList
    {
        get
        {
            string str = Get<string>("e_lst");
            return m_strToArray(str);
        }
        set
        {
            string str = m_arrayToStr(value);
            Set("e_lst", str);
        }
    }

    public int[] WeaponList
    {
        get
        {
            string str = Get<string>("w_lst");
            return m_strToArray(str);
        }
        set
        {
            string str = m_arrayToStr(value);
            Set("w_lst", str);
        }
    }

    public int[] JewelryList
    {
        get
        {
            string str = Get<string>("j_lst");
            return m_strToArray(str);
        }
        set
        {
            string str = m_arrayToStr(value);
            Set("j_lst", str);
        }
    }
}
