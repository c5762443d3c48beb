/*
 * Shows six growth values as a polygon chart with a label per axis. Indices 0 to 5 are BodyHP,
 * BodyAT, BodyDF, SoulDF, SoulAT and SoulHP, and the labels, attribute descriptions and values
 * arrays all use that order.
 */
using UnityEngine;
using UnityEngine.UI;

internal class UIGrowPanelCtrl
{
    Transform transform;
    UIPolygon m_polygon;
    Text[] m_names;
    BattleAttributeDesc[] firsAttrDesc;

    /// <summary>
    /// A null transform leaves every field unset. AttrsID is filled by its initializer before this
    /// body runs, so the descriptions can be read here.
    /// </summary>
    public UIGrowPanelCtrl(Transform t)
    {
        if (t == null)
            return;

        transform = t;

        m_polygon = t.GetChild<UIPolygon>("Polygon/GrowValue");


        m_names = new Text[6];

        m_names[5] = t.GetChild<Text>("SHP/Num");
        m_names[4] = t.GetChild<Text>("SAT/Num");
        m_names[3] = t.GetChild<Text>("SDF/Num");
        m_names[0] = t.GetChild<Text>("BHP/Num");
        m_names[1] = t.GetChild<Text>("BAT/Num");
        m_names[2] = t.GetChild<Text>("BDF/Num");

        firsAttrDesc = new BattleAttributeDesc[AttrsID.Length];
        for (int i = 0; i < AttrsID.Length; ++i)
        {
            firsAttrDesc[i] = BattleAttributeDesc.GetEffectDesc(AttrsID[i]);
        }

    }

    BattleAttributeIDS[] AttrsID = new BattleAttributeIDS[]{
            BattleAttributeIDS.hp_body_add,
            BattleAttributeIDS.at_body_add,
            BattleAttributeIDS.df_body_add,
            BattleAttributeIDS.df_soul_add,
            BattleAttributeIDS.at_soul_add,
            BattleAttributeIDS.hp_soul_add,
        };

    /// <summary>
    /// max starts at 3 and rises to the largest value; with percent, each value is divided by it,
    /// so 1.5 and 4.5 become 0.33 and 1, while values all at most 3 are scaled against 3. Label
    /// numbers use value * 100 truncated, so 1.25 shows as 125.
    /// </summary>
    public void SetGrow(BaseAttributeGrow growValues, bool showValue, bool percent = true, float max = 3.0f)
    {
        float[] values = new float[6]{
            growValues.BodyHP,
            growValues.BodyAT,
            growValues.BodyDF,
            growValues.SoulDF,
            growValues.SoulAT,
            growValues.SoulHP
        };


        for (int i = 0; i < values.Length; ++i)
        {
            if (values[i] > max)
                max = values[i];
        }

        //刷新描述
        if (showValue)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                Text t = m_names[i];
                if (t != null)
                    t.text = string.Format("{0}{1}", firsAttrDesc[i].Name ,firsAttrDesc[i].ValueString((int)(values[i] * 100), false));
            }
        }
        else
        {
            for (int i = 0; i < values.Length; ++i)
            {
                Text t = m_names[i];
                if (t != null)
                    t.text = firsAttrDesc[i].Name;
            }
        }

        if (percent && max > 0)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] = values[i] / max;
            }
        }

        m_polygon.values = values;
    }
}
