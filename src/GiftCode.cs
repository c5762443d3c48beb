/*
 * Checks and redeems gift codes and records which codes have been used. It implements IArchive so
 * the set of used codes can be saved and loaded. Use() first normalises the code and rejects it if
 * it was already used or is not a known CD key. It then decodes a numeric id from the code's
 * letters and digits with m_code2id2. That id either starts a charge, for codes of 12 or more
 * characters, or selects a GiftCodeConfig whose goods item is used. Only a successful goods use
 * adds the code to the archive.
 */
using System;

/// <summary>
/// gift code manager
/// </summary>
public class GiftCode : IArchive
{
    /// <summary>
    /// Lazily created by Instance; the public constructor still allows other, separate instances.
    /// </summary>
    static GiftCode _instance;
    /// <summary>
    /// Holds the used codes; loadSaveString swaps in a new object, so do not keep outside
    /// references to it.
    /// </summary>
    GiftCodeUsedConfig archive = new GiftCodeUsedConfig();

    /// <summary>
    /// Version of the archive last handed out for saving. Starting at -1 means the first save call
    /// returns data whenever archive.Version is zero or more.
    /// </summary>
    int m_saveVersion = -1;

    /// <summary>
    /// instance
    /// </summary>
    public static GiftCode Instance
    {
        get
        {
            if (_instance == null) _instance = new GiftCode();
            return _instance;
        }
    }

    public GiftCode()
    {
    }

    //---------------------------------archive
    /// <summary>
    /// 获取存储文件名
    /// </summary>
    public string getSaveFileName()
    {
        return "gift_code_used";
    }

    /// <summary>
    /// 获取存储字符串
    /// </summary>
    public string getSaveString()
    {
        // Serialises only when archive.Version has risen since the last hand-out, and returns null
        // otherwise so the caller can skip writing.
        if (m_saveVersion < archive.Version)
        {
            string data = archive.ToString(2);
            m_saveVersion = archive.Version;
            return data;
        }
        return null;
    }

    /// <summary>
    /// 获取存储数据对象
    /// </summary>
    public object getSaveData(bool noVersion = false)
    {
        // Same version gate as getSaveString, but noVersion forces the object to be returned;
        // either way the saved version is brought up to date.
        if (m_saveVersion < archive.Version || noVersion)
        {
            m_saveVersion = archive.Version;
            return archive;
        }
        return null;
    }

    /// <summary>
    /// 加载存储字符串
    /// </summary>
    public bool loadSaveString(string data)
    {
        // Replaces the archive rather than merging, and marks the loaded version as already saved
        // so an unchanged archive is not written straight back.
        archive = new GiftCodeUsedConfig();
        archive.FromString(data);
        m_saveVersion = archive.Version;
        return true;
    }
    //------------------------------------------

    int m_25to10(string code25)
    {
        // Reads letters A-Z as a base-26 number in which every letter except the last is counted
        // one higher, e.g. "BA": B gives 1+1=2, then A gives 2*26+0=52. Any character outside A-Z
        // returns -1, and an empty string makes Substring throw.
        int size = code25.Length;
        int result = 0;
        int temp = 0;
        int idx = 0;
        string tempc = string.Empty;

        while (true)
        {
            tempc = code25.Substring(idx, 1);
            idx++;
            temp = tempc.ToCharArray()[0] - 65;
            if (temp < 0 || temp >= 26)
            {
                return -1;
            }
            if (idx < size)
            {
                temp++;
            }
            result = result * 26 + temp;
            if (idx >= size)
            {
                break;
            }
        }
        return result;
    }

