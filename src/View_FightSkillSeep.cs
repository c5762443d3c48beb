/*
 * Shows an icon for every meridian on rings around the source fighter while the skill runs. Start
 * shows a tip and starts a frame timer that adds one icon per call. Update spins the rings each
 * frame and scales icons by their facing. Done removes all icons and gives the template back to
 * its group. The template found in the constructor is shared by every icon the timer adds.
 */
using UnityEngine;

// 杀人术
public class View_FightSkillSeep : FightSkillView
{
    UIFight m_ui;
    int curSkillIndex;
    int m_timerID;
    bool m_isPlaying;

    Transform m_root;
    Transform m_meridianRoot;
    Transform m_meridianGroup_low;
    Transform m_meridianGroup_mid;
    Transform m_meridianGroup_mid9;   //穴道9层
    Transform m_iconTmp;
    MeridianInfo[] m_meridians;

    float r_low = 16;
    float r_mid = 11;
    float r_mid9 = 8;

    public View_FightSkillSeep(FightSkill skill) : base(skill)
    {
        FightScene fightScene = SceneMgr.Instance.Current as FightScene;
        if (fightScene == null) return;
        // The source fighter's transform must hold a Skills child with Group_Low, whose Skill
        // child is the icon template.
        Transform role = fightScene.View.GetFighterTransform(m_skill.CurSource.UID);
        m_root = role;

        m_meridianRoot = m_root.Find("Skills");
        m_meridianRoot.gameObject.SetActive(true);
        m_meridianGroup_low = m_meridianRoot.Find("Group_Low");
        m_meridianGroup_mid = m_meridianRoot.Find("Group_Mid");
        m_meridianGroup_mid9 = m_meridianRoot.Find("Group_Mid9");
        m_iconTmp = m_meridianGroup_low.Find("Skill");
        // Detaching the template keeps it out of Group_Low's child count used by m_reset and out
        // of RemoveChilds in Done; Done puts it back, so a later constructor finds it again.
        m_iconTmp.parent = null;
        m_iconTmp.gameObject.SetActive(false);
        m_iconTmp.eulerAngles = Vector3.zero;

        m_meridians = MeridianCore.Instance.GetAllMeridianInfo();
    }

    void m_timer()
    {
        // Adds one meridian icon per call; after the last one the timer is cancelled and its id
        // zeroed.
        if (curSkillIndex < m_meridians.Length)
        {
            m_addIconView(m_meridians[curSkillIndex]);
            curSkillIndex++;
        }
        else
        {
            XTimer.CancelCall(m_timerID);
            m_timerID = 0;
        }
    }

    public override void Start(SkillBaseInfo skill)
    {
        // Value is shown as a percentage, e.g. 0.15 shows +15%.
        UIFlyTips.ShowTips(string.Format("经脉攻击+{0}%", skill.EffectInfos[0].Value*100), Color.green);
        // A timer left from an earlier Start is cancelled so two timers don't add icons at once.
        if (m_timerID > 0)
        {
            XTimer.CancelCall(m_timerID);
        }
        curSkillIndex = 0;
        m_isPlaying = true; 
        m_timerID = XTimer.FrameCall(m_timer,0,1, int.MaxValue, float.MaxValue);
    }

