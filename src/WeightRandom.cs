/*
 * Picks items at random with chances proportional to weights read once through a callback. The
 * constructor turns the weights into fractions of their sum. The single pick walks those fractions
 * against one random value, and the multi-pick repeats that walk, leaving chosen items out when
 * IsDeleteSelected is set. PickIndex records the index of the latest pick.
 */
using System;
using UnityEngine;

public class WeightRandom<T>
{
    public delegate double GetNumHandle(T item);
    float[] m_rates;
    T[] m_items;

    public bool IsDeleteSelected = true;
    public WeightRandom(T[] items, GetNumHandle numHandle)
    {
        if (items != null && items.Length > 0 && numHandle != null)
        {
            m_items = items;

            double total = 0;

            double[] rates = new double[items.Length];

            for (int i = 0; i < items.Length; i++)
            {
                double rate = numHandle(items[i]);
                // Negative weights count as zero. If every weight is zero or less, m_rates stays
                // null, and Random() returns default while Random(count) returns null.
                if (rate < 0)
                {
                    rate = 0;
                }
                total += rate;
                rates[i] = rate;
            }

            if (total <= 0)
            {
                return;
            }

            m_rates = new float[items.Length];

            for (int i = 0; i < items.Length; i++)
            {
                float rate = (float)(rates[i] / total);
                m_rates[i] = rate;
            }
        }
    }

    public int PickIndex { get; private set; }

    public T Random()
    {
        if (m_rates == null)
        {
            return default(T);
        }
        // This reseeds Unity's shared generator with a fresh seed, which also affects other users of
        // UnityEngine.Random.
        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
        float rValue = UnityEngine.Random.value;
        for (int i = 0; i < m_rates.Length; i++)
        {
            // Weights 1 and 3 give rates 0.25 and 0.75. A value of 0.3 stays above zero after the
            // first item and drops below it on the second, so index 1 is chosen.
            rValue -= m_rates[i];
            if (rValue <= 0)
            {
                PickIndex = i;
                return m_items[i];
            }
        }
        return default(T);
    }

    public T[] Random(int count)
    {
        if (m_rates == null)
        {
            return null;
        }
        if (count <= 0)
        {
            return null;
        }
        // With removal on, asking for at least as many items as exist returns the constructor's
        // own array rather than a random selection.
        if (count >= m_items.Length && IsDeleteSelected)
        {
            return m_items;
        }



        UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());

        T[] ret = new T[count];

        bool[] selected = new bool[m_items.Length];
        int ramdomed = 0;
        float totalrate = 1;
        while (ramdomed < count)
        {
            float rValue = UnityEngine.Random.Range(0, totalrate);
            for (int i = 0; i < m_rates.Length; i++)
            {
                if (selected[i])
                {
                    continue;
                }
                float rate = m_rates[i];
                rValue -= rate;
                if (rValue <= 0)
                {
                    PickIndex = i;
                    ret[ramdomed++] = m_items[i];
                    if (IsDeleteSelected)
                    {
                        selected[i] = true;
                        // Taking the picked rate out of totalrate narrows the next range to the
                        // weight still unpicked, so later picks stay proportional among the
                        // remaining items.
                        totalrate -= rate;
                    }
                    break;
                }
            }
        }

        return ret;
    }
}
