/*
 * Maps a skill's ID to a view object whose Start, Update and Done hooks FightSceneView attaches to
 * the skill, and whose Clear runs when the fight view hides. Unknown IDs get the base view, whose
 * hooks do nothing. The two bonus views show a green floating tip with the effect value as a
 * percentage. The clone view makes a tinted, enlarged copy of the caster's body together with a
 * looping effect, and pulses the copy on each skill update. The multiplier view chains two
 * animations into a ring of red trails around the caster, which fly to the target when the skill
 * is done.
 */
using System;
using UnityEngine;


public class FightSkillView : ISkillPerform
{
    /// <summary>
    /// Supplies CurSource and CurTarget, which the views use to find fighter transforms.
    /// </summary>
    protected FightSkill m_skill;
    protected FightSkillView(FightSkill skill)
    {
        m_skill = skill;
    }

    /// <summary>
    /// Only these six IDs get a dedicated view; any other ID falls through to the empty base view.
    /// </summary>
    public static FightSkillView GetSkillView(FightSkill skill)
    {
        int id = skill.ID;
        switch (id)
        {
            case 10001:
                return new View_FightMultyPower(skill);
            case 10002:
                return new View_FightMultyClone(skill);
            case 10003:
                return new View_FightCrit(skill);
            case 10004:
                return new View_FightSkillSeep(skill);
            case 10005:
                return new View_FightBasePower(skill);
            case 10006:
                return new View_FightTapDao(skill);
            default:
                return new FightSkillView(skill);
        }
    }

    public virtual void Start(SkillBaseInfo skill)
    {

    }

    public virtual void Done(SkillBaseInfo skill)
    {

    }

    public virtual void Update(SkillBaseInfo skill)
    {

    }

    public virtual void Clear()
    {

    }
}

/// <summary>
/// 战斗基础攻击加成技能
/// </summary>
public class View_FightBasePower : FightSkillView
{
    public View_FightBasePower(FightSkill skill) : base(skill)
    {
    }


    public override void Start(SkillBaseInfo skill)
    {
        // The effect value is shown multiplied by 100, e.g. 0.25 shows as 25.
        UIFlyTips.ShowTips(string.Format("点击伤害+{0}%", skill.EffectInfos[0].Value * 100), Color.green);
    }
}


/// <summary>
/// 战斗暴击加成技能
/// </summary>
public class View_FightCrit : FightSkillView
{
    public View_FightCrit(FightSkill skill) : base(skill)
    {
    }

    public override void Start(SkillBaseInfo skill)
    {
        // The effect value is shown as a percentage, as in the base power view.
        UIFlyTips.ShowTips(string.Format("暴击伤害+{0}%", skill.EffectInfos[0].Value * 100), Color.green);
    }
}

/// <summary>
/// 战斗连击技能
/// </summary>
public class View_FightMultyClone : FightSkillView
{
    Transform m_root = null;
    Transform m_clone = null;
    XYZAnimation m_practiceAni;
    bool m_inited = false;
    /// <summary>
    /// Stores the effect animation's frame count from m_init.
    /// </summary>
    int m_maxFrame = 1;
    /// <summary>
    /// Scale of the body copy: set to 2.2 on start and on each update, then decayed back to 2 by
    /// m_onTimer.
    /// </summary>
    float m_cloneScale = 2;
    /// <summary>
    /// -1 means no frame timer is registered; Done and Clear cancel only ids above 0.
    /// </summary>
    int m_timerID = -1;

    public View_FightMultyClone(FightSkill skill) : base(skill)
    {
        GameObject tmp = new GameObject("Fight_view_multy_clone");
        m_root = tmp.transform;
    }

    /// <summary>
    /// Returns early, leaving the copy unset, unless the current scene is a FightScene. It copies
    /// the caster's Body next to the original, moves it 2 up and 5 back, enlarges it and tints it
    /// orange at half alpha. It then sets up a looping effect that pauses at each frame callback,
    /// so it only advances when Update calls Resume.
    /// </summary>
    void m_init()
    {
        SceneBase curScene = SceneMgr.Instance.Current;
        if (curScene == null)
        {
            return;
        }

        FightScene fScene = curScene as FightScene;
        if (fScene == null)
        {
            return;
        }

        Transform fTF = fScene.View.GetFighterTransform(m_skill.CurSource.UID);
        Transform bodyRoot = fTF.Find("Body");

        m_clone = UnityEngine.Object.Instantiate(bodyRoot, bodyRoot.parent);

        Vector3 pos = bodyRoot.position;
        pos.z += 5;
        pos.y += 2;
        m_clone.position = pos;
        m_clone.localScale = new Vector3(2, 2, 1);

        SpriteRenderer sr = m_clone.transform.GetChild<SpriteRenderer>(string.Empty);
        if (sr != null)
        {
            Color newColor = new Color(1, 0.7f, 0, 0.5f);
            sr.color = newColor;
        }

        XYZAnimation aTemp = ResourceMgr.LoadPrefab<XYZAnimation>("Process_End");
        m_practiceAni = GameObject.Instantiate(aTemp) as XYZAnimation;
        m_practiceAni.Loop = AnimationLoopType.Loop;
        m_practiceAni.Scale = new Vector3(2, 4, 1);
        m_practiceAni.transform.localPosition = new Vector3(0, 0, 0);
        m_practiceAni.AutoPlay = false;
        m_practiceAni.Forward = false;
        m_practiceAni.OnFrameCallBack = (f) =>
        {
            m_practiceAni.Pause();
        };
        m_maxFrame = m_practiceAni.GetFrameCount();

        m_clone.gameObject.SetActive(false);
        m_inited = true;
    }