    int m_code2id(string code)
    {
        // Decodes like m_code2id2, except that ex1 is only the first character as a digit and ex2
        // is the first single digit found between positions 2 and len-3.
        int len = code.Length;
        char c;
        int digit;
        char[] cs = code.ToCharArray();
        int checkNum = 0;
        for (int i = 0; i < len; i++)
        {
            c = cs[i];
            if (c <= '9' && c >= '0')
            {
                checkNum = checkNum + c - '0';
            }
        }
        checkNum = (int)(checkNum % len);
        if (checkNum == 0)
        {
            checkNum = 1;
        }
        for (int i = len - 1; i >= 0; i--)
        {
            c = cs[i];
            digit = (i + checkNum) % len;
            cs[i] = cs[digit];
            cs[digit] = c;
        }

        c = cs[0];
        if (int.TryParse(string.Format("{0}", c), out digit))
        {
            checkNum = 1 + (int)(digit % (len - 2));
            c = cs[checkNum];
            cs[checkNum] = cs[len - 1];
            cs[len - 1] = c;
        }
        int ex1 = 0;
        int ex2 = 0;
        int ex3 = 0;
        string str1 = string.Empty;
        string str2 = string.Empty;
        ex1 = digit;
        ex3 = m_25to10(string.Format("{0}", cs[len - 1]));
        code = new string(cs);
        for (int i = 2; i < len - 2; i++)
        {
            c = cs[i];
            if (c <= '9' && c >= '0')
            {
                ex2 = c - '0';
                str1 = code.Substring(1, i - 1);
                str2 = code.Substring(i + 1, len - i - 2);
                break;
            }
        }
        if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
        {
            return 0;
        }
        if (ex1 + ex2 == 0 || ex1 * ex2 + ex3 == 0)
        {
            return 0;
        }

        int ret1 = m_25to10(str1);
        int ret2 = m_25to10(str2);
        float ret = ret1 / (ex1 + ex2) - (ex1 * 10 + ex2 + ex3);
        float ret0 = ret2 / (ex1 * ex2 + ex3);
        str1 = ret.ToString();
        str2 = ret0.ToString();
        if (str1.Length > str2.Length)
        {
            for (int i = (str1.Length - str2.Length); i > 0; --i)
            {
                str2 = "0" + str2;
            }
        }
        else if (str1.Length < str2.Length)
        {
            return 0;
        }
        for (int i = 0; i < str1.Length; ++i)
        {
            if (str1[i] != str2[str1.Length - 1 - i])
            {
                return 0;
            }
        }
        return (int)ret;
    }

    /// <summary>
    /// 兑换码兑换
    /// </summary>
    int m_code2id2(string code)
    {
        int len = code.Length;
        char c;
        int digit;
        //校验数
        char[] cs = code.ToCharArray();
        int checkNum = 0;
        for (int i = 0; i < len; i++)
        {
            c = cs[i];
            if (c <= '9' && c >= '0')
            {
                checkNum = checkNum + c - '0';
            }
        }
        // The checksum is the sum of all digit characters mod the length, forced to at least 1,
        // e.g. "AB3C7" gives 10 % 5 = 0, so 1.
        checkNum = (int)(checkNum % len);
        if (checkNum == 0)
        {
            checkNum = 1;
        }
        // Runs from the end and swaps each position with the one checkNum places ahead (wrapping),
        // which undoes the shuffle; the order of swaps matters.
        for (int i = len - 1; i >= 0; i--)
        {
            c = cs[i];
            digit = (i + checkNum) % len;
            cs[i] = cs[digit];
            cs[digit] = c;
        }

        c = cs[0];
        // If the first character is now a digit d, position 1 + d % (len-2) is swapped with the
        // last one. When it is not a digit, TryParse leaves digit at 0 and no swap happens.
        if (int.TryParse(string.Format("{0}", c), out digit))
        {
            checkNum = 1 + (int)(digit % (len - 2));
            c = cs[checkNum];
            cs[checkNum] = cs[len - 1];
            cs[len - 1] = c;
        }
        int ex1 = 0;
        int ex2 = 0;
        int ex3 = 0;
        string str1 = string.Empty;
        string str2 = string.Empty;
        int idx = 0;

        //下标截至位
        int end = cs.Length - 1;
        string s = string.Empty;
        int count = 0;
        code = new string(cs);
        //最后一位
        ex3 = m_25to10(code.Substring(end--));

        idx = 0;
        // Collects the run of leading digits, stopping before end; an empty run parses to ex1 = 0.
        while (idx < end)
        {
            c = cs[idx];
            if (c > '9' || c < '0') break;
            count++;
            idx++;
        }

        s = code.Substring(0, count);
        count = 0;
        int.TryParse(s, out ex1);
        
        // Finds the next run of digits that is followed by a letter: it gives ex2, str1 is the
        // text between the leading digits and that run, and str2 runs from the following letter up
        // to end inclusive.
        for (int i = idx; i < end; i++)
        {
            c = cs[i];
            if (c <= '9' && c >= '0')
            {
                count++;
            }
            else if (count > 0)
            {
                s = code.Substring(i - count, count);
                int.TryParse(s, out ex2);
                str1 = code.Substring(idx, i - count - idx);
                str2 = code.Substring(i, end - i + 1);
                break;
            }
        }
        if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
        {
            return 0;
        }
        // Guards both divisors below against zero, and rejects a code without both text parts.
        if (ex1 + ex2 == 0 || ex1 * ex2 + ex3 == 0)
        {
            return 0;
        }

        int ret1 = m_25to10(str1);
        int ret2 = m_25to10(str2);
        // Both divisions are done in int, so remainders are dropped before the result becomes a
        // float.
        float ret = ret1 / (ex1 + ex2) - (ex1 * 10 + ex2 + ex3);
        float ret0 = ret2 / (ex1 * ex2 + ex3);
        str1 = ret.ToString();
        str2 = ret0.ToString();
        // Check rule: the digits of ret must read as the reverse of ret0 once ret0 is left-padded
        // with zeros, e.g. ret 120 and ret0 21 give "021", whose reverse matches "120"; ret0
        // longer than ret fails at once.
        if (str1.Length > str2.Length)
        {
            for (int i = (str1.Length - str2.Length); i > 0; --i)
            {
                str2 = "0" + str2;
            }
        }
        else if (str1.Length < str2.Length)
        {
            return 0;
        }
        for (int i = 0; i < str1.Length; ++i)
        {
            if (str1[i] != str2[str1.Length - 1 - i])
            {
                return 0;
            }
        }
        return (int)ret;
    }

