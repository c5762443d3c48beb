/*
 * Runs callbacks from a component's LateUpdate after a delay, at an interval and for a total,
 * counted either in frames or in seconds. TimeAction and FrameAction queue an XTimeRunInfo and
 * enable the component. Each LateUpdate advances every entry, drops finished ones and disables the
 * component once the list is empty. Callbacks receive the entry as a read-only XTimeToDoInfo, and
 * the returned ID is what Stop takes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XTimeToDoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Setters are protected, so only the run entry can change the ID, progress, call count and
    /// Rate that callbacks read.
    /// </summary>
    public class XTimeToDoInfo
    {
        public int ID { get; protected set; }

        public float Total { get; protected set; }

        public float Process { get; protected set; }

        public int CallCount { get; protected set; }

        public float Rate { get; protected set; }
    }
    class XTimeRunInfo : XTimeToDoInfo
    {
        /// <summary>
        /// Shared by all entries on every behaviour and starting at 1, so IDs do not collide with
        /// the -1 returned for a null action.
        /// </summary>
        static int s_id = 1;
        float Delay;
        bool BFrameType;
        float Interval;
        Action<XTimeToDoInfo> m_timeAction;

        float waitTime;

        public bool IsDone;

        public XTimeRunInfo(Action<XTimeToDoInfo> action, float delay = 0, float interval = 0, float totalTime = 0.0f, bool bframecall = true)
        {
            m_timeAction = action;
            Delay = delay;
            BFrameType = bframecall;
            Interval = interval;
            Total = totalTime;
            // A total of zero or less means the entry runs until it is stopped.
            if (Total <= 0)
            {
                Total = float.MaxValue;
            }
            Process = 0.0f;
            waitTime = delay;
            Rate = 0;
            CallCount = 0;
            ID = s_id++;
        }

        public void Run(float timeDelta)
        {
            if (IsDone)
            {
                return;
            }
            if (m_timeAction == null)
            {
                IsDone = true;
                return;
            }

            // Delay and Interval count down by one per Run in frame mode, or by elapsed seconds in
            // time mode. At zero the action runs and the wait restarts from Interval, so an
            // Interval of 0 calls the action every frame.
            if (waitTime <= 0)
            {
                m_timeAction(this);
                CallCount++;
                
                if (Total > 0)
                {
                    // The end test comes after the call and is strict. With no delay or interval
                    // and a total of 3 frames, the action runs five times, at Process 0 through 4.
                    if (Process>Total)
                    {
                        IsDone = true;
                        return;
                    }

                }

                // Process advances only on calls, by one or by that frame's delta, so frames spent
                // waiting on the interval do not count toward Total.
                if (BFrameType)
                {
                    Process++;
                }
                else
                {
                    Process += timeDelta;
                }

                if (Total > 0)
                {
                    Rate = Process / Total;
                }
                waitTime = Interval;
            }
            else
            {
                if (BFrameType)
                {
                    waitTime -= 1;
                }
                else
                {
                    waitTime -= timeDelta;
                }
            }
        }
    }
    List<XTimeRunInfo> m_runActions = new List<XTimeRunInfo>();
    public bool IsRunning
    {
        get
        {
            return m_runActions.Count > 0;
        }
    }

    void LateUpdate()
    {
        if (m_runActions.Count == 0)
        {
            return;
        }
        // Count is re-read on each pass, so an action added by a callback also runs this frame.
        for (int i = 0; i < m_runActions.Count; ++i)
        {
            XTimeRunInfo info = m_runActions[i];
            info.Run(Time.deltaTime);
        }
        // Removal runs backwards after every entry has run, so an entry that Stop marked from
        // inside a callback leaves here.
        for (int i = m_runActions.Count-1; i >=0; --i)
        {
            if (m_runActions[i].IsDone)
            {
                m_runActions.RemoveAt(i);
            }
        }
        if (m_runActions.Count == 0)
        {
            this.enabled = false;
        }
    }

    int RunAction(Action<XTimeToDoInfo> action, float delay = 0, float Interval = 0, float totalTime = 0.0f, bool bframecall = true)
    {
        if (action == null)
        {
            return -1;
        }
        XTimeRunInfo newInfo = new XTimeRunInfo(action, delay, Interval, totalTime, bframecall);
        m_runActions.Add(newInfo);
        this.enabled = true;
        return newInfo.ID;
    }

    public int TimeAction(Action<XTimeToDoInfo> action, float delay = 0.0f, float Interval = 0.0f, float totalTime = 0.0f)
    {
        if (action == null)
        {
            return -1;
        }
        return RunAction(action, delay, Interval, totalTime, false);
    }
    public int FrameAction(Action<XTimeToDoInfo> action, int delay = 0, int Interval = 0, int totalFrame = 0)
    {
        if (action == null)
        {
            return -1;
        }
        return RunAction(action, delay, Interval, totalFrame);
    }

    public void Stop(int id)
    {
        for (int i = 0; i < m_runActions.Count; ++i)
        {
            XTimeRunInfo info = m_runActions[i];
            if (info.ID == id)
            {
                info.IsDone = true;
                return;
            }
        }
    }

    public void StopAll()
    {
        m_runActions.Clear();
        this.enabled = false;
    }

    public static XTimeToDoBehaviour Attach(GameObject o)
    {    
        if (o == null)
        {
            return null;
        }
        return UnityEx.SafeAddComponent<XTimeToDoBehaviour>(o);
    }

    public static XTimeToDoBehaviour Attach(Transform t)
    {
        if (t == null)
        {
            return null;
        }
        return UnityEx.SafeAddComponent<XTimeToDoBehaviour>(t.gameObject);
    }
}
