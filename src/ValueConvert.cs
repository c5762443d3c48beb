/*
 * Tries the target type's cases in a fixed order and takes the first that applies: null, already
 * the right type, string, enum, XNumber, bool, array from a Lua table, then primitives and
 * decimal. An XNumber value is unwrapped first. Parse and conversion errors are caught and become
 * false. Types matching no case also give false. The generic overload only casts the boxed result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Converts script and saved values to the types the configs declare. Lua numbers arrive as
/// double and tables as SLua.LuaTable. Handles: the same type, string, bool, enums (by name or by
/// number), XNumber ("num#exp" text or a number), the number types, and arrays from a Lua table.
/// Returns false, with the default value, when the value does not convert.
/// </summary>
public static class ValueConvert
{
    public static bool Convert<T>(object v, out T result)
    {
        object o;
        if (Convert(v, typeof(T), out o))
        {
            result = (T)o;
            return true;
        }
        result = default(T);
        return false;
    }

    public static bool Convert(object v, Type type, out object result)
    {
        result = null;
        if (type == null) return false;
        try
        {
            if (v == null)
            {
                // IsValueType is true for Nullable types too, so null converts only to reference
                // types.
                if (type.IsValueType) return false;
                return true;
            }
            if (type.IsInstanceOfType(v))
            {
                result = v;
                return true;
            }
            if (type == typeof(string))
            {
                // Invariant culture keeps 1.5 as "1.5" whatever the machine's culture.
                result = (v is IFormattable f) ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
                return true;
            }
            if (v is XNumber xv)
            {
                v = xv.ToValue();
            }
            if (type.IsEnum)
            {
                if (v is string es)
                {
                    // Case-insensitive; number text such as "3" also parses, and an unknown name
                    // throws and ends as false.
                    result = Enum.Parse(type, es.Trim(), true);
                    return true;
                }
                // Enum.ToObject accepts numbers the enum does not define, and Convert.ToInt64
                // rounds a double to the nearest integer, so 2.7 gives 3.
                result = Enum.ToObject(type, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return true;
            }
            if (type == typeof(XNumber))
            {
                if (v is string xs)
                {
                    XNumber x;
                    if (!XNumber.TryParse(xs, out x)) return false;
                    result = x;
                    return true;
                }
                result = new XNumber(System.Convert.ToDouble(v, CultureInfo.InvariantCulture));
                return true;
            }
            if (type == typeof(bool))
            {
                if (v is string bs)
                {
                    bs = bs.Trim();
                    bool b;
                    // "True" or "false" in any case first, then number text where nonzero is true:
                    // "0" is false, "2.5" is true, "yes" fails.
                    if (bool.TryParse(bs, out b)) { result = b; return true; }
                    double d;
                    if (!double.TryParse(bs, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                    result = d != 0;
                    return true;
                }
                result = System.Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
                return true;
            }
            if (type.IsArray && v is SLua.LuaTable tb)
            {
                var elemType = type.GetElementType();
                var list = new List<object>();
                foreach (var pair in tb)
                {
                    object e;
                    // Each element is converted by this same method; one element that fails makes
                    // the whole array fail.
                    if (!Convert(pair.value, elemType, out e)) return false;
                    list.Add(e);
                }
                var array = Array.CreateInstance(elemType, list.Count);
                for (int i = 0; i < list.Count; ++i) array.SetValue(list[i], i);
                result = array;
                return true;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (v is string ns)
                {
                    double d;
                    if (!double.TryParse(ns.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                    v = d;
                }
                // Bool becomes 1 or 0 so ChangeType can turn it into any number type.
                if (v is bool bv) v = bv ? 1 : 0;
                // Whole-number types cut the fraction off, as a C# cast does: 2.7 gives 2.
                if (type != typeof(float) && type != typeof(double) && type != typeof(decimal) && (v is double || v is float))
                {
                    v = Math.Truncate(System.Convert.ToDouble(v, CultureInfo.InvariantCulture));
                }
                // A value out of the target's range throws, so 300 to byte ends as false; "-2.7"
                // to int gives -2 after truncation.
                result = System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
                return true;
            }
        }
        catch (Exception)
        {
        }
        // Reached by an exception or by a target type that matches none of the cases above.
        result = null;
        return false;
    }
}
