/*
 * Drives the practice scene's visuals: a spinning vortex, a pulsing body, a ring of progress
 * markers around the elixir, thunder for boss levels, a background cross-fade and bagua tiers lit
 * by run speed. Init must run first. ProcessStart stores the level, lays out the markers and flies
 * the vortex out of the current marker back to its home position. ProcessFinish flies it the other
 * way and then calls its callback. OnTap feeds spin speed and body scale, and OnUpdate decays both
 * each frame while it advances the vortex flight, the fade and the bagua alpha.
 */
using UnityEngine;

public class PracticeView : UpdateBehaviour {
	/// <summary>
	/// Tap pulse on the body. Each manual tap adds 0.02 and OnUpdate clamps it to 1..1.02, then
	/// removes 0.2 per second, so one pulse fades in about 0.1 s.
	/// </summary>
	private float m_bodyScale = 1f;
	private UnityEngine.Transform m_root;
	private UnityEngine.Transform m_vortex_root;
	private UnityEngine.Transform m_vortex;
	private UnityEngine.Transform m_body;
	private UnityEngine.BoxCollider2D m_bodyBox;
	private UnityEngine.Transform m_elixirUp;
	private UnityEngine.Transform m_elixirMid;
	private UnityEngine.Transform m_elixirLow;
	/// <summary>
	/// Body's local rest position from Init. OnUpdate multiplies its y by m_bodyScale, so the body
	/// shifts along y in step with the pulse.
	/// </summary>
	private UnityEngine.Vector3 m_bodyPos;
	private MainSceneView m_sceneView;
	
	private XYZAnimation m_processUp;
	private XYZAnimation[] m_processAni;
	/// <summary>
	/// Cycles from 0 to maxAniCount - 1, advancing on every tap, auto or manual.
	/// </summary>
	private int aniIndex = 0;
	/// <summary>
	/// Remaining background fade time in seconds, and the alpha moved per second. The fade in
	/// OnUpdate runs only while fideTime is positive and both background renderers exist.
	/// </summary>
	private float fideTime = 0f;
	private float fideValue = 0f;
	private UnityEngine.SpriteRenderer[] m_bagua;

	private int maxAniCount = 5;
	private float m_rotationSpeed = 10f;
	/// <summary>
	/// Current vortex spin in degrees per second, kept between m_rotationSpeed and
	/// m_maxRotationSpeed (10..800). Each manual tap adds m_rotationAcc (200), and each frame
	/// removes m_rotationDeSlow (6) whatever the frame time.
	/// </summary>
	private float m_rotationAddSpeed = 0f;
	private float m_rotationAcc = 200f;
	private float m_rotationDeSlow = 6f;
	private float m_maxRotationSpeed = 800f;

	private LevelInfo m_level;
	/// <summary>
	/// World position of the vortex root at Init, used as the home end of both vortex flights.
	/// </summary>
	private UnityEngine.Vector3 m_vortextPos;

	private UnityEngine.SpriteRenderer m_bgNew;
	private UnityEngine.SpriteRenderer m_bgOld;

	/// <summary>
	/// OnUpdate calls this once when the background fade is not running, then clears it.
	/// </summary>
	System.Action m_findDoneAction;
	/// <summary>
	/// Called by m_updateVortexAni when a vortex flight reaches its end.
	/// </summary>
	System.Action m_processAniEnd;
	UnityEngine.Vector3 bg_scale;

	UnityEngine.Vector3 m_vortexToPos = UnityEngine.Vector3.zero;
	UnityEngine.Vector3 m_vortexFromPos = UnityEngine.Vector3.zero;
	UnityEngine.Vector3 m_vortexToScale = UnityEngine.Vector3.zero;
	UnityEngine.Vector3 m_vortexFromScale = UnityEngine.Vector3.zero;
	/// <summary>
	/// Length of the current vortex flight in seconds. A negative value means no flight is running.
	/// </summary>
	float m_vortextAniTime = -1f;
	float m_vortextAniTimeUsed;
	/// <summary>
	/// Tint for each level phase, built on first use by m_changeVortexColor.
	/// </summary>
	UnityEngine.Color[] m_vortexPhaseColor;
	XYZAnimation[] thunders;
	UnityEngine.Transform thunderRoot;
	public PracticeView() {
	}

