/*
 * Holds a number as a float mantissa Num times 10000 raised to an int exponent Exp, so magnitudes
 * far outside a double's range can be stored, compared and combined. New values are built through
 * FormatValue, which scales the mantissa to a magnitude in [1, 10000) and moves the difference
 * into the exponent, with zero kept as Num 0 and Exp 0. The equality, ordering and arithmetic
 * operators work on mantissas and exponents directly and rely on that form. ToValue and the
 * explicit casts turn a value back into a clamped double, long, int or float, while ToString and
 * TryParse share the "num#exp" text form.
 */
using System;
using UnityEngine;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
public partial struct XNumber
{
    /// <summary>
    /// The value is Num × 10000^Exp, so each exponent step is four decimal digits: 1.5#2 stands for
    /// 1.5e8.
    /// </summary>
    private const int NUMBASE = 10000;

    /// <summary>
    /// Addition and subtraction drop the smaller operand when the exponents differ by more than
    /// this, that is by a factor above 10000^8 = 1e32.
    /// </summary>
    private const int PRECISON = 8;

    /// <summary>
    /// Division by Zero returns this value, and its exponent is far past the 75 at which ToValue
    /// stops converting to a double.
    /// </summary>
    public static XNumber MaxValue = new XNumber(9999f, 100000000);

    public static XNumber MinValue = new XNumber(-9999f, 100000000);

    public static XNumber InvalidValue = new XNumber(-9999f, -99999999);

    public static XNumber Zero = new XNumber(0f, 0);

    public static XNumber One = new XNumber(1f, 0);

    /// <summary>
    /// Renormalises num and adds the exponent that needed to exp, so callers may pass any mantissa:
    /// new XNumber(15000f, 1) becomes 1.5#2. A zero num gives Exp 0 whatever exp is, which keeps
    /// the == Zero tests in the operators working.
    /// </summary>
    public XNumber(float num, int exp) : this()
    {
        // 初始化为零值
        this.Num = 0f;
        this.Exp = 0;

        if (num != 0f)
        {
            float numTmp = 0f;
            int expTmp = 0;
            FormatValue(num, out numTmp, out expTmp);

            this.Num = numTmp;
            this.Exp = exp + expTmp;
        }
    }

    public XNumber(double v) : this()
    {
        if (v == 0 || v == 1) //容错判断
        {
            this.Num = (float)v;
            this.Exp = 0;
            return;
        }
        float num = 0;
        int exp = 0;
        FormatValue(v, out num, out exp);

        this.Num = num;
        this.Exp = exp;
    }

    public float Num
    {
        get;
        private set;
    }
    public int Exp
    {
        get;
        private set;
    }

    public override string ToString()
    {
        // Exp 0 prints only the mantissa, so 123 prints "123" and 1.5#2 prints "1.5#2"; TryParse
        // reads both forms back.
        return Exp != 0 ? string.Format("{0}#{1}", Num, Exp) : Num.ToString();
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        // Objects of other types are compared through their text: Equals(5) parses "5" into 5#0
        // and then compares fields, and unreadable text gives false.
        XNumber p = 0;
        if (obj.GetType() == typeof(XNumber))
        {
            p = (XNumber)obj;
        }
        else if (!TryParse(obj.ToString(), out p))
        {
            return false;
        }
        return Num == p.Num && Exp == p.Exp;
    }

    public override int GetHashCode()
    {
        // Hashing only Num still gives equal values equal hashes, because equality needs Num to
        // match.
        return Num.GetHashCode();
    }

    /// <summary>
    /// Converts back to a double as Num * 10000^Exp. Exponents outside -75..75 are cut off before
    /// Math.Pow (to 0, or the largest double of Num's sign), because 10000^76 is about 1e304 and a
    /// larger exponent would overflow or underflow a double.
    /// </summary>
    public double ToValue()
    {
        if (Exp < -75)
        {
            Debug.Log(string.Format("错误 XNumber is too small exp:{0}", Exp));
            return 0;
        }
        if (Exp > 75)
        {
            Debug.Log(string.Format("错误 XNumber is too large exp:{0}", Exp));
            return Num < 0 ? double.MinValue : double.MaxValue;
        }
        return Num * Math.Pow(NUMBASE, Exp);
    }

