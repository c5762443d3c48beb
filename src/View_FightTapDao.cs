/*
 * Each frame while the skill is active, flies dao on the fight UI from the target fighter toward
 * the source fighter, using positions recorded in Start and the first effect's Result.
 */
using UnityEngine;

// 覆道符
public class View_FightTapDao : FightSkillView
{
    UIFight m_ui;
    Vector3 posTarget;
    Vector3 posFrom;
    public View_FightTapDao(FightSkill skill) : base(skill)
    {

    }

    public override void Start(SkillBaseInfo skill)
    {
        m_ui = WindowsRoot.GetOpened<UIFight>();
        FightScene fightScene = SceneMgr.Instance.Current as FightScene;
        if (fightScene == null) return;
        Transform role = fightScene.View.GetFighterTransform(m_skill.CurSource.UID);
        Transform target = fightScene.View.GetFighterTransform(m_skill.CurTarget.UID);
        // Positions are read once here, so later fighter movement isn't followed.
        posFrom = target.position;
        posTarget = role.position;
    }

    public override void Update(SkillBaseInfo skill)
    {
        if (this.m_ui == null) return;
        if (skill == null || skill.State != SkillState.Active) return;
        m_ui.FlyDao(posFrom,posTarget,skill.EffectInfos[0].Result);
    }
}
