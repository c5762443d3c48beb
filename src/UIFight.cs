/*
 * Drives the battle screen for a FightScene passed as the first open parameter. Init wires the
 * close button, optional damage popups under the Self and Enemy nodes, and a scroll list of skill
 * buttons. Open binds the scene, its view and the local FightSide. The scene then pushes names,
 * HP, skills, damage and dao flights in through the public setters. Each per-side setter compares
 * the given side with the stored self side, so any other side goes to the Enemy subtree. OnOpen
 * must run first, because skill clicks and side routing read the fields it sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFight : Window
{
    FightScene m_scene;
    FightSceneView m_view;
    FightSide m_selfSide;

    DamageFly m_selfDamageFly;
    DamageFly m_enemyDamageFly;

    XScrollView m_skillsView;

    public UIFight()
    {
    }

    /// <summary>
    /// Returns false when the SkillButtonList child is missing or the scroll view can't be added.
    /// The close button and damage popups are optional and stay null when their nodes are absent.
    /// </summary>
    protected override bool OnInit()
    {
        Button close = UnityEx.GetChild<Button>(transform, "Close");
        if (close != null)
        {
            // m_scene is read at click time, so a click before any scene is bound does nothing.
            close.onClick.AddListener(delegate()
            {
                if (m_scene != null)
                {
                    m_scene.EndFight();
                }
            });
        }
        Transform trSelfFly = transform.Find("Self/FlyDamage");
        if (trSelfFly != null)
        {
            m_selfDamageFly = new DamageFly(trSelfFly);
        }
        Transform trEnemyFly = transform.Find("Enemy/FlyDamage");
        if (trEnemyFly != null)
        {
            m_enemyDamageFly = new DamageFly(trEnemyFly);
        }
        Transform buttons = transform.Find("SkillButtonList");
        if (buttons == null)
        {
            return false;
        }
        m_skillsView = UnityEx.SafeAddComponent<XScrollView>(buttons.gameObject);
        if (m_skillsView == null)
        {
            return false;
        }
        m_skillsView.OnShow = m_showItem;
        return base.OnInit();
    }

    /// <summary>
    /// Fails when the first parameter isn't a FightScene, leaving the previous scene, view and side
    /// in place.
    /// </summary>
    protected override bool OnOpen(object[] param)
    {
        m_scene = GetParamAt(param, 0) as FightScene;
        if (m_scene == null)
        {
            return false;
        }
        m_view = m_scene.View;
        m_selfSide = m_view.SelfSide;
        // Drops skill buttons from any earlier fight, so SetSkills has to be called after open to
        // fill the list again.
        m_skillsView.Clear();
        FlyDaoManager.Instance.StandLine = new Vector3(25, 8, 0);
        return true;
    }

    /// <summary>
    /// Adds, initialises and hooks up a FightSkillButton only the first time an item's UI lacks
    /// one, so the click callback is attached once per UI object. SetInfo then refreshes the shown
    /// data every time the item is shown.
    /// </summary>
    void m_showItem(XScrollItem item)
    {
        FightSkillButton btn = item.UI.GetComponent<FightSkillButton>();
        if(btn == null)
        {
            btn = item.UI.gameObject.AddComponent<FightSkillButton>();
            btn.Init();
            // Only an Idle skill reaches UseSkill. Lock, Active and CD each show their own tip,
            // and any other state does nothing.
            btn.ClickCallback = delegate(FightSkillInfo skill)
            {
                if (skill.State == SkillState.Lock)
                {
                    UIFlyTips.ShowTips("该技能还没学习哦");
                }
                if(skill.State == SkillState.Active)
                {
                    UIFlyTips.ShowTips("技能正在使用...");
                }
                if(skill.State == SkillState.CD)
                {
                    UIFlyTips.ShowTips("技能正在冷却...");
                }
                if(skill.State == SkillState.Idle)
                {
                    m_scene.UseSkill(skill.ID);
                }
            };
        }
        // Data that isn't a FightSkillInfo arrives at SetInfo as null.
        FightSkillInfo info = item.Data as FightSkillInfo;
        btn.SetInfo(info);
    }

    /// <summary>
    /// Appends without clearing and skips null entries. A null array, or a view that OnInit never
    /// created, is ignored.
    /// </summary>
    public void SetSkills(FightSkillInfo[] skills)
    {
        if (m_skillsView == null || skills == null)
        {
            return;
        }
        for (int i = 0; i < skills.Length; ++i)
        {
            FightSkillInfo info = skills[i];
            if(info != null)
            {
                m_skillsView.Add(info);
            }
        }
    }

    /// <summary>
    /// Damage for any side other than the stored self side goes to the enemy popup.
    /// </summary>
    public void FlyDamage(FightSide s, XNumber d, bool bcrit)
    {
        if (s == m_selfSide)
        {
            if (m_selfDamageFly != null)
            {
                m_selfDamageFly.Add(d, bcrit);
            }
        }
        else
        {
            if (m_enemyDamageFly != null)
            {
                m_enemyDamageFly.Add(d, bcrit);
            }
        }
    }

    /// <summary>
    /// Both popups are stepped by the same frame delta whether or not they hold anything.
    /// </summary>
    void Update()
    {
        if (m_selfDamageFly != null)
        {
            m_selfDamageFly.Update(Time.deltaTime);
        }
        if (m_enemyDamageFly != null)
        {
            m_enemyDamageFly.Update(Time.deltaTime);
        }
    }

    public void SetName(FightSide s, string value)
    {
        // For example, the self side writes to Self/Name and any other side writes to Enemy/Name.
        string path = (s == m_selfSide) ? "Self" : "Enemy";
        Text txt = UnityEx.GetChild<Text>(transform, string.Format("{0}/Name", path));
        if (txt != null)
        {
            txt.text = value;
        }
    }

    public void SetTitle(FightSide s, string value)
    {
        string path = (s == m_selfSide) ? "Self" : "Enemy";
        Text txt = UnityEx.GetChild<Text>(transform, string.Format("{0}/Title", path));
        if (txt != null)
        {
            txt.text = value;
        }
    }

    public void SetHp(FightSide s, XNumber value)
    {
        string path = (s == m_selfSide) ? "Self" : "Enemy";
        Text txt = UnityEx.GetChild<Text>(transform, string.Format("{0}/Hp/Num", path));
        if (txt != null)
        {
            txt.text = ShowNumber.ToString(value,true);
        }
    }

    /// <summary>
    /// value is written as the fill fraction of the side's Hp/Fill image; no range check is done
    /// here.
    /// </summary>
    public void SetHpProcess(FightSide s, float value)
    {
        string path = (s == m_selfSide) ? "Self" : "Enemy";
        Image img = UnityEx.GetChild<Image>(transform, string.Format("{0}/Hp/Fill", path));
        if (img != null)
        {
            img.fillAmount = value;
        }
    }

    public void SetMapName(string name)
    {
        Text txt = UnityEx.GetChild<Text>(transform, "Map/Name");
        if (txt != null)
        {
            txt.text = name;
        }
    }

    /// <summary>
    /// The "dao" tip only appears when FlyDaoManager invokes the completion callback, not when the
    /// flight starts.
    /// </summary>
    public void FlyDao(Vector3 pstart,Vector3 ptarget,XNumber dao)
    {
        FlyDaoManager.Instance.FlyDao(pstart, ptarget, delegate()
        {
            UIFlyTips.ShowTips(string.Format("道行+{0}", ShowNumber.ToString(dao, true)));
        });
    }
}
