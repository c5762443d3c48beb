/*
 * Drives an entity's four child animations as a small state machine. Callers request a state
 * through PlayStateAni, m_playAni swaps in the matching animation, and each animation's end hook
 * returns the view to IDLE, or to DEAD once death has been requested. Attack and hit states accept
 * no new request until they finish, and DEAD holds until Reset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnityView : ToBehaviour
{
	public enum EnityState
	{
		NO,
		IDLE,
		ATTACK,
		UNDERATTACK,
		DEAD,
	}

	public EnityView.EnityState State { get; protected set; }

	private struct StateAni
	{
		public XYZAnimation Ani;
		public Action EndCall;
	}
	private XYZAnimation m_idle;
	private XYZAnimation m_dead;
	private XYZAnimation m_attack;
	private XYZAnimation m_under_attack;
	private StateAni m_curAni;

	/// <summary>
	/// Records a death request even when that request is refused, so the running animation's end
	/// settles into DEAD instead of IDLE.
	/// </summary>
	private bool isDead = false;
	public void PlayStateAni(EnityView.EnityState s , Action<bool> cb = null)
	{
		// Set before any early return. A DEAD request during ATTACK is answered cb(false), yet
		// when the attack ends m_nextAni sees isDead and plays the dead animation.
		if(s == EnityState.DEAD) {
			isDead = true;
		}

		if(State == EnityState.DEAD)
		{
			if(cb != null)
				cb(false);
			return;
		}

		// Requesting the running state does not restart it; the callback is chained onto the
		// current animation's end.
		if(s == State)
		{
			if(cb != null)
			{
				Action resetcb = ()=>{
					if(cb != null)
						cb(true);
				};
				if(m_curAni.EndCall == null)
				{
					m_curAni.EndCall = resetcb;
				}
				else
				{
					m_curAni.EndCall += resetcb;
				}
			}
			return;
		}
		else if(State == EnityState.IDLE || State == EnityState.NO)
		{
			this.State = s;

			Action resetcb = null;
			if(cb != null)
			{
				resetcb = ()=>{
					if(cb != null)
						cb(true);
				};
			}
			m_playAni(resetcb);
		}
		else
		{
			if(cb != null)
				cb(false);
		}
	}
	private void m_playAni(Action endcall)
	{
		// An inactive object plays nothing: ATTACK and UNDERATTACK resolve at once and the
		// callback still fires.
		if(gameObject.activeSelf == false)
		{
			if(State == EnityState.ATTACK || State == EnityState.UNDERATTACK)
				State = isDead ? EnityState.DEAD : EnityState.IDLE;
			if(endcall != null)
				endcall();
			return;
		}

		XYZAnimation next = null;
		if(State == EnityState.IDLE || State == EnityState.NO)
		{
			next = m_idle;
		}
		else if (State == EnityState.ATTACK)
		{
			next = m_attack;
		}
		else if (State == EnityState.UNDERATTACK)
		{
			next = m_under_attack;
		}
		else if (State == EnityState.DEAD)
		{
			next = m_dead;
		}

		
		// The replaced animation is stopped with its end hook removed, then its pending callbacks
		// run, so interrupted callers still get their answer.
		if(m_curAni.Ani != null 
		   && m_curAni.Ani != next)
		{
			m_curAni.Ani.gameObject.SetActive(false);
			m_curAni.Ani.OnEndCallback = null;
			m_curAni.Ani.Stop();
			if(m_curAni.EndCall != null)
				m_curAni.EndCall();
		}

		// When next is already the current animation nothing restarts and the passed endcall is
		// not stored.
		if(
			m_curAni.Ani == null 
		   || m_curAni.Ani != next)
		{
			m_curAni.Ani = next;
			m_curAni.EndCall = endcall;
			m_curAni.Ani.gameObject.SetActive(true);
			next.OnEndCallback = () => {
				// EndCall is cleared before it runs, so a callback that requests a new state does
				// not get its own handler run a second time.
				Action call = m_curAni.EndCall;
				m_curAni.EndCall = null;
				if(call != null)
					call();
				m_nextAni();
			};
			
			m_curAni.Ani.Play();
		}
	}

	private void m_nextAni()
	{
		if(isDead || State == EnityState.DEAD)
		{
			State = EnityState.DEAD;
		}
		else
		{
			State = EnityState.IDLE;
		}
		m_playAni(null);
	}

	// Use this for initialization
	protected override bool OnInit()
	{
		m_idle = transform.GetChild<XYZAnimation>("Idle");
		m_dead = transform.GetChild<XYZAnimation>("Dead");
		m_attack = transform.GetChild<XYZAnimation>("Attack");
		m_under_attack = transform.GetChild<XYZAnimation>("UnderAttack");

		Reset();

		return true;
	}

	public void Reset()
	{
		if(m_curAni.Ani != null)
		{
			m_curAni.Ani.gameObject.SetActive(false);
			m_curAni.Ani.OnEndCallback = null;
			m_curAni.Ani.Stop();
		}
		// Pending callbacks are dropped here, not invoked; State NO lets the following IDLE
		// request through the IDLE/NO branch.
		m_curAni = new StateAni();
		State = EnityState.NO;
		isDead = false;
		PlayStateAni(EnityState.IDLE);
	}
}