	/// <summary>
	/// Resolves the children it needs by hierarchy path and records the vortex home position and
	/// the body rest position. It also parents the ProcessUp effect under this view and makes every
	/// bagua sprite fully transparent, so OnUpdate can fade tiers in.
	/// </summary>
	public void Init(MainSceneView view) {
		m_sceneView = view;
		m_root = transform;
		m_processAni = new XYZAnimation[10];
		m_vortex_root = m_root.Find ("Vortex");
		m_vortextPos = m_vortex_root.position;
		m_vortex = m_root.Find ("Vortex/Vortex");
		m_body = m_root.Find ("Player/Body");
		m_elixirUp = m_root.Find ("Player/Elixir/Up");
		m_elixirMid = m_root.Find ("Player/Elixir/Mid");
		m_elixirLow = m_root.Find ("Player/Elixir/Low");
		thunderRoot = m_root.Find ("Thunder");
		thunders = thunderRoot.GetComponentsInChildren<XYZAnimation> ();
		m_bodyBox = m_body.GetComponent<UnityEngine.BoxCollider2D> ();
		m_bodyPos = m_body.localPosition;
		m_bgOld = m_root.GetChild<UnityEngine.SpriteRenderer>("Background/Image");
		// find media
		m_processUp = XYZAnimationManager.Get("Package/Prefabs/ProcessUp");
		if(m_processUp != null) {
			m_processUp.transform.parent = m_root;
			m_processUp.transform.localPosition = new UnityEngine.Vector3(0f, -10f, -10f);
			m_processUp.Scale = new UnityEngine.Vector3(25f, 9f, 1f);
		}
		UnityEngine.Transform trans = m_root.Find("Vortex/Bagua");
		m_bagua = trans.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
		for(int i = 0; i < m_bagua.Length; i++) {
			UnityEngine.Color color = m_bagua[i].color;
			color.a = 0f;
			m_bagua[i].color = color;
		}
	}
	/// <summary>
	/// Fills the ten marker slots for m_level, creating each one from the Dan_yellow prefab under
	/// m_elixirUp on first use. Markers sit on a radius-6 arc spanning 240 degrees from -120 (x
	/// uses sin, y uses cos, so 0 is at the top); MaxProcess 5 gives angles -120, -60, 0, 60 and
	/// 120. Markers before the current step (CurProcess is 1-based) play in white, the current and
	/// later ones turn black and pause, and slots past MaxProcess are stopped and hidden.
	/// </summary>
	private void m_initProcessAni() {
		if(m_level == null) {
			return;
		}
		float min = -120f;
		float max = 240f;
		int proCount = m_level.MaxProcess;
		int proIndex = m_level.CurProcess - 1;
		float num = max / (proCount - 1);
		float radius_up = 6;
		for(int i = 0; i < 10; i++) {
			XYZAnimation ani = m_processAni[i];
			if(ani == null) {
				// create
				ani = XYZAnimationManager.Get("Package/Prefabs/Dan_yellow");
				if(ani == null) {
					// If the prefab can't be loaded, the loop stops and the remaining slots keep
					// whatever state they had.
					break;
				}
				ani.Loop = AnimationLoopType.Loop;
				ani.AfterEnd = AnimationEndState.Stop;
				ani.UseNativeSize = false;
				ani.AutoPlay = false;
				ani.transform.SetParent(this.m_elixirUp);
				ani.Scale = new UnityEngine.Vector3(4f, 4f, 1f);
				m_processAni[i] = ani;
			}
			if(ani == null) {
				continue;
			}
			ani.gameObject.SetActive(true);
			if(i < proCount) {
				float angle = (min + i * num) * Mathf.Deg2Rad;
				float x = radius_up * Mathf.Sin(angle);
				float y = radius_up * Mathf.Cos(angle);
				ani.transform.localPosition = new UnityEngine.Vector3(x, y, 0);
				ani.Play();
				if(i < proIndex) {
					ani.SetColor(UnityEngine.Color.white);
				} else {
					ani.SetColor(UnityEngine.Color.black);
					ani.Pause();
				}
			} else {
				ani.Stop();
				ani.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Rotation uses the deltaTime passed in, while the body, fade and flight steps read
	/// Time.deltaTime.
	/// </summary>
	protected override void OnUpdate(float deltaTime) {
		if(m_vortex == null) {
			return;
		}
		float speed = 0f;
		if(m_rotationAddSpeed > 0) {
			m_rotationAddSpeed -= m_rotationDeSlow;
		}
		// The clamp also floors the speed at the base value, so the vortex never stops. After one
		// tap from 10 the speed is 210, and it drops back to 10 after about 34 frames.
		m_rotationAddSpeed = Mathf.Clamp(m_rotationAddSpeed, m_rotationSpeed, m_maxRotationSpeed);
		speed = m_rotationAddSpeed * deltaTime;
		for(int i = 0; i < m_vortex.childCount; i++) {
			// speed is multiplied in place, so child i turns by the base step times
			// 0.5^(0+1+...+i): children 0, 1 and 2 get 1, 1/2 and 1/8 of it.
			speed *= Mathf.Pow(0.5f, i);
			UnityEngine.Transform child = m_vortex.GetChild(i);
			UnityEngine.Vector3 ro = child.localEulerAngles;
			ro.z += speed;
			child.localEulerAngles = ro;
		}
		if(m_bodyScale > 1f) {
			m_bodyScale -= 0.2f * UnityEngine.Time.deltaTime;
			m_bodyScale = Mathf.Clamp(m_bodyScale, 1f, 1.02f);
			m_body.localScale = UnityEngine.Vector3.one * m_bodyScale;
			m_body.localPosition = new UnityEngine.Vector3(m_bodyPos.x, m_bodyPos.y * m_bodyScale, m_bodyPos.z);
		}
		if(fideTime > 0f && m_bgNew != null && m_bgOld != null) {
			UnityEngine.Color colorOld = m_bgOld.color;
			float v = fideValue * Time.deltaTime;
			colorOld.a -= v;
			m_bgOld.color = colorOld;
			UnityEngine.Color colorNew = m_bgNew.color;
			colorNew.a += v;
			m_bgNew.color = colorNew;
			UnityEngine.Vector3 scale = m_bgOld.transform.localScale;
			// The old image grows as the new one appears. At new alpha 1 it is 2.5 times bg_scale.
			scale = bg_scale * (1f + (colorNew.a * 1.5f));
			m_bgOld.transform.localScale = scale;

			fideTime -= UnityEngine.Time.deltaTime;
		} else if (m_findDoneAction != null) {
			m_findDoneAction();
			m_findDoneAction = null;
		}
		m_updateVortexAni (UnityEngine.Time.deltaTime);
		// Run speed comes from the current MainScene's PracticeInfo. It stays 0 when either is
		// absent, which leaves every tier unlit.
		MainScene main = (SceneMgr.Instance.Current as MainScene);
		int v1 = 0;
		if(main != null) {
			PracticeInfo info = main.PracticeInfo;
			if(info != null) {
				v1 = (int)info.RunSpeed;
			}
		}
		// Bagua tiers start at a run speed of 5 (below it all are unlit), and each full step above
		// that lights one more tier. Because v1 is an int, cur is always 0 here, so the half-lit step never applies.
		{
			// Example: RunSpeed 7.9 gives v1 7 and index 2, so tiers 0 and 1 show at alpha 0.5 and
			// the rest at 0.
			float cur = (float)Mathf.Max(v1 - 5, 0);
			int index = (int)cur;
			cur -= index;
			
			
			if(v1 >= 5)
				this.m_sceneView.SetBaGuaByTap(index);
			for(int i = 0; i < index && i < this.m_bagua.Length; i++) {
				UnityEngine.SpriteRenderer bagua = m_bagua[i];
				UnityEngine.Color color = bagua.color;
				color.a = 0.5f;
				bagua.color = color;
			}

			if(index < m_bagua.Length && cur > 0) {
				UnityEngine.SpriteRenderer bagua = m_bagua[index];
				UnityEngine.Color color = bagua.color;
				color.a = 0.25f;
				bagua.color = color;
				index ++;
			}
			
			for(int i = index; i < this.m_bagua.Length; i++) {
				UnityEngine.SpriteRenderer bagua = m_bagua[i];
				UnityEngine.Color color = bagua.color;
				color.a = 0f;
				bagua.color = color;
			}
		}
	}
	private void AccRotation() {
		m_rotationAddSpeed += m_rotationAcc;
	}

	/// <summary>
	/// Only manual taps spin the vortex and pulse the body. Auto taps just advance aniIndex.
	/// </summary>
	public void OnTap(bool bAuto = false) {
		if(!bAuto) {
			AccRotation();
			if(m_bodyScale < 1.02f) {
				m_bodyScale += 0.02f;
			}
		}
		aniIndex++;
		if(aniIndex >= maxAniCount) {
			aniIndex = 0;
		}
	}
	/// <summary>
	/// Advances the running flight by t seconds, lerping position and scale between the From and To
	/// fields. Vector3.Lerp clamps r at 1, so a frame that overshoots still lands on the end values
	/// before the flight is marked idle and m_processAniEnd runs. While idle, the root's scale is
	/// forced back to one every frame.
	/// </summary>
	private void m_updateVortexAni(float t) {
		if(m_vortextAniTime < 0) {
			m_vortex_root.localScale = UnityEngine.Vector3.one;
			return;
		}
		m_vortextAniTimeUsed += t;
		float r = m_vortextAniTimeUsed / m_vortextAniTime;
		m_vortex_root.position = UnityEngine.Vector3.Lerp(m_vortexFromPos, m_vortexToPos, r);
		m_vortex_root.localScale = UnityEngine.Vector3.Lerp(m_vortexFromScale, m_vortexToScale, r);
		if(r >= 1f) {
			m_vortextAniTime = -1f;
			m_vortextAniTimeUsed = 0;
			if(m_processAniEnd != null) {
				m_processAniEnd();
			}
		}
	}

	/// <summary>
	/// Starts the reverse flight, in which the vortex shrinks from its home position to 0.05 scale
	/// at the current marker, or at m_elixirUp when the level failed. With no level or a
	/// non-positive time, onEnd runs at once. The marker turns white on success, is enlarged to 1.5
	/// during the flight and is restored by the end callback before onEnd runs.
	/// </summary>
	public void ProcessFinish(float time, System.Action onEnd) {
		if(m_level == null || time <= 0f) {
			if(onEnd != null) {
				onEnd();
			}
			return;
		}
		// CurProcess is 1-based, so it must lie between 1 and the marker array length.
		XYZAnimation ani = m_processAni[m_level.CurProcess - 1];
		if(!m_level.IsFaild && ani != null) {
			m_vortexToPos = ani.transform.position;
		} else {
			m_vortexToPos = m_elixirUp == null ? UnityEngine.Vector3.zero : m_elixirUp.position;
		}
		m_vortexFromPos = m_vortextPos;
		m_vortexFromScale = UnityEngine.Vector3.one;
		m_vortexToScale = UnityEngine.Vector3.one * 0.05f;
		m_vortextAniTime = time;
		m_vortextAniTimeUsed = 0f;
		if(ani != null){
			if(!m_level.IsFaild) {
				ani.SetColor(UnityEngine.Color.white);
			}
			ani.transform.localScale = UnityEngine.Vector3.one * 1.5f;
			ani.Play();
		}
		m_processAniEnd = ()=>{
			if(ani != null) {
				ani.transform.localScale =UnityEngine.Vector3.one;
			}
			if(onEnd != null) {
				onEnd();
			}
		};
		if(m_processUp != null) {
			m_processUp.AutoPlayAudio = true;
			m_processUp.Play();
		}
	}

	/// <summary>
	/// Must come before ProcessFinish, which relies on the m_level stored here. Rebuilds the
	/// markers, tints the vortex for the level's phase and sets up thunder. It then flies the
	/// vortex from the current marker at 0.05 scale back home at full size over time seconds. A
	/// non-positive time calls onEnd at once and keeps the previous level.
	/// </summary>
	public void ProcessStart(LevelInfo level, float time, System.Action onEnd) {
		if(time <= 0f) {
			if(onEnd != null) {
				onEnd();
			}
			return;
		}
		m_level = level;
		m_initProcessAni();
		m_changeVortexColor(level.Phase);
		InitThunder(level);
		XYZAnimation ani = m_processAni[m_level.CurProcess - 1];
		if(ani != null) {
			m_vortexFromPos = ani.transform.position;
		} else {
			m_vortexFromPos = UnityEngine.Vector3.zero;
		}
		m_vortexToPos = m_vortextPos;
		m_vortexToScale = UnityEngine.Vector3.one;
		m_vortexFromScale = UnityEngine.Vector3.one * 0.05f;
		m_vortextAniTime = time;
		m_vortextAniTimeUsed = 0;
		m_processAniEnd = onEnd;
	}

	/// <summary>
	/// Tints every sprite under the vortex root except those whose parent is named Taiji, keeping
	/// each sprite's own alpha so the bagua fading is untouched. phase indexes the six-entry table,
	/// so it must be 0 to 5.
	/// </summary>
	void m_changeVortexColor(int phase) {
		if(m_vortexPhaseColor == null) {
			m_vortexPhaseColor = new  UnityEngine.Color[6];
			m_vortexPhaseColor[0] = UnityEngine.Color.white;
			m_vortexPhaseColor[1] = new UnityEngine.Color(80f/255f, 230f/255f, 230f/255f);
			m_vortexPhaseColor[2] = new UnityEngine.Color(1f, 60f/255f, 60f/255f);
			m_vortexPhaseColor[3] = new UnityEngine.Color(0f/255f, 190f/255f, 85f/255f);
			m_vortexPhaseColor[4] = new UnityEngine.Color(240f/255f, 1f, 130f/255f);
			m_vortexPhaseColor[5] = new UnityEngine.Color(200f/255f, 180f/255f, 0f/255f);
		}
		UnityEngine.SpriteRenderer[] spRenders = m_vortex_root.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
		foreach(UnityEngine.SpriteRenderer render in spRenders) {
			if(render.transform.parent.name == "Taiji") {
				continue;
			}
			UnityEngine.Color c = render.color;
			UnityEngine.Color newC = m_vortexPhaseColor[phase];
			newC.a = c.a;
			render.color = newC;
		}
	}

	/// <summary>
	/// A boss level with at least one thunder shows the thunder root and dims the background to
	/// grey. Any other level hides the root and restores white.
	/// </summary>
	private void InitThunder(LevelInfo info) {
		if(thunderRoot == null || info == null) {
			return;
		}
		if(!info.IsBoss || info.Thunders == null || info.Thunders.Length == 0) {
			thunderRoot.gameObject.SetActive(false);
			if(m_bgOld != null) {
				m_bgOld.color = UnityEngine.Color.white;
			}
		} else {
			thunderRoot.gameObject.SetActive(true);
			if(m_bgOld != null) {
				m_bgOld.color = UnityEngine.Color.grey;
			}
		}
	}
	/// <summary>
	/// Plays every thunder animation but hooks cb to the last one's end only, so thunders must not
	/// be empty.
	/// </summary>
	public void PlayThunderAni(ThunderInfo info, MeridianInfo m, long goodid, System.Action cb) {
		for(int i = 0; i < thunders.Length; i ++) {
			thunders[i].Play();
		}
		thunders [thunders.Length - 1].OnEndCallback = cb;
	}

	/// <summary>
	/// Hides the thunder, blackens and stops each marker and drops the level, so a following
	/// ProcessFinish calls its callback straight away.
	/// </summary>
	public void Reset() {
		if(thunderRoot != null) {
			thunderRoot.gameObject.SetActive(false);
		}
		for(int i = 0; i < m_processAni.Length; i ++) {
			XYZAnimation ani = m_processAni[i];
			ani.SetColor(UnityEngine.Color.black);
			ani.Stop();
		}
		m_level = null;
	}
}
