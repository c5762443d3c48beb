using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating damage numbers under one holder: each Add shows a number that rises and is gone after
/// a second; a critical hit shows "暴击".
/// </summary>
public class DamageFly
{
    const float Life = 1f;
    const float Speed = 100f;

    Transform m_root;
    List<Text> m_texts = new List<Text>();
    List<float> m_lifes = new List<float>();

    public DamageFly(Transform root)
    {
        m_root = root;
    }

    public void Add(XNumber damage, bool bcrit)
    {
        GameObject obj = new GameObject("Damage");
        obj.transform.SetParent(m_root, false);
        Text t = obj.AddComponent<Text>();
        t.text = (bcrit ? "暴击 -" : "-") + ShowNumber.ToString(damage, true);
        m_texts.Add(t);
        m_lifes.Add(Life);
    }

    public void Update(float deltaTime)
    {
        for (int i = m_texts.Count - 1; i >= 0; i--)
        {
            m_lifes[i] -= deltaTime;
            if (m_lifes[i] <= 0)
            {
                GameObject.Destroy(m_texts[i].gameObject);
                m_texts.RemoveAt(i);
                m_lifes.RemoveAt(i);
                continue;
            }
            m_texts[i].transform.localPosition += new Vector3(0, Speed * deltaTime, 0);
        }
    }
}