    /// <summary>
    /// 检查兑换码是否已使用
    /// </summary>
    bool m_checkUsed(string code)
    {
        // A code counts as used only if the archive has it exactly as stored, which is its
        // trimmed, upper-cased form.
        return archive != null && archive.Exist(code);
    }

    public string CheckCodeFormate(string cd)
    {
        if (string.IsNullOrEmpty(cd))
        {
            return null;
        }
        // Normalises the same way as Use so that checking and redeeming see the same string; the
        // minimum of 5 also keeps len-2 in the decoder above zero.
        string code = cd.Trim();
        code = code.Replace("\n", string.Empty);
        code = code.Replace("\r", string.Empty);
        code = code.ToUpper();
        if (code.Length < 5)
        {
            return null;
        }
        // Returns the normalised code only when it decodes to a positive id, and null otherwise.
        int id = m_code2id2(code);
        if (id < 1)
        {
            return null;
        }
        return code;
    }

    /// <summary>
    /// 兑换礼包码
    /// </summary>
    public int Use(string code)
    {
        // Result codes: 0 redeemed, 1 empty or already used, 2 unknown or invalid, 3 the charge or
        // the item use failed.
        if (string.IsNullOrEmpty(code))
        {
            return 1;
        }
        code = code.Trim();
        code = code.Replace("\n", string.Empty);
        code = code.Replace("\r", string.Empty);
        code = code.ToUpper();
        if (m_checkUsed(code))
        {
            return 1;
        }

        // The code must be listed as a CD key before decoding; decoding alone does not make a code
        // valid.
        if (!Configs<CDKeyConfigs, GiftCodeUsedConfig>.Instance.ExistCDKey(code))
        {
            return 2;
        }
        int id = m_code2id2(code);

        // Long codes are charge codes: every decimal digit of the id must be the same, and that
        // digit names the charge item, e.g. id 333 gives "item3".
        if (code.Length >= 12)
        {
            string scode = id.ToString();
            string ch = scode.Substring(0, 1);
            for (int i = 1; i < scode.Length; ++i)
            {
                if (ch != scode.Substring(i, 1)) return 2;
            }
            ch = string.Format("item{0}", ch);
            int retcode = 0;
            // retcode reflects the callback only if it runs before ChargeFromCode returns;
            // otherwise 0 is returned on a true result. This path does not add the code to the
            // archive.
            if (ChargeCore.Instance.ChargeFromCode(ch, code, (bool suc, ChargeItem item)=>
            {
                if (suc)
                {
                    WindowsRoot.Open<UIChargeSuccess>(item);
                }
                else
                {
                    retcode = 3;
                }
            }))
            {
                return retcode;
            }
            else
            {
                return 3;
            }
        }

        // Short codes look the id up as a gift config whose "goods" field names the item to use.
        GiftCodeConfig config = Configs<GiftCodeConfigs, GiftCodeConfig>.Instance.Get(id);
        if (config == null)
        {
            return 2;
        }
        int goods = config.Get<int>("goods");
        GoodsItem gi = GoodsManager.Instance.Get(goods);
        if (gi == null || !gi.CanUse)
        {
            return 2;
        }

        //保存

        if (string.IsNullOrEmpty(gi.Use()))
        {
            // An empty result from gi.Use() counts as success, and only then is the code recorded
            // as used and any reward list shown.
            archive.Add(code);
            RewardItem[] ris = gi.GetEffectParam() as RewardItem[];
            if (ris != null)
            {
                WindowsRoot.Open<UIReward>(ris);
            }
            return 0;
        }
        return 3;
    }
}