    /// <summary>
    /// Gives num 0 for zero, or |num| in [1, 10000) with v = num × 10000^exp. Magnitudes of 10000
    /// or more are divided down and those below 1 multiplied up, one exponent step per factor: 0.5
    /// becomes 5000 with exp -1, and 123456789 becomes 1.23456789 (rounded to float) with exp 2.
    /// </summary>
    static void FormatValue(double v, out float num, out int exp)
    {
        num = 0;
        exp = 0;
        if (v == 0)
        {
            return;
        }
        if (v == 1 || v == -1)
        {
            num = (float)v;
            return;
        }
        if ((v < NUMBASE && v > 1) || (v < -1 && v > -NUMBASE))
        {
            num = (float)v;
            return;
        }
        // Infinity and NaN come out as num 0 and exp 0; infinity must leave here, because dividing
        // it by 10000 leaves it infinite and the loops below would never end.
        if (double.IsInfinity(v))
        {
            return;
        }
        if (double.IsNaN(v))
        {
            return;
        }
        if (v > 1)
        {
            while (v >= NUMBASE)
            {
                v /= NUMBASE;
                exp++;
            }
        }
        else if (v > 0)
        {
            // 0.00003 takes two steps, 0.3 and then 3000, and ends with exp -2.
            while (v < 1)
            {
                v *= NUMBASE;
                exp--;
            }
        }
        else if (v < -1)
        {
            while (v <= -NUMBASE)
            {
                v /= NUMBASE;
                exp++;
            }
        }
        else if (v < 0)
        {
            while (v > -1)
            {
                v *= NUMBASE;
                exp--;
            }
        }

        num = (float)v;
    }

    /// <summary>
    /// Clamps before flooring, so ToValue's double.MaxValue cut-off comes out as long.MaxValue;
    /// Math.Floor rounds toward negative infinity, so -2.5 becomes -3.
    /// </summary>
    public static explicit operator long(XNumber wt)
    {
        var v = wt.ToValue();
        if (v > long.MaxValue)
        {
            return long.MaxValue;
        }
        if (v < long.MinValue)
        {
            return long.MinValue;
        }
        return Convert.ToInt64(Math.Floor(v));
    }

    public static explicit operator int(XNumber wt)
    {
        var v = wt.ToValue();
        if (v > int.MaxValue)
        {
            return int.MaxValue;
        }
        if (v < int.MinValue)
        {
            return int.MinValue;
        }
        return Convert.ToInt32(Math.Floor(v));
    }

    /// <summary>
    /// Clamps to the float range but does not floor; Convert.ToSingle rounds to the nearest float.
    /// </summary>
    public static explicit operator float(XNumber wt)
    {
        var v = wt.ToValue();
        if (v > float.MaxValue)
        {
            return float.MaxValue;
        }
        if (v < float.MinValue)
        {
            return float.MinValue;
        }
        return Convert.ToSingle(v);
    }

    public static explicit operator double(XNumber wt)
    {
        var v = wt.ToValue();
        return v;
    }

    /// <summary>
    /// Each implicit conversion widens to double and normalises, so 20000 becomes 2#1.
    /// </summary>
    public static implicit operator XNumber(int v)
    {
        return new XNumber((double)v);
    }
    public static implicit operator XNumber(long v)
    {
        return new XNumber((double)v);
    }
    public static implicit operator XNumber(float v)
    {
        return new XNumber((double)v);
    }
    public static implicit operator XNumber(double v)
    {
        return new XNumber(v);
    }

    public static bool operator ==(XNumber d1, XNumber d2)
    {
        return d1.Num == d2.Num && d1.Exp == d2.Exp;
    }

    public static bool operator !=(XNumber d1, XNumber d2)
    {
        return d1.Num != d2.Num || d1.Exp != d2.Exp;
    }

    public static bool operator <(XNumber d1, XNumber d2)
    {
        // A product at or below zero means one side is zero or the signs differ, and then the
        // mantissa signs alone give the order: -5#3 < 2#-1 holds because -5 < 2.
        float sign = d1.Num * d2.Num;
        if (sign <= 0)
        {
            return d1.Num < d2.Num;
        }
        // Mantissas are normalised to [1, 10000), so with equal exponents the mantissas decide and
        // otherwise the larger exponent is the larger value (the smaller one for negatives), whatever
        // the exponents' signs: 0.5 (5000#-1) is above 0.05 (500#-1) and 0.00005 (5000#-2).
        if (d1.Exp == d2.Exp)
            return d1.Num < d2.Num;
        return d1.Num > 0 ? d1.Exp < d2.Exp : d1.Exp > d2.Exp;
    }

    public static bool operator >(XNumber d1, XNumber d2)
    {
        return d2 < d1;
    }

    public static bool operator <=(XNumber d1, XNumber d2)
    {
        return d1 == d2 || d1 < d2;
    }

    public static bool operator >=(XNumber d1, XNumber d2)
    {
        return d1 == d2 || d2 < d1;
    }


