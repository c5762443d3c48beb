/*
 * Schedules callbacks by time or by frame count on one shared component, using coroutines. The
 * first XTimer to wake becomes the instance the static methods use; until then they return -1.
 * Each scheduled callback gets an XTimerAction whose ID keys m_actions and whose enumerator lets
 * Cancel stop that coroutine. The coroutine removes its own entry when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XTimer : MonoBehaviour
{
    private class XTimerAction
    {
		/// <summary>
		/// IDs start at 100, so they never clash with the 0 returned for an immediate call or the
		/// -1 returned for a refusal.
		/// </summary>
		private static int s_id = 100;
        public XTimerAction()
        {
            this.ID = s_id++;
        }
        public int ID { get; private set; }
        public Action Action;
        public IEnumerator Call;
        public float FrameTime;
    }

    static XTimer m_instance = null;
    readonly Dictionary<int, XTimerAction> m_actions = new Dictionary<int, XTimerAction>();

    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;       
        }
    }

    public static int DelayCall(Action cb, float t)
    {
        if (m_instance == null)
        {
            return -1;
        }
        return m_instance.Call(cb, t, 0.0f, 0.0f);
    }

    public static int RepeatCall(Action cb, float delay, float repeat, float total = float.MaxValue)
    {
        if (m_instance == null)
        {
            return -1;
        }
        if (repeat <= 0)
        {
            return -1;
        }
        if (total <= 0)
        {
            return -1;
        }
        // A negative delay is clamped because m_call ends at once, without calling, on a negative
        // afterTime.
        if (delay < 0)
        {
            delay = 0;
        }
        return m_instance.Call(cb, delay, repeat, total);
    }

    public static void CancelCall(int id)
    {
        if (m_instance != null)
        {
            m_instance.Cancel(id);
        }
    }

    public static int FrameCall(Action cb, int delayFrame = 0, int repeatFrame = 1, int totalFrame = System.Int32.MaxValue, float totalTime=float.MaxValue)
    {
        if (m_instance == null)
        {
            return -1;
        }
        return  m_instance.Frame(cb, delayFrame, repeatFrame, totalFrame,totalTime);
    }


    public int Call(Action cb, float time, float repeat, float total)
    {
        if (cb == null)
        {
            return -1;
        }
        // With nothing to wait for, the callback runs now and 0 is returned, leaving no entry to
        // cancel.
        if (time <= 0 && repeat <= 0)
        {
            cb();
            return 0;
        }
        XTimerAction action = new XTimerAction();
        action.Action = cb;
        IEnumerator call = m_call(action, time, repeat, total);
        action.Call = call;
        m_actions[action.ID] = action;
        StartCoroutine(call);
        return action.ID;
    }

    public int Frame(Action cb, int after,int repeat, int total,float time)
    {
        if (cb == null)
        {
            return -1;
        }
        // The callback runs at once only when repeat is zero or less and one limit is zero or
        // less. FrameCall(cb, 3, 0) has positive default limits, so it still waits three frames
        // and then calls once.
        if (time <= 0 || total <= 0)
        {
            if(repeat <= 0)
            {
                cb();
                return 0;
            }
        }
        XTimerAction action = new XTimerAction();
        action.Action = cb;
        IEnumerator call = m_frameCall(action, after, repeat, total, time);
        action.Call = call;
        m_actions[action.ID] = action;
        StartCoroutine(call);
        return action.ID;
    }



    public void Cancel(int actionID)
    {
        XTimerAction action = null;
        if (m_actions.TryGetValue(actionID,out action))
        {
            // StopCoroutine needs the very enumerator that was passed to StartCoroutine, which is
            // why the action keeps it.
            StopCoroutine(action.Call);
            m_actions.Remove(actionID);
            action.Action = null;
            action.Call = null;
            action = null;

        }
    }

    public static void Clear()
    {
        if (m_instance != null)
        {
            m_instance.CancelAll();
        }
    }

    public void CancelAll()
    {
        var it = m_actions.Values.GetEnumerator();
        while (it.MoveNext())
        {
            XTimerAction one = it.Current;
            if (one != null && one.Call != null)
            {
                StopCoroutine(one.Call);
            }
        }
        m_actions.Clear();
        // StopAllCoroutines also stops any other coroutine started on this component.
        StopAllCoroutines();
    }

    IEnumerator m_call(XTimerAction action, float afterTime, float repeatTime,float totalTime)
    {
        if (action == null || action.Action==null || afterTime<0)
        {
            yield break;
        }

        if (afterTime > 0)
        {
            yield return new WaitForSeconds(afterTime);
        }

        if (repeatTime > 0)
        {
            float runTime = 0;
            // runTime grows by repeatTime after each wait and is tested before each call. With
            // delay 1, repeat 0.5 and total 1, the callback runs at 1, 1.5 and 2 seconds.
            while (runTime <= totalTime && action != null && action.Action != null)
            {
                action.Action();
                yield return new WaitForSeconds(repeatTime);
                runTime += repeatTime;
            }
        }
        else if (action != null && action.Action != null)
        {
            action.Action();
        }

        if (action != null)
        {
            m_actions.Remove(action.ID);
            action.Action = null;
            action.Call = null;
            action = null;
        }
    }

    IEnumerator m_frameCall(XTimerAction action, int after, int repeat, int totalFrame, float totalTime)
    {
        if (action == null || action.Action == null)
        {
            yield break;
        }
        if (after > 0)
        {
            for (int i = 0; i < after; i++)
            {
                yield return null;
            }
        }

        if (repeat > 0)
        {
            // Elapsed time is real time measured from the first repeat call, not scaled game time.
            float nowTime = Time.realtimeSinceStartup;
            float runTime = 0;
            int runFrame = 0;
            // runFrame counts calls, so totalFrame 2 gives three calls. The default repeatFrame of
            // 1 calls every frame until the call is cancelled or a limit is passed.
            while (runFrame <= totalFrame && runTime <= totalTime && action != null && action.Action!=null)
            {
                action.Action();
                for (int i = 0; i < repeat; i++)
                {
                    yield return null;
                }
                runTime = Time.realtimeSinceStartup - nowTime;
                runFrame++;
            }
        }
        else if (action != null && action.Action != null)
        {

            action.Action();
        }

        if (action != null)
        {
            // Removal after finishing keeps only pending callbacks in m_actions, so a later Cancel
            // of this ID does nothing.
            m_actions.Remove(action.ID);
            action.Action = null;
            action.Call = null;
            action = null;
        }

    }
}