    public override void Update(SkillBaseInfo skill)
    {
        if (m_meridianGroup_low == null) return;
        float deltaRotY = 0;
        // Group_Low turns 30 degrees per second about y; the other groups turn the opposite way.
        float speed = 30;
        deltaRotY = speed*Time.deltaTime;
        m_meridianGroup_low.Rotate(new Vector3(0, deltaRotY, 0));
        foreach (Transform t in m_meridianGroup_low)
        {
            // Each child's world y angle is folded to 0..180 and mapped to scale 1 at 0 and 0.5 at
            // 180; e.g. 270 folds to 90 and gives 0.75, so icons turned away look smaller.
            var tv = t.eulerAngles;
            float y = tv.y;
            y = Mathf.Abs(y);
            if (y > 180)
            {
                y = 360 - y;
            }
            y = Mathf.Abs(y);
            y = y / 180;
            float s = 1 - y * 0.5f;
            t.localScale = new Vector3(s, s, 1);
        }
        if (m_meridianGroup_mid != null)
        {
            m_meridianGroup_mid.Rotate(new Vector3(0, -deltaRotY, 0));
            foreach (Transform t in m_meridianGroup_mid)
            {
                var tv = t.eulerAngles;
                float y = tv.y;
                y = Mathf.Abs(y);
                if (y > 180)
                {
                    y = 360 - y;
                }
                y = Mathf.Abs(y);
                y = y / 180;
                float s = 1 - y * 0.5f;
                t.localScale = new Vector3(s, s, 1);
            }
        }
        // Without the inner group the method stops here, after the other two rings are done.
        if (m_meridianGroup_mid9 == null) return;
        m_meridianGroup_mid9.Rotate(new Vector3(0, -deltaRotY, 0));
        foreach (Transform t in m_meridianGroup_mid9)
        {
            var tv = t.eulerAngles;
            float y = tv.y;
            y = Mathf.Abs(y);
            if (y > 180)
            {
                y = 360 - y;
            }
            y = Mathf.Abs(y);
            y = y / 180;
            float s = 1 - y * 0.5f;
            t.localScale = new Vector3(s, s, 1);
        }
    }

    public override void Done(SkillBaseInfo skill)
    {
        // Does nothing unless Start has run since the last Done, so repeated calls are harmless.
        if (!m_isPlaying) return;
        if (m_meridianGroup_mid != null) m_meridianGroup_mid.RemoveChilds();
        if (m_meridianGroup_low != null) m_meridianGroup_low.RemoveChilds();
        if (m_meridianGroup_mid9 != null) m_meridianGroup_mid9.RemoveChilds();
        m_iconTmp.parent = m_meridianGroup_low;
        m_isPlaying = false;
    }

    void m_addIconView(MeridianInfo meridian)
    {
        if (m_iconTmp == null)
        {
            Debug.LogError("战斗技能skillspeed icon为空");
            return;
        }

        // IDs above 33 go to the inner ring (radius 8), 21 to 33 to the middle ring (radius 11),
        // the rest to the outer ring (radius 16).
        Transform group = m_meridianGroup_low;
        float r = r_low;
        if (meridian.ID > 33)
        {
            group = m_meridianGroup_mid9;
            r = r_mid9;
        }else if (meridian.ID > 20)
        {
            group = this.m_meridianGroup_mid;
            r = this.r_mid;
        }
        if (group == null) return;

        string idx = meridian.ID.ToString();
        // An icon already present for this ID is reused; only a newly made icon triggers a
        // re-layout of its ring.
        Transform child = group.Find(idx);
        SpriteRenderer sr = null;
        if (child == null)
        {
            child = Transform.Instantiate<Transform>(m_iconTmp);
            child.parent = group;
            child.localScale = Vector3.one;
            child.gameObject.SetActive(true);
            child.name = meridian.ID.ToString();

            sr = child.GetChild<SpriteRenderer>("Icon");
            if (sr == null) return;

            Sprite sp = ResourceMgr.Load<Sprite>(meridian.Icon);
            if (sp == null) return;
            sr.sprite = sp;
            m_reset(group,r);
        }

        sr = child.GetChild<SpriteRenderer>("Icon");
        if (sr == null) return;
        // Hurt meridians are tinted red.
        if (meridian.IsHurt)
        {
            sr.color = Color.red;
        }
    }

    //从0到360度
    void m_reset(Transform group,float r)
    {
        if (m_meridians.Length == 0) return;
        // Spreads the ring's children evenly: with 4 children, child 0 sits at (0, 0, -r) and
        // child 1 at 90 degrees, at (r, 0, 0) with y rotation -90.
        float deltaAngle = 360f / group.childCount;   //平均角度
        for (int i = 0; i < group.childCount; i++)
        {
            Transform t = group.GetChild(i);
            float angle = deltaAngle * i * Mathf.Deg2Rad;
            float x = r * Mathf.Sin(angle);
            float y = r * Mathf.Cos(angle);

            t.localPosition = new Vector3(x, 0, -y);
            t.localEulerAngles = new Vector3(0, -deltaAngle * i, 0);
        }
    }

}
