using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A radar polygon: one corner per value, each value (0..1) being the distance of its corner from
/// the centre. New values mark the mesh for rebuilding.
/// </summary>
public class UIPolygon : Graphic
{
    float[] m_values = new float[0];

    public float[] values
    {
        get { return m_values; }
        set
        {
            m_values = value;
            SetVerticesDirty();
        }
    }
}