    public static XNumber operator +(XNumber d1, XNumber d2)
    {
        if (d1 == Zero)
        {
            return d2;
        }
        if (d2 == Zero)
        {
            return d1;
        }
        float numTmp = 0;
        int expTmp = 0;
        // Equal exponents add mantissas directly; otherwise the operand with the larger exponent
        // is scaled up to the smaller exponent. The constructor then renormalises the sum, which
        // is held in a float, so only about seven significant digits survive.
        if (d1.Exp == d2.Exp)
        {
            numTmp = d1.Num + d2.Num;
            expTmp = d1.Exp;
        }
        else if (d1.Exp > d2.Exp)
        {
            int delta = d1.Exp - d2.Exp;
            // Within the limit the scaled mantissa is at most 9999 × 10000^8, about 1e36, which
            // still fits in a float.
            if (delta > PRECISON)
            {
                //当相差指数超过阈值则约去较小的数
                return d1;
            }
            // 3#2 + 5#1: delta 1, 3 × 10000 + 5 = 30005 at exp 1, renormalised to 3.0005#2.
            numTmp = (float)(d1.Num * Math.Pow(NUMBASE, delta) + d2.Num);
            expTmp = d2.Exp;
        }
        else
        {
            int delta = d2.Exp - d1.Exp;
            if (delta > PRECISON)
            {
                return d2;
            }
            numTmp = (float)(d2.Num * Math.Pow(NUMBASE, delta) + d1.Num);
            expTmp = d1.Exp;            
        }
        XNumber newBigNum = new XNumber(numTmp, expTmp);
        return newBigNum;
    }

    public static XNumber operator -(XNumber d1, XNumber d2)
    {
        if (d1 == Zero)
        {
            // Zero minus d2 is d2 with its mantissa negated, which is still in normal form.
            return new XNumber(-d2.Num, d2.Exp);
        }
        if (d2 == Zero)
        {
            return d1;
        }
        float numTmp = 0;
        int expTmp = 0;
        // Unlike +, this scales the operand with the smaller exponent down to the larger exponent.
        // A difference of zero comes back as Zero through the constructor.
        if (d1.Exp == d2.Exp)
        {
            numTmp = d1.Num - d2.Num;
            expTmp = d1.Exp;
        }
        else if (d1.Exp > d2.Exp)
        {
            int delta = d1.Exp - d2.Exp;
            if (delta > PRECISON)
            {
                //当相差指数超过阈值则约去较小的数
                return d1;
            }
            // 1#2 - 5#1: 1 - 5/10000 = 0.9995 at exp 2, which the constructor turns into about
            // 9995#1.
            numTmp = d1.Num - (float)(d2.Num / Math.Pow(NUMBASE, delta));
            expTmp = d1.Exp;
        }
        else
        {
            int delta = d2.Exp - d1.Exp;
            if (delta > PRECISON)
            {
                // d2 outweighs d1 beyond the limit, so the result is just -d2.
                numTmp = -d2.Num;
                expTmp = d2.Exp;
            }
            else
            {
                numTmp = (float)(d1.Num / Math.Pow(NUMBASE, delta)) - d2.Num;
                expTmp = d2.Exp;
            }
        }
        XNumber newBigNum = new XNumber(numTmp, expTmp);
        return newBigNum;
    }

    public static XNumber operator *(XNumber d1, XNumber d2)
    {
        if (d1 == Zero || d2 == Zero)
        {
            return Zero;
        }
        if (d1 == One)
        {
            return d2;
        }
        if (d2 == One)
        {
            return d1;
        }
        float numTmp = 0;
        int expTmp = 0;

        // Mantissas multiply to a magnitude in [1, 1e8) and exponents add: 5000#1 × 3#2 gives
        // 15000 at exp 3, renormalised to 1.5#4.
        numTmp = d1.Num * d2.Num;
        expTmp = d1.Exp + d2.Exp;
        XNumber newBigNum = new XNumber(numTmp, expTmp);
        return newBigNum;
    }
    public static XNumber operator /(XNumber d1, XNumber d2)
    {
        // This test comes before the d2 == Zero test, so Zero divided by Zero is Zero.
        if (d1 == Zero)
        {
            return Zero;
        }
        if (d2 == One)
        {
            return d1;
        }
        if (d2 == Zero)
        {
            // Any non-zero value divided by Zero gives MaxValue, whatever the sign of d1.
            return MaxValue;
        }
        float numTmp = 0;
        int expTmp = 0;

        // The quotient's magnitude lies in (1e-4, 1e4): 2#1 / 4 gives 0.5 at exp 1, renormalised
        // to 5000#0.
        numTmp = d1.Num / d2.Num;
        expTmp = d1.Exp - d2.Exp;
        XNumber newBigNum = new XNumber(numTmp, expTmp);
        return newBigNum;
    }

