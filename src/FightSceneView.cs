/*
 * Drives the on-screen side of a fight. Init finds the fighter transforms, the optional enemy
 * animation view and a pool of five tap ripples. Show(true) opens the UIFight window and
 * subscribes to the current FightLogic's DPS, tap and damage events, then fills both fighter
 * panels and models. Show(false) detaches those events and stops the UI, music, fly effects and
 * skill views. Each attack plays an attack or hit animation and a flying particle, then updates
 * the HP text and bar and checks for death; a death arms the End countdown, which Update runs down
 * to Show(false) and FightScene.EndFight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FightSceneView
{
	/// <summary>
	/// Holds a language key until Init replaces it with the localized text, which is later used as
	/// a format string taking the level and the title.
	/// </summary>
	static string sys_fight_lb_level = "sys_fight_lb_level";
	Transform transform = null;
	FightScene m_scene = null;
	FightLogic m_fight = null;
	UIFight m_ui = null;
	FlyExpView m_flyExpView = null;
	Transform m_selfTF = null;
	Transform m_enemyTF = null;
	Transform m_selfBody = null;
	Transform m_enemyBody = null;
    EnityView m_enemyView = null;
    /// <summary>
    /// Pulse scale for the player's body: a self tap sets it to 1.2 and Update lowers it by
    /// deltaTime per second, writing the scale only while it is still above 1.
    /// </summary>
    float m_selfTFScale = 1.0f;
	/// <summary>
	/// Ripples are reused round-robin by JustTap, so at most five can be on screen at once.
	/// </summary>
	XYZAnimation[] m_tapAni = new XYZAnimation[5];//tap动画对象
    List<FightSkillView> m_skillView = new List<FightSkillView>();
	long m_tapCount = 0;
	/// <summary>
	/// Grows by 0.1 per particle flight and wraps back to 0.3 once it passes 2.0, so successive
	/// flights vary in width.
	/// </summary>
	float m_flyQiWidthFactor = 0.3f;
	GameAudio m_bgm = null;

    public FightSide SelfSide{ get; private set;}

    public bool Init (FightScene scene, Transform t)
    {
        sys_fight_lb_level = Configs<LanguageConfigs, LanguageConfig>.Instance.Text(sys_fight_lb_level);
		m_scene = scene;
		// Each skill used in this scene gets a view through m_useSkill.
		m_scene.OnUseSkill = m_useSkill;

		// 根据战场需求 取得对应实例
		transform = t;

		// 初始化有关
		Transform m_qiField = transform.Find ("QiField");
		m_flyExpView = FlyExpView.Instance;

		//战斗者
		m_selfTF = transform.Find ("Fighter/Self");
		m_enemyTF = transform.Find ("Fighter/Enemy");
        // The enemy animation view is optional; every later use is null-checked and also checks
        // whether it is active.
        m_enemyView = m_enemyTF.GetChild<EnityView>("Ani");
        if (m_enemyView != null)
        {
            m_enemyView.Init();
        }
		m_selfBody = m_selfTF.Find ("Body");
		m_enemyBody = m_enemyTF.Find ("Body");

		//tap动画
		for (int i = 0; i < m_tapAni.Length; ++i) 
		{
			// Each ripple plays once only when asked and hides when it ends, so a finished ripple
			// leaves nothing behind.
			m_tapAni [i] = XYZAnimationManager.Get ("Package/Prefabs/ShuiBo");
			m_tapAni [i].AfterEnd = AnimationEndState.Hide;
			m_tapAni [i].AutoPlay = false;
			m_tapAni [i].Loop = AnimationLoopType.No;
		}

		m_bgm = transform.GetComponent<GameAudio>();

		return true;
    }

	public void Show(bool bShow)
	{
		transform.gameObject.SetActive (bShow);
		if (bShow) 
		{
			// Drops any end countdown still pending from a previous fight.
			bend = false;

			//界面
			m_ui = WindowsRoot.Open<UIFight>(m_scene);

			//显示地图名
			WorldInfo curWorldInfo = WorldCore.Instance.CurVisit;
			if (curWorldInfo != null) 
			{
				m_ui.SetMapName (curWorldInfo.Name);
			}

			//战斗相关
			m_fight = m_scene.GetCurFight ();
			// These three subscriptions must be removed in Show(false) against the same m_fight,
			// or a later fight would also drive this view.
			m_fight.OnDPSAttack += m_dpsAttack;
			m_fight.OnTapAttack += m_tapAttack;
			m_fight.OnDamage += m_damage;

			//战斗者信息
			FightAgentInfo fAgent = m_fight.GetFighter (Player.Current.UID);
			// Every later choice of left or right side compares an agent's side with SelfSide.
			SelfSide = fAgent.side;
			// Needs m_ui and SelfSide, both set just above, because it writes the panels through
			// the UI.
			m_initFigher ();

			//隐藏
			Transform tempTF = m_selfTF.Find ("Skills");
			if (tempTF != null) {
				tempTF.gameObject.SetActive (false);
			}
			tempTF = m_enemyTF.Find ("Skills");
			if (tempTF != null) 
			{
				tempTF.gameObject.SetActive (false);
			}
			
			//技能
			m_ui.SetSkills(fAgent.skillsInfo);

			//播放bgm
            if (m_bgm != null) {
			    m_bgm.Play ();
            }

			//设置粒子动画的摄像机，实际战斗的时候摄像机应该不动
			//比如八卦阵中，八卦的粒子摄像机是UICamera，其它战场无UICamera也没关系
			m_flyExpView.Camera = Camera.main;

			//设置自己的样貌
            RoleModeView mode = Player.Current.Mode;
            if (mode != null)
            {
                RoleModeView curMode = mode.Instantiate(m_selfBody) as RoleModeView;
                curMode.ModePrefab.transform.localScale = Vector3.one * 0.5f;
            }

            //设置敌人的样貌
            if (enemy != null && enemy.modeView != null)
            {
                if (m_enemyView != null)
                {
                    m_enemyView.gameObject.SetActive(false);
                }
                if (m_enemyBody != null)
                {
                    m_enemyBody.gameObject.SetActive(true);
                    IModeView modeView = enemy.modeView.AddToScene(m_enemyBody);
                    if (modeView != null && modeView.ModePrefab != null)
                    {
                        modeView.ModePrefab.transform.localScale = Vector3.one * 0.5f;
                    }
                }
            }
            else
            {
                if (m_enemyView != null)
                {
                    m_enemyView.gameObject.SetActive(true);
                    if (m_enemyView != null)
                    {
                        m_enemyView.Reset();
                    }
                }

                if (m_enemyBody != null)
                {
                    m_enemyBody.gameObject.SetActive(false);
                }
            }
		}
		else 
		{
			//销毁事件
			m_fight.OnDPSAttack -= m_dpsAttack;
			m_fight.OnTapAttack -= m_tapAttack;
			m_fight.OnDamage -= m_damage;

			//界面
            if (m_ui != null)
            {
                m_ui.Close();
            }

			//bgm
            if (m_bgm != null)
            {
                m_bgm.Stop ();
            }

			//流星动画
			m_flyExpView.Stop ();

			//技能相关
			for (int i = 0; i < m_skillView.Count; ++i) 
			{
				m_skillView [i].Clear ();
			}
			m_skillView.Clear ();

			FlyDaoManager.Instance.Stop ();
		}
		// Update does nothing while this is false.
		m_visible = bShow;
	}

	/// <summary>
	/// Only a death counts. A null agent or the player's own death ends after 0.2 s. An enemy death
	/// plays the DEAD animation when the enemy view is active and ends after 0.2 s if its callback
	/// reports true, otherwise after 1.0 s.
	/// </summary>
	void m_checkDead(FightAgentInfo f, bool dead)
	{
		if (!dead) 
		{
			return;
		}
		
		if (f == null) 
		{
			this.End (0.2f);
			return;
		}

		if (f.side == SelfSide) 
		{
			this.End (0.2f);
		}
		else
        {
            if (m_enemyView != null && m_enemyView.gameObject.activeSelf)
            {
                m_enemyView.PlayStateAni(EnityView.EnityState.DEAD, (flag) =>
                {
                    if (flag)
                    {
                        this.End(0.2f);
                    }
                    else
                    {
                        this.End(1.0f);
                    }
                });
            }
            else
            {
                this.End(0.2f);
            }
        }
	}

	/// <summary>
	/// Direct damage updates the target's side at once, with no animation or particle.
	/// </summary>
	void m_damage(FightAgentInfo a, FightAgentInfo b, XNumber damage)
	{
		m_ui.FlyDamage (b.side, damage, false);
		m_ui.SetHp (b.side, b.hp);
		// The bar takes the HP ratio, e.g. hp 30 of max_hp 120 gives 0.25.
		m_ui.SetHpProcess (b.side, (float)(b.hp / b.max_hp));
		m_checkDead (b, (b.hp <= 0));
	}

	/// <summary>
	/// An enemy attack plays the enemy's ATTACK animation before the numbers and the death check,
	/// and its particle callback does nothing. The player's attack shows the numbers only when the
	/// particle arrives, alongside the enemy's UNDERATTACK animation.
	/// </summary>
	void m_dpsAttack(FightAgentInfo a, FightAgentInfo b, XNumber damage)
	{
        //是否由自己发起的攻击
		bool isplaydo = a.side == SelfSide;

		// 先放动画 打你还是我的攻击
		// 后面飞数字
		System.Action showNum = ()=>
        {
			m_ui.FlyDamage (b.side, damage, false);
			m_ui.SetHp (b.side, b.hp);
			m_ui.SetHpProcess (b.side, (float)(b.hp / b.max_hp));
		};

		if (!isplaydo)
		{
            if (m_enemyView != null && m_enemyView.gameObject.activeSelf)
            {
                m_enemyView.PlayStateAni(EnityView.EnityState.ATTACK, (flag) =>
                {
                    showNum();
                    m_checkDead(b, (b.hp <= 0));
                });
            }
            else
            {
                showNum();
                m_checkDead(b, (b.hp <= 0));
            }
		}

		//粒子动画
		m_flyQiAni(isplaydo, true, ()=>
		{
			if (isplaydo)
			{
                if (m_enemyView != null && m_enemyView.gameObject.activeSelf)
                {
                    m_enemyView.PlayStateAni(EnityView.EnityState.UNDERATTACK, (f1) =>
                    {
                        m_checkDead(b, (b.hp <= 0));
                    });
                }
                else
                {
                    m_checkDead(b, (b.hp <= 0));
                }
				// The numbers appear as soon as the hit animation starts, while the death check
				// waits for that animation's callback.
				showNum();
			}
		});
	}

	/// <summary>
	/// Same sequence as m_dpsAttack, but it passes the crit flag on to the damage text and makes
	/// the player's body pulse on a self tap.
	/// </summary>
	void m_tapAttack(FightAgentInfo a, FightAgentInfo b, XNumber damage, bool bcrit)
	{
        //是否由自己发起的攻击
		bool isplaydo = a.side == SelfSide;

		// 先放动画 打你还是我的攻击
		// 后面飞数字
		System.Action showNum = ()=>
        {
			m_ui.FlyDamage (b.side, damage, bcrit);
			m_ui.SetHp (b.side, b.hp);
			m_ui.SetHpProcess (b.side, (float)(b.hp / b.max_hp));
		};

		if (!isplaydo)
		{
            if (m_enemyView != null && m_enemyView.gameObject.activeSelf)
            {
                m_enemyView.PlayStateAni(EnityView.EnityState.ATTACK, (falg) =>
                {
                    showNum();
                    m_checkDead(b, (b.hp <= 0));
                });
            }
            else
            {
                showNum();
                m_checkDead(b, (b.hp <= 0));
            }
		}

		//粒子动画
		m_flyQiAni(isplaydo, true, ()=>
		{
			if (isplaydo)
			{
                if (m_enemyView != null && m_enemyView.gameObject.activeSelf)
                {
                    m_enemyView.PlayStateAni(EnityView.EnityState.UNDERATTACK, (f1) =>
                    {
                        m_checkDead(b, (b.hp <= 0));
                    });
                }
                else
                {
                    m_checkDead(b, (b.hp <= 0));
                }
				showNum();
			}
		});

		//自己加速
		if (a.side == SelfSide) 
		{
			m_selfTFScale = 1.2f;
		}
	}

	/// <summary>
	/// Hooks the skill's start, update and done callbacks to a view picked by skill ID, and keeps
	/// the view so Show(false) can clear it.
	/// </summary>
	void m_useSkill(FightSkill skill)
	{
		FightSkillView view = FightSkillView.GetSkillView (skill);
		SkillBase skillInfo = skill.Base;
		skillInfo.OnSkillStart = view.Start;
		skillInfo.OnSkillEffectUpdate = view.Update;
		skillInfo.OnSkillDone = view.Done;
		m_skillView.Add (view);
	}
	
	public void JustTap(Vector2 position)
	{
		// The counter is raised before use, so the first tap takes slot 1; e.g. the seventh tap
		// takes slot 7 % 5 = 2.
		m_tapCount++;
		XYZAnimation curTapAni = m_tapAni[m_tapCount % m_tapAni.Length];
		Vector3 pos = Camera.main.ScreenToWorldPoint (position);
		// The ripple is pinned at depth -999, whatever depth ScreenToWorldPoint returned.
		pos.z = -999;
		curTapAni.transform.position = pos;
		curTapAni.Play ();
	}

	/// <summary>
	/// Flies a particle from one fighter to the other over 0.5 s: cyan-ish from the player, red-ish
	/// from the enemy. Both ends are moved 5 units down the z axis.
	/// </summary>
	void m_flyQiAni(bool fromSelf, bool bsound, Action callback)
	{
		Vector3 posStart, posEnd;
		Color flyQiColor;
		float sleepTime = 0.5f;

		// 动画的起止位置与颜色
		if (fromSelf) 
		{
			posStart = m_selfTF.position;
			posEnd = m_enemyTF.position;
			flyQiColor = new Color (0.36f, 1.0f, 1.0f);
		} 
		else 
		{
			posStart = m_enemyTF.position;
			posEnd = m_selfTF.position;
			flyQiColor = new Color (1.0f, 0.36f, 0.36f);
		}
		posStart.z -= 5.0f;
		posEnd.z -= 5.0f;
		m_flyQiWidthFactor += 0.1f;
		if (m_flyQiWidthFactor > 2.0f) 
		{
			m_flyQiWidthFactor = 0.3f;
		}

		//播放
		FlyExpView.AniInfo info = m_flyExpView.Fly (sleepTime, posStart, posEnd, m_flyQiWidthFactor, bsound, callback);
		// Fly may return null, in which case no colour is applied.
		if (info != null) 
		{
			info.SetColor(flyQiColor);
		}
	}


	// 有关气泡的提供一个公开方法
	public void FlyQiAni(FightAgentInfo f, bool bsound, Action callback)
	{
		m_flyQiAni (f.side == SelfSide, bsound, callback);
	}

	FightAgentInfo self = null;
	FightAgentInfo enemy = null;
	/// <summary>
	/// Sorts FighterA and FighterB into self and enemy by SelfSide, then fills both panels.
	/// </summary>
	void m_initFigher()
	{
		if (m_fight.FighterA.side == SelfSide)
		{
			self = m_fight.FighterA;
			enemy = m_fight.FighterB;
		}
		else
		{
			self = m_fight.FighterB;
			enemy = m_fight.FighterA;
		}

		m_initFighterUI (self);
		m_initFighterUI (enemy);
	}

	void m_initFighterUI(FightAgentInfo info)
	{
		if (m_ui == null) 
		{
			return;
		}

		m_ui.SetName (info.side, info.name);

		// With no level config the title is skipped; if the config has no "title" entry, its
		// default text is shown.
		LevelNameConfig levelConfig = Configs<LevelNameConfigs, LevelNameConfig>.Instance.GetByLevel(info.level);
		if (levelConfig != null) 
		{
			string titleName = levelConfig.Get<string>("title", "no cfg???");
			m_ui.SetTitle (info.side, string.Format (sys_fight_lb_level, info.level, titleName));
		}

		m_ui.SetHp (info.side, info.hp);
		// The bar starts full no matter what the current HP is.
		m_ui.SetHpProcess (info.side, 1);
	}

	/// <summary>
	/// Runs only while visible: it shrinks the body pulse and counts down a pending end.
	/// </summary>
	public void Update(float deltaTime)
	{
		if (!m_visible)
		{
			return;
		}

		if (m_selfTFScale > 1.0f)
		{
			m_selfBody.localScale = Vector3.one * m_selfTFScale;
			m_selfTFScale -= deltaTime;
		}

		if (bend)
		{
			endTime -= deltaTime;
			if (endTime <= 0f)
			{
				bend = false;
				// The view hides itself before the scene is told the fight is over.
				Show(false);
				m_scene.EndFight();
			}
		}
	}

    /// <summary>
    /// Any id other than the player's UID maps to the enemy. Requires self, which is only set
    /// during Show(true).
    /// </summary>
    public  Transform GetFighterTransform(int id)
    {
        if (id == self.UID)
        {
            return m_selfTF;
        }
        else
        {
            return m_enemyTF;
        }
    }

    bool m_visible = false;

    bool bend = false;
    float endTime = 1.0f;
    /// <summary>
    /// Each call restarts the countdown, so the latest delay wins; e.g. End(0.2f) after End(1.0f)
    /// ends the fight 0.2 s later.
    /// </summary>
    public void End(float delayTime = 0.2f)
    {
        bend = true;
        endTime = delayTime;
    }
}