    /// <summary>
    /// Runs every frame: the scale drops by Time.deltaTime until it reaches 2, e.g. from 2.2 to 2
    /// in about 0.2 s, and is written to the copy each frame.
    /// </summary>
    void m_onTimer()
    {
        if (m_cloneScale > 2f)
        {
            m_cloneScale -= Time.deltaTime * 1.0f;
        }
        m_clone.localScale = Vector3.one * m_cloneScale;
    }

    /// <summary>
    /// Acts only on an Active skill. It sets the effect's FPS from the first effect value, shows
    /// the copy at 2.2 scale and starts the per-frame shrink timer.
    /// </summary>
    public override void Start(SkillBaseInfo skill)
    {
        if (skill == null || skill.State != SkillState.Active)
        {
            return;
        }

        m_init();
        m_practiceAni.FPS = (int)skill.EffectInfos[0].Value;
        m_clone.gameObject.SetActive(true);
        m_practiceAni.Play();
        m_cloneScale = 2.2f;
        m_timerID = XTimer.FrameCall(m_onTimer, 0, 1, int.MaxValue);

    }

    /// <summary>
    /// On each effect tick, while the skill is Active and has a source, it lets the effect advance,
    /// pops the copy back to 2.2 and flies a silent particle from the caster's side.
    /// </summary>
    public override void Update(SkillBaseInfo skill)
    {
        if (skill == null || skill.State != SkillState.Active)
        {
            return;
        }

        if (m_skill.CurSource == null)
        {
            return;
        }

        m_practiceAni.Resume();
        m_cloneScale = 2.2f;
        m_clone.localScale = Vector3.one * m_cloneScale;
        SceneBase curScene = SceneMgr.Instance.Current;
        if (curScene == null)
        {
            return;
        }

        FightScene fScene = curScene as FightScene;
        if (fScene == null)
        {
            return;
        }
        fScene.View.FlyQiAni(m_skill.CurSource.Info, false, null);
    }

    public override void Done(SkillBaseInfo skill)
    {
        m_clone.gameObject.SetActive(false);
        m_practiceAni.Stop();
        if (m_timerID > 0)
        {
            XTimer.CancelCall(m_timerID);
        }
    }

    /// <summary>
    /// Null-checked because Clear can run without Start ever having created the copy or the effect.
    /// </summary>
    public override void Clear()
    {
        if( m_clone != null)
        {
            m_clone.gameObject.SetActive(false);
        }
        if (m_practiceAni != null)
        {
            m_practiceAni.Stop();
        }
        if (m_timerID > 0)
        {
            XTimer.CancelCall(m_timerID);
        }
    }
}


/// <summary>
/// 战斗倍率增幅技能
/// </summary>
public class View_FightMultyPower : FightSkillView
{

    Transform m_root = null;
    XYZAnimation m_ani = null;
    XYZAnimation m_ani2 = null;
    bool m_inited = false;
    Vector3 posFrom;
    Vector3 posTarget;
    /// <summary>
    /// Sixteen red trails that form the ring around the caster and later fly to the target.
    /// </summary>
    Transform[] m_qiAnis = new Transform[16];
    /// <summary>
    /// Skill duration in seconds, taken from ActiveTime in Start.
    /// </summary>
    float totalTime = 2.0f;