    public static XNumber Pow(XNumber num, int exp)
    {
        // Zero to any power, 0 and negatives included, is Zero; after that, a zero exponent or a
        // base of One gives One.
        if (num == (XNumber)0)
            return (XNumber)0;
        if (exp == 0 || num == (XNumber)1)
            return (XNumber)1;

        XNumber newNum = num;
        if (exp < 0)
        {
            // A negative exponent inverts the base first, so Pow(2, -3) works on 0.5 (5000#-1).
            newNum = (XNumber)1 / newNum;
            exp = -exp;
        }
        if (exp == 1)
            return newNum;
        XNumber _res = (XNumber)1;
        int n = exp;

        // Square-and-multiply: each odd n multiplies the result by the current square, and the
        // loop stops at n == 1, leaving the last square for the product after it. With exp 6 the
        // result is b^2 and the base b^4, giving b^6.
        while (n > 1)
        {
            if ((n & 1) == 1) //如果是奇数
            {
                _res *= newNum;
            }
            n = n >> 1;
            newNum *= newNum;
        }
        XNumber res = _res * newNum;
        return res;
    }

    /// <summary>
    /// Splits the exponent into an integer part, handled by the integer Pow, and a fraction f. For
    /// f it takes Num^f and 10000^(Exp·f): the whole part of Exp·f becomes the exponent, and the
    /// remainder goes into the mantissa as 10000^remainder. For 4#1 to 0.5, 4^0.5 = 2 and Exp·f =
    /// 0.5, which gives exponent 0 and a factor of 100, so the result is 200.
    /// </summary>
    public static XNumber Pow(XNumber num, double exp)
    {
        if (exp < 0)
        {
            num = (XNumber)1 / num;
            exp = -exp;
        }
        XNumber num1 = (XNumber)1;
        if (num.Num == 0)
        {
            return (XNumber)0;
        }
        if (exp > 1)
        {
            int tinyExp = (int)exp;
            exp = exp - tinyExp;
            num1 = Pow(num, tinyExp);
        }
        else if (exp == 1)
        {
            return num;
        }
        else if (exp == 0)
        {
            return (XNumber)1;
        }

        double _num = Math.Pow(num.Num, exp);
        double expValue = num.Exp * exp;
        // The int cast truncates toward zero, so for a negative Exp the remainder is negative:
        // 1#-1 to 0.5 gives exponent 0 and a factor of 0.01.
        int expNum = (int)expValue;
        double _exp = expValue - expNum;
        double smallMathPow = Math.Pow(10000, _exp);
        _num *= smallMathPow;
        XNumber newNum0 = new XNumber((float)_num, expNum);

        XNumber output = newNum0 * num1;
        return output;
    }

    /// <summary>
    /// Reads the text ToString writes: "num#exp" or a plain number.
    /// </summary>
    public static bool TryParse(string str, out XNumber num)
    {
        num = Zero;
        if (string.IsNullOrEmpty(str)) return false;
        var parts = str.Trim().Split('#');
        float n; int e = 0; double d;
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        // Two parts go through the (float, int) constructor, so "15000#1" is renormalised to
        // 1.5#2, and one part is read as a double. More '#' signs or an unreadable part return
        // false, with num left as Zero.
        if (parts.Length == 2 && float.TryParse(parts[0], System.Globalization.NumberStyles.Float, inv, out n) && int.TryParse(parts[1], out e))
            num = new XNumber(n, e);
        else if (parts.Length == 1 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, inv, out d))
            num = new XNumber(d);
        else
            return false;
        return true;
    }

    /// <summary>
    /// The TryParse result is ignored, so unreadable text gives Zero.
    /// </summary>
    public static XNumber Perse(string str)
    {
        XNumber num;
        TryParse(str, out num);
        return num;
    }

    public static XNumber Ceiling(XNumber v)
    {
        if (v.Exp == 0)
            return new XNumber((double)Mathf.Ceil(v.Num));
        // For Exp 1 to 3 the value is rebuilt in float as Num × 10000^Exp, rounded up and
        // converted back: 1.23456#1 is 12345.6, which becomes 12346, stored as 1.2346#1.
        if (v.Exp > 0 && v.Exp < 4)
        {
            float expect = Mathf.Pow(10000, v.Exp);
            float expect_ceil = Mathf.Ceil(v.Num * expect);
            return (XNumber)expect_ceil;
        }
        // Any negative Exp returns One, and Exp 4 or more returns v unchanged.
        if (v.Exp < 0)
        {
            return (XNumber)1;
        }
        return v;
    }
    /// <summary>
    /// Follows Ceiling but rounds down, and any negative Exp returns Zero.
    /// </summary>
    public static XNumber Floor(XNumber v)
    {
        if (v.Exp == 0)
            return new XNumber((double)Mathf.Floor(v.Num));
        if (v.Exp > 0 && v.Exp < 4)
        {
            float expect = Mathf.Pow(10000, v.Exp);
            float expect_floor = Mathf.Floor(v.Num * expect);
            return (XNumber)expect_floor;
        }
        if (v.Exp < 0)
        {
            return (XNumber)0;
        }
        return v;
    }

}
