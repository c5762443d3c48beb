/*
 * Plays a two-stage effect at the point GetElixirPos(1) returns while a skill is active, then
 * sends sixteen sparks back into that point. Start finds or creates a root under the main scene,
 * reuses children named ExpFly, Thrunder and Magic or creates them, splits the skill's active time
 * between the two stages and plays the first. m_init chains the first stage into the second, and
 * the second into laying the sparks out on a ring. Done flies the sparks home once the skill is no
 * longer active, and Clear stops everything and unhooks the chain.
 */
using UnityEngine;

public class View_MultyPower : PlayerSkillView {
	UnityEngine.Transform m_root;
	XYZAnimation m_ani;
	XYZAnimation m_ani2;
	bool m_inited = false;
	/// <summary>
	/// The sixteen spark transforms. The ring spacing of 360/16 = 22.5 degrees follows from this
	/// length.
	/// </summary>
	UnityEngine.Transform[] m_qiAnis;
	/// <summary>
	/// Seconds for the whole effect, set by Start from the skill's active time.
	/// </summary>
	float totalTime = 2f;
	public View_MultyPower() {
		m_qiAnis = new UnityEngine.Transform[16];
	}
	/// <summary>
	/// Runs once per Start/Clear cycle. posFrom is read here and captured by the second-stage
	/// callback, so the ring is centred where the elixir point was when the chain was wired.
	/// </summary>
	void m_init() {
		if (m_root == null || m_inited)
			return;
		MainScene main = (SceneMgr.Instance.Current as MainScene);
		UnityEngine.Vector3 posFrom = main.SceneView.GetElixirPos(1);
		m_root.SetParent(main.transform);
		m_root.localScale = UnityEngine.Vector3.one * 1.0f;
		m_root.position = posFrom;
		m_ani.OnEndCallback = () => {
		 	m_ani2.Play();
		};
		m_ani2.OnEndCallback = () => {
			float r = 15f;
			float da = 360.0f / m_qiAnis.Length;
			float t = totalTime - m_ani.AniTime - m_ani2.AniTime;
			for(int i = 0; i < m_qiAnis.Length; i++) {
				UnityEngine.Transform future = m_qiAnis[i];
				future.position = new UnityEngine.Vector3(r, 0f, 0f);
				// Each spark starts at (15,0,0), is rotated about the world origin by 22.5 degrees
				// times i, then shifted by posFrom. This gives a radius-15 ring around the elixir
				// point, 3 units lower in z than the root.
				future.RotateAround(UnityEngine.Vector3.zero, UnityEngine.Vector3.back, da * i);
				UnityEngine.Vector3 pos = future.position;
				pos.x += posFrom.x;
				pos.y += posFrom.y;
				pos.z = m_root.position.z - 3f;
				future.position = pos;
				future.localScale = UnityEngine.Vector3.one * 3f;
				future.gameObject.SetActive(true);
			}
		};
		m_inited = true;
	}
	public override void Start(SkillBaseInfo skill) {
		if (skill == null || skill.State != SkillState.Active) {
			return;
		}
		MainScene main = (SceneMgr.Instance.Current as MainScene);
		if (main == null) {
			return;
		}
		if (m_root == null) {
			m_root = main.transform.Find("skill_view_multy_power");
			if (m_root == null) {
				UnityEngine.GameObject o = new UnityEngine.GameObject("skill_view_multy_power");
				m_root = o.transform;
				m_root.SetParent(main.transform);
			}
			m_inited = false;
			int i = 0;
			for(int child = 0; child < m_root.childCount; child++) {
				UnityEngine.Transform trans = m_root.GetChild(child);
				if(trans.name == "ExpFly") {
					// ExpFly children beyond the sixteenth are ignored.
					if(i < m_qiAnis.Length) {
						m_qiAnis[i++] = trans;
					}
				} else if(trans.name == "Thrunder") {
					m_ani = trans.GetComponent<XYZAnimation>();
				} else if(trans.name == "Magic") {
					m_ani2 = trans.GetComponent<XYZAnimation>();
				}
			}
			UnityEngine.Transform prefab = ResourceMgr.LoadPrefab<UnityEngine.Transform>("ExpFly");
			if(prefab == null) {
				// Without the spark prefab, the first-time setup stops here, before the two stage
				// animations are created.
				return;
			}
			for(int num = i; num < m_qiAnis.Length; num ++) {
				UnityEngine.Transform obj = GameObject.Instantiate<UnityEngine.Transform>(prefab);
				obj.SetParent(m_root);
				obj.gameObject.SetActive(false);
				obj.name = "ExpFly";
				m_qiAnis[num] = obj;
			}
			if(m_ani == null) {
				m_ani = XYZAnimationManager.Get("Package/Prefabs/Thrunder");
				m_ani.AfterEnd = AnimationEndState.Hide;
				m_ani.Loop = AnimationLoopType.No;
				m_ani.AutoPlay = false;
				m_ani.Forward = false;
				m_ani.Scale = new UnityEngine.Vector3(10, 10, 1);
				m_ani.transform.SetParent(m_root);
				m_ani.transform.localPosition = new UnityEngine.Vector3(0f, 0.4f, -3f);
				m_ani.transform.localScale = UnityEngine.Vector3.one;
				m_ani.name = "Thrunder";
			}
			if(m_ani2 == null) {
				m_ani2 = XYZAnimationManager.Get("Package/Prefabs/Magic1");
				m_ani2.AfterEnd = AnimationEndState.Hide;
				m_ani2.Loop = AnimationLoopType.No;
				m_ani2.AutoPlay = false;
				m_ani2.Forward = false;
				m_ani2.Scale = new UnityEngine.Vector3(15, 15, 1);
				m_ani2.transform.SetParent(m_root);
				m_ani2.transform.localPosition = new UnityEngine.Vector3(0f, -11f, -3f);
				m_ani2.transform.localScale = UnityEngine.Vector3.one;
				m_ani2.name = "Magic";
			}
		}
		if (m_root == null) {
			return;
		}
		// ActiveTime is in milliseconds: 3000 gives 3 s in total, 1.5 s for the first stage and
		// 0.6 s for the second.
		totalTime = skill.ActiveTime * 0.001f;
		m_ani.AniTime = totalTime * 0.5f;
		m_ani2.AniTime = totalTime * 0.2f;
		m_init();
		// The root moves on every Start, while the ring centre stays where m_init captured it.
		UnityEngine.Vector3 posFrom = main.SceneView.GetElixirPos(1);
		m_root.position = posFrom;
		if (m_root != null) {
			m_root.gameObject.SetActive(true);
		}
		m_ani.Play();
	}
	/// <summary>
	/// Acts only once the skill is no longer active. Each spark flies from its current spot to the
	/// elixir point over a random 0.15 to 0.35 s, shrinking from scale 3 to 1.5, and hides itself
	/// when the rate reaches 1.
	/// </summary>
	public override void Done(SkillBaseInfo skill) {
		if(m_root == null || skill == null || skill.State == SkillState.Active) {
			return;
		}
		MainScene main = (SceneMgr.Instance.Current as MainScene);
		if(main == null) {
			return;
		}
		MainSceneView view = main.SceneView;
		UnityEngine.Vector3 posTarget = view.GetElixirPos(1);
		for(int i = 0; i < m_qiAnis.Length; i++) {
			UnityEngine.Transform future = m_qiAnis[i];
			float t = UnityEngine.Random.value * 0.2f + 0.15f;
			XTimeToDoBehaviour time = XTimeToDoBehaviour.Attach(future);
			UnityEngine.Vector3 startPos = future.position;
			time.TimeAction((XTimeToDoBehaviour.XTimeToDoInfo process) => {
				if(process.Rate >= 1f) {
					future.gameObject.SetActive(false);
					return;
				}
				UnityEngine.Vector3 pos = UnityEngine.Vector3.Lerp(startPos, posTarget, process.Rate);
				UnityEngine.Vector3 scale = UnityEngine.Vector3.one * Mathf.Lerp(3f, 1.5f, process.Rate);
				future.position = pos;
				future.localScale = scale;
			}, 0f, 0f, t);
		}
	}
	/// <summary>
	/// Stops pending flights on each spark that has a timer component, then stops the stages and
	/// hides the root.
	/// </summary>
	public override void Clear ()
	{
		if(m_qiAnis != null && m_qiAnis.Length > 0) {
			for (int i = 0; i < m_qiAnis.Length; i++) {
				UnityEngine.Transform future = m_qiAnis [i];
				if (future == null) {
					continue;
				}
				float t = UnityEngine.Random.value * 0.2f + 0.15f;
				XTimeToDoBehaviour time = future.GetComponent<XTimeToDoBehaviour> ();
				if (time != null) {
					time.StopAll ();
				}
			}
		}
		if(m_ani != null) {
			// Cleared before Stop so stopping cannot trigger the chained stage; m_init wires them
			// again on the next Start because m_inited is reset.
			m_ani.OnEndCallback = null;
			m_inited = false;
			m_ani.Stop();
		}
		if(m_ani2 != null) {
			m_ani2.OnEndCallback = null;
			m_ani2.Stop();
		}
		if(m_root != null) {
			m_root.gameObject.SetActive(false);
		}
	}
}