    public View_FightMultyPower(FightSkill skill) : base(skill)
    {
        GameObject tmp = new GameObject("fight_view_multy_power");
        m_root = tmp.transform;
        for (int i = 0; i < m_qiAnis.Length; ++i)
        {
            Transform prefab = ResourceMgr.LoadPrefab<Transform>("ExpFly");
            if (prefab == null)
            {
                // If the trail prefab fails to load, the constructor returns here, before the rest
                // of the trails and both animations are set up.
                return;
            }
            Transform qiTF = UnityEngine.Object.Instantiate(prefab);
            qiTF.SetParent(m_root);
            qiTF.gameObject.SetActive(false);
            TrailRenderer tr = qiTF.transform.GetComponent<TrailRenderer>();
            SpriteRenderer sr = qiTF.transform.GetComponent<SpriteRenderer>();
            if (tr != null)
            {
                tr.startColor = Color.red;
            }
            if (sr != null)
            {
                sr.color = Color.red;
            }
            m_qiAnis[i] = qiTF;
        }

        // The first animation plays at the target and the second at the caster; both hide once
        // they finish.
        m_ani = XYZAnimationManager.Get("Package/Prefabs/Thrunder");
        m_ani.AfterEnd = AnimationEndState.Hide;
        m_ani.Loop = AnimationLoopType.No;
        m_ani.AutoPlay = false;
        m_ani.Forward = false;
        m_ani.Scale = new Vector3(10, 10, 10);
        m_ani.transform.SetParent(m_root);
        m_ani.transform.localScale = Vector3.one;

        m_ani2 = XYZAnimationManager.Get("Package/Prefabs/Magic1");
        m_ani2.AfterEnd = AnimationEndState.Hide;
        m_ani2.Loop = AnimationLoopType.No;
        m_ani2.AutoPlay = false;
        m_ani2.Forward = false;
        m_ani2.Scale = new Vector3(15, 15, 1);
        m_ani2.transform.SetParent(m_root);
        m_ani2.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// One-time setup: it places the root at the caster and chains the animations so the end of the
    /// first plays the second, and the end of the second lays out the ring. The callbacks read
    /// posFrom when they run, so they see the latest Start's positions.
    /// </summary>
    void m_init()
    {
        if (m_inited)
        {
            return;
        }

        m_root.localScale = Vector3.one;
        m_root.position = posFrom;

        m_ani.OnEndCallback = () =>
        {
            m_ani2.Play();
        };
        m_ani2.OnEndCallback = () =>
        {
            float qr = 15f;
            float angle = 360f / m_qiAnis.Length;
            float resTime = totalTime - m_ani.AniTime - m_ani2.AniTime;

            for (int i = 0; i < m_qiAnis.Length; ++i)
            {
                Transform tf = m_qiAnis[i];
                // Each trail starts 15 units along x and is rotated about the origin by 360/16 =
                // 22.5 degrees times i, e.g. a quarter turn for i = 4. It is then shifted to the
                // caster's x and y, 10 in front of the root's z.
                tf.position = new Vector3(qr, 0, 0);
                tf.RotateAround(Vector3.zero, Vector3.back, angle * i);
                Vector3 tmp = tf.position;
                tmp.x += posFrom.x;
                tmp.y += posFrom.y;
                tmp.z = m_root.position.z - 10;
                tf.position = tmp;
                tf.localScale = Vector3.one * 3;
                tf.gameObject.SetActive(true);
            }
        };
        m_inited = true;
    }

    public override void Start(SkillBaseInfo skill)
    {

        if (skill == null || skill.State != SkillState.Active)
        {
            return;
        }

        // ActiveTime is in milliseconds; e.g. 2000 gives 2 s, with the first animation lasting 1 s
        // and the second 0.4 s.
        totalTime = skill.ActiveTime * 0.001f;
        m_ani.AniTime = totalTime * 0.5f;
        m_ani2.AniTime = totalTime * 0.2f;

        SceneBase curScene = SceneMgr.Instance.Current;
        if (curScene == null)
        {
            return;
        }

        FightScene fScene = curScene as FightScene;
        if (fScene == null)
        {
            return;
        }

        Transform fTF = fScene.View.GetFighterTransform(m_skill.CurSource.UID);
        Transform tTF = fScene.View.GetFighterTransform(m_skill.CurTarget.UID);
        posTarget = tTF.position;
        posFrom = fTF.position;

        // The root is parented under the fight scene before first use, so the ring and animations
        // live in the scene.
        m_root.SetParent(fScene.transform);
        m_init();
        m_ani.transform.position = posTarget + new Vector3(0, 0.4f, -3);
        m_ani2.transform.position = posFrom + new Vector3(0, 0, -3);
        m_ani.Play();

    }

    /// <summary>
    /// Each trail flies from its ring position to the target over a random 0.4 to 1.0 s, shrinking
    /// from scale 3 to 1, and hides once the rate reaches 1.
    /// </summary>
    public override void Done(SkillBaseInfo skill)
    {

        if (skill == null)
        {
            return;
        }
        for (int i = 0; i < m_qiAnis.Length; ++i)
        {

            Transform qi = m_qiAnis[i];
            float sleepTime = UnityEngine.Random.value * 0.6f + 0.4f;

            XTimeToDoBehaviour behaviour = XTimeToDoBehaviour.Attach(qi);
            Vector3 startPos = qi.position;
            behaviour.TimeAction((process) =>
            {
                if (process.Rate >= 1.0f)
                {
                    qi.gameObject.SetActive(false);
                    return;
                }
                Vector3 nextPos = Vector3.Lerp(startPos, posTarget, process.Rate);
                Vector3 nextScale = Vector3.one * Mathf.Lerp(3, 1, process.Rate);
                qi.position = nextPos;
                qi.localScale = nextScale;
            }, 0, 0, sleepTime);
        }
    }

    /// <summary>
    /// Hiding the root hides every trail and both animations, since all of them are its children.
    /// </summary>
    public override void Clear()
    {
        if (m_root != null)
        {
            m_root.gameObject.SetActive(false);
        }
    }
}
