/*
 * While a skill is active, each Update forwards the skill's effect result to the opened UIMain
 * window. Start finds or creates a hidden root under the main scene once and attaches a ShanBao
 * effect when the prefab loads. It then shows the root and captures UIMain. Done calls Clear,
 * which hides the root and stops the effect.
 */
using UnityEngine;

public class View_TapDao : PlayerSkillView {
	UIMain m_ui;
	UnityEngine.Transform m_root;
	XYZAnimation m_practiceAni;
	public View_TapDao() {
	}

	public override void Start (SkillBaseInfo skill)
	{
		if(m_root == null) {
			MainScene main = SceneMgr.Instance.LoadScene<MainScene> ();
			if (main == null)
				return;
			m_root = main.transform.Find("skill_view_tap_dao");
			if(m_root == null) {
				GameObject o = new UnityEngine.GameObject("skill_view_tap_dao");
				m_root = o.transform;
				m_root.SetParent(main.transform);
			}
			m_root.gameObject.SetActive(false);
			m_practiceAni = m_root.GetChild<XYZAnimation> ("ShanBao");
			if(m_practiceAni == null) {
				XYZAnimation pre = ResourceMgr.LoadPrefab<XYZAnimation>("ShanBao");
				if(pre != null) {
					m_practiceAni = GameObject.Instantiate<XYZAnimation>(pre);
					m_practiceAni.Loop = AnimationLoopType.Loop;
					m_practiceAni.transform.parent = m_root;
					m_practiceAni.transform.localPosition = new Vector3(0f, -3.44f, -600f);
					m_practiceAni.AutoPlay = false;
					m_practiceAni.Forward = false;
					m_practiceAni.AfterEnd = AnimationEndState.Hide;
					m_practiceAni.transform.name = "ShanBao";
				}
			}
		}
		if(m_root == null) {
			return ;
		}
		m_ui = WindowsRoot.GetOpened<UIMain>();
		m_root.gameObject.SetActive(true);
	}
	/// <summary>
	/// Does nothing until Start has found UIMain. The effect must carry at least one parameter,
	/// though only Result is passed to FlyDao.
	/// </summary>
	public override void Update (SkillBaseInfo skill)
	{
		if(m_root == null || m_ui == null) {
			return ;
		}
		if (skill == null || skill.State != SkillState.Active) {
			return;
		}
		PlayerSkillInfo info = skill as PlayerSkillInfo;
		EffectInfo effect = info.EffectInfo;
		if(effect == null) {
			return ;
		}
		object[] param = effect.Params;
		if(param == null || param.Length < 1) {
			return;
		}
		m_ui.FlyDao(effect.Result);
	}
	public override void Done (SkillBaseInfo skill)
	{
		Clear ();
	}

	public override void Clear ()
	{
		if(m_root == null) {
			return;
		}
		m_root.gameObject.SetActive(false);
		if(m_practiceAni != null) {
			m_practiceAni.Stop();
		}
	}
}
