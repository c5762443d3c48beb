/*
 * Counts down whole seconds on a label and calls a timeout action at zero; any left mouse release
 * cancels the countdown. Each UpdateTimer pass waits one second on the label's coroutine runner,
 * then starts a new pass and stores it so Stop can halt it.
 */
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class UIWaitTimer
{
	private Text m_label;
	private Action m_onTimeout;
	private uint m_waitTime;
	private Coroutine m_routine;

	public UIWaitTimer(Text label , uint time , Action onTimeout)
	{
		m_label = label;
		m_onTimeout = onTimeout;
		m_waitTime = time;
	}

	public void Begin()
	{
		// A zero time makes Begin do nothing.
		if(m_waitTime == 0)
			return;
		WaitTime = m_waitTime;
	}

	public void Stop()
	{
		WaitTime = 0;
	}

	private uint WaitTime { set { 
			m_waitTime = value;
			// The running coroutine is stopped before any new one starts.
			if(m_routine != null)
				m_label.StopCoroutine(m_routine);
			if(value != 0)
			{
				m_label.text = value.ToString();
				m_label.gameObject.SetActive(true);
				m_routine = m_label.StartCoroutine(UpdateTimer());
			}
			else
			{
				m_label.gameObject.SetActive(false);
			}
		
		} }

	public IEnumerator UpdateTimer()
	{
		if(m_label == null)
			yield break;

		// Waits one second, checking for a mouse release every frame.
		float tickEnd = Time.time + 1.0f;
		do
		{
			yield return null;
			if(Input.GetMouseButtonUp(0))
			{
				this.Stop();
				yield break;
			}
		} while(Time.time < tickEnd);

		// With time 3 the label shows 3, then 2 and 1 a second apart, and after a further second
		// the action runs and the label hides.
		if( -- m_waitTime <= 0)
		{
			if(m_onTimeout != null)
			{
				m_onTimeout();
			}
			WaitTime = 0;
			yield break;
		}

		m_label.text = m_waitTime.ToString();

		if(Input.GetMouseButtonUp(0))
		{
			this.Stop();
			yield break;
		}

		m_routine = m_label.StartCoroutine( UpdateTimer());
	}
}
