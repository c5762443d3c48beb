/*
 * Formats large numbers as short strings with Chinese myriad unit names appended. Both overloads
 * take units from the shared names array: the XNumber overload uses its exponent and mantissa
 * directly, and the double overload first reads them from scientific notation. Exponents beyond
 * the table are written as 衍 followed by a number.
 */
using System;
using UnityEngine;

public class ShowNumber
{

    /// <summary>
    /// Index i is the unit chosen when the exponent reaches entry i of whichever divider table is
    /// in use.
    /// </summary>
    static string[] names = { "万", "亿", "兆", "京", "垓", "秭", "极" };
    public static string ToString(XNumber xvalue, bool bfloor = true)
    {
        if (bfloor)
        {
            xvalue = XNumber.Floor(xvalue); 
        }
        int exp = xvalue.Exp;
        float num = xvalue.Num;
        string fileInfo = string.Empty;
        string unit = string.Empty;
        if (exp >= 19)
        {
            // From exponent 19 on, the unit is 衍 plus the raw exponent, for example 衍20, and no
            // table names are used.
            unit = "衍" + exp;
        }
        else if (exp >0 )
        {

            int[] dividertable = new int[] { 1, 2, 3, 4, 5, 6, 12 };
            while (exp > 0)
            {
                // Greedy split, largest divider first, with each name prepended: exp 7 takes 6 (秭)
                // and then 1 (万), giving 万秭.
                for (int i = dividertable.Length - 1; i >= 0; i--)
                {
                    if (exp >= dividertable[i])
                    {
                        exp -= dividertable[i];
                        unit = names[i] + unit;
                        break;
                    }
                }
            }
        }
        else if (exp == 0)
        {
            return num.ToString();
        }
        else
        {
            double dvalue = xvalue.ToValue();
            return string.Format("{0}", dvalue);
        }
        int integer = (int)num;
        int decimals = 0;
        // Values under 10 keep two decimal digits and values under 100 keep one. Adding 100 or 10
        // preserves a leading zero: decimals of 5 become 105, then "05" once Substring(1) drops
        // the added digit. Values of 100 and above show no decimals.
        if (integer < 10)
        {
            decimals = (int)((num - integer) * 100);
            if (decimals > 0)
            {
                decimals += 100;
            }
        }
        else if (integer < 100)
        {
            decimals = (int)((num - integer) * 10);
            if (decimals > 0)
            {
                decimals += 10;
            }
        }

        if (decimals > 0)
        {
            string decimalstr = decimals.ToString();
            decimalstr = decimalstr.Substring(1);
            // Trailing zeros are trimmed, so 3.5 passes through as 150, then "50", then "5", and
            // prints 3.5.
            for (; decimalstr.EndsWith("0") || decimalstr.EndsWith("."); decimalstr = decimalstr.Remove(decimalstr.Length - 1))
            {
            }
            if (!string.IsNullOrEmpty(decimalstr))
            {
                fileInfo = string.Format("{0}.{1}", integer, decimalstr);
            }
            else
            {
                fileInfo = integer.ToString();
            }

        }
        else
        {
            fileInfo = integer.ToString();
        }
        return fileInfo+unit; 
    }
    public static string ToString(double value)
    {
        if (double.IsNaN(value))
        {
            return "????";
        }
        // Scientific form supplies the parts: 123456789 gives "1.23457e+008", so Exp is 8 and Num
        // is 1.23457.
        string S = value.ToString("e5");

        int index = S.IndexOf("e");
        string Number = value.ToString();
        string unit = string.Empty;
        if (index >= 0)
        {

            int Exp = 0;
            float Num = 0;
            int.TryParse(S.Substring(index + 1), out Exp);
            float.TryParse(S.Substring(0, index), out Num);


            if (Exp >= 76)
            {
                // From 1e76 up, the exponent is split into fours and the remainder scales the
                // mantissa, so 1.5e77 gives 15 and 衍19.
                int exp = Exp % 4;
                Exp /= 4;
                exp = (int)Math.Pow(10, exp);
                Num *= exp;
                Number = Num.ToString();
                unit = "衍" + Exp.ToString();
            }
            else if (Exp<5)
            {
                Number = ((int)value).ToString();
            }
            else
            {
                // Units are taken greedily and the leftover exponent scales the mantissa, so 5e6
                // takes 万 for 4, keeps 500 and prints 500万.
                int[] dividertable = new int[] { 4, 8, 12, 16, 20, 24, 48 };


                while (Exp >= dividertable[0])
                {
                    for (int i = dividertable.Length - 1; i >= 0; i--)
                    {
                        if (Exp >= dividertable[i])
                        {
                            Exp -= dividertable[i];
                            unit = names[i] + unit;
                            break;
                        }
                    }
                }

                int exp = (int)Math.Pow(10, Exp);

                Num *= exp;
                Number = Num.ToString();
            }
            if (!string.IsNullOrEmpty(unit))
            {
                // With a unit present, the digits are cut to four characters and trailing zeros
                // and then a bare point are removed: 1.23457 becomes 1.23, so 123456789 prints
                // 1.23亿.
                if (Number.Length > 4)
                {
                    Number = Number.Substring(0, 4);
                }

                int d = Number.IndexOf(".");
                if (d>0)
                {
                    for (int i = Number.Length; i>=d; i--)
                    {
                        if (Number.LastIndexOf('0') == Number.Length - 1)
                        {
                            Number = Number.Remove(Number.Length - 1);
                        }
                        else
                        {
                            if (Number.LastIndexOf('.') == Number.Length - 1)
                            {
                                Number = Number.Remove(Number.Length - 1);
                            }
                            break;
                        }
                    }
                }
            }
        }
        return Number + unit;
    }

}
