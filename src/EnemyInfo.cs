using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One enemy place of UIMazeInfo: the enemy's icon, name and level, hidden when nobody stands there.
/// </summary>
public class EnemyInfo
{
    Transform m_ui;

    public EnemyInfo(Transform t)
    {
        m_ui = t;
    }

    public void SetRole(IBattleRole role)
    {
        IRole r = role as IRole;
        m_ui.gameObject.SetActive(r != null);
        if (r == null)
            return;
        Text name = m_ui.GetChild<Text>("Name");
        if (name != null)
            name.text = r.Name;
        Text level = m_ui.GetChild<Text>("Level");
        if (level != null)
            level.text = string.Format("Lv.{0}", r.Level);
        Image icon = m_ui.GetChild<Image>("Icon");
        if (icon != null)
            icon.sprite = ResourceMgr.Load<Sprite>(r.Icon);
    }
}
