/*
 * Animates one object through four phases chosen by `state` in Update. It flies down from StartPos
 * to a random point on a stand line, bounces, waits, then moves to TargetPos while shrinking.
 * After that it hides itself and calls the callback given to Fly. Fly resets every timer and
 * starts phase 1. OnDrag lets a drag over the object during the bounce or wait skip straight to
 * the fly-up.
 */
using System;
using UnityEngine;

public class FlyDaoAgent : ToBehaviour
{
	public Vector3 StartPos;
	public Vector3 StandLine;
	public Vector3 TargetPos;
	Vector3 m_standPos;
	/// <summary>
	/// Shared by all agents and incremented on each Fly, so successive objects land in rotating
	/// quarters of the stand line.
	/// </summary>
	static int Index = 0;
	/// <summary>
	/// Values 1–4 run the phases. Any other value, including 0 before Fly and 5 after fly-up, makes
	/// Update hide the object and call the callback.
	/// </summary>
	int state;
	public float FlyDownTime = 0.5f;
	public float JumpTime = 0.5f;
	public float StandTime = 0.5f;
	public float FlyUpTime = 0.5f;
	float m_flyDownTime;
	float m_jumpTime;
	float m_standTime;
	float m_flyUpTime;
	/// <summary>
	/// Gravity added to m_jumpSpeed every second during the bounce phase.
	/// </summary>
	float m_gSpeed = -50f;
	float m_jumpSpeed;
	Action m_callback;

	public void Fly(Action callback)
	{
		state = 1;
		Index++;
		m_flyDownTime = 0;
		m_jumpTime = 0;
		m_standTime = 0;
		m_flyUpTime = 0f;
		m_jumpSpeed = 0;
		// Example: StandLine.x = 400 gives qnum = 100. With Index 6, n = 2 and left = 200, so x
		// falls in 0–100 after subtracting half the line width to center it.
		int n = Index%4;
		float qnum = StandLine.x / 4.0f;
		float left = qnum * n;
		float x =  UnityEngine.Random.Range(left, left+qnum) - StandLine.x *0.5f;
		m_standPos = StartPos;
		m_standPos.x = x;
		m_standPos.y = StandLine.y;
		transform.localScale = Vector3.one;
		transform.position = StartPos;
		gameObject.SetActive(true);
		m_callback = callback;
	}

	void m_flyDownAni()
	{
		m_flyDownTime += Time.deltaTime;
		
		// Clamping t makes the final frame land exactly on the stand point.
		float t = Mathf.Clamp01(m_flyDownTime / FlyDownTime);
		float nx = StartPos.x + (m_standPos.x-StartPos.x) * t;
		float ny =StartPos.y + (m_standPos.y-StartPos.y) * t;
		Vector3 npos = transform.position;
		npos.x = nx;
		npos.y = ny;
		transform.position = npos;
		if (m_flyDownTime >= FlyDownTime)
		{
			state++;
		}
	}

	void m_jumpAni()
	{
		m_jumpSpeed += m_gSpeed * Time.deltaTime;
		
		float y = m_jumpSpeed * Time.deltaTime;
		Vector3 npos = transform.position;
		npos.y += y;
		// On each landing the speed reverses and is damped by 0.7 times a random 0.8–1.1. For
		// example, -1 becomes about 0.56–0.77. The phase ends once the speed after a bounce is 0.5
		// or less.
		if (npos.y <= m_standPos.y)
		{
			npos.y = m_standPos.y;
			m_jumpSpeed = m_jumpSpeed * -0.7f * UnityEngine.Random.Range(0.8f, 1.1f);
			if (Mathf.Abs(m_jumpSpeed) <= 0.5f)
			{
				state++;
			}
			
		}else
		{
			// In the air, a speed near zero is snapped to 0 around the top of a bounce.
			if (Mathf.Abs(m_jumpSpeed) <= 0.5f)
			{
				m_jumpSpeed = 0;
			}
		}
		m_jumpTime += Time.deltaTime;
		transform.position = npos;
	}

	void m_standAni()
	{
		m_standTime += Time.deltaTime;
		// A new random factor is drawn each frame. A negative factor can never pass the check, so
		// how long the object waits varies from run to run.
		float k = UnityEngine.Random.Range(-0.85f, 1.15f);
		if (m_standTime * k >= StandTime)
		{
			state++;
		}
	}

	void m_flyUpAni()
	{
		m_flyUpTime += Time.deltaTime;
		Vector3 npos = transform.position;
		float t = m_flyUpTime / FlyUpTime;
		npos = Vector3.Lerp(m_standPos, TargetPos, t);
		transform.position = npos;
		// Vector3.Lerp clamps t, so the position stops at TargetPos. The scale stays 1 until t
		// reaches 0.6, then shrinks linearly, for example to 0.8 at t = 0.8.
		Vector3 s = Vector3.one * Mathf.Clamp01((1.6f - t));
		transform.localScale = s;
		if (m_flyUpTime >= FlyUpTime)
		{
			state++;
		}
	}

	void Update()
	{
		if (state == 1)
			m_flyDownAni();
		else if(state == 2)
			m_jumpAni();
		else if(state == 3)
			m_standAni();
		else if(state == 4)
			m_flyUpAni();
		else
		{
			gameObject.SetActive(false);
			if (m_callback != null)
				m_callback();
		}

	}

	public void OnDrag(Vector2 scrpos)
	{
		// Only the bounce and wait phases react. The hit area is a 100-pixel square centered on
		// the object's screen position.
		if (state == 2 || state == 3)
		{
			float w = 50f;
			Vector2 itemPos = WindowsRoot.UICamera.WorldToScreenPoint(transform.position);
			
			if (scrpos.x >= itemPos.x - w && scrpos.x <= itemPos.x+w && scrpos.y >=itemPos.y - w && scrpos.y  <= itemPos.y + w)
			{
				state = 4;
			}
		}
	}
}
