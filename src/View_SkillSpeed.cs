/*
 * Shows a looping RoundGreen effect at the point GetElixirPos(0) returns while a skill is active.
 * Start finds or creates a hidden root under the main scene once, and m_init reuses a RoundGreen
 * child or instantiates the prefab under it. Every Start moves the root to the elixir point and
 * plays the effect. Done just calls Clear, which hides the root and stops the effect.
 */
using UnityEngine;

public class View_SkillSpeed : PlayerSkillView {
	UnityEngine.Transform m_root;
	XYZAnimation m_practiceAni;
	bool m_inited = false;
	public View_SkillSpeed() {
	}
	/// <summary>
	/// Runs once per root, because the flag is reset only when Start finds or creates the root.
	/// </summary>
	void m_init() {
		if (m_root == null || m_inited)
			return;
		
		m_practiceAni = m_root.GetChild<XYZAnimation> ("RoundGreen");
		if(m_practiceAni == null) {
			XYZAnimation pre = ResourceMgr.LoadPrefab<XYZAnimation>("RoundGreen");
			m_practiceAni = GameObject.Instantiate<XYZAnimation>(pre);
			m_practiceAni.Loop = AnimationLoopType.Loop;
			m_practiceAni.transform.parent = m_root;
			m_practiceAni.transform.localPosition = new Vector3(0f, -5f, -60f);
			m_practiceAni.AutoPlay = false;
			m_practiceAni.Forward = true;
			m_practiceAni.AfterEnd = AnimationEndState.Hide;
			m_practiceAni.transform.name = "RoundGreen";
		}
		m_inited = true;
	}
	public override void Start (SkillBaseInfo skill)
	{
		if (skill == null || skill.State != SkillState.Active) {
			return;
		}
		MainScene main = (SceneMgr.Instance.Current as MainScene);
		if(main == null) {
			return;
		}
		if(m_root == null) {
			m_root = main.transform.Find("skill_view_skill_speed");
			if(m_root == null) {
				GameObject o = new UnityEngine.GameObject("skill_view_skill_speed");
				m_root = o.transform;
				m_root.SetParent(main.transform);
			}
			m_root.gameObject.SetActive(false);
			m_inited = false;
		}
		if(m_root == null) {
			return ;
		}
		m_init();
		Vector3 posFrom = main.SceneView.GetElixirPos(0);
		m_root.position = posFrom;
		m_root.gameObject.SetActive(true);
		m_practiceAni.Play();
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
