// Stands in for UnityEngine.MonoBehaviour, coroutines (Coroutine, WaitForSeconds) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_EnableCalled;
        [NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        [NonSerialized] internal List<KeyValuePair<string, float>> m_Invokes = new List<KeyValuePair<string, float>>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var co in m_Coroutines.ToArray()) if (co.m_Routine == routine) co.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (var co in m_Coroutines.ToArray()) co.Stop(); }

        /// <summary>
        /// A method name that can't be found is skipped silently when due, while Unity logs an
        /// error for it.
        /// </summary>
        public void Invoke(string methodName, float time) { m_Invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Key == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_WakeTime;
        int m_Frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; m_Stack.Push(routine); }

        internal void Stop() { m_Done = true; m_Owner.m_Coroutines.Remove(this); }

        internal bool Ready()
        {
            if (m_Wait is WaitForSeconds) return Time.time >= m_WakeTime;
            if (m_Wait is Coroutine c) return c.m_Done;
            if (m_Wait is WWW w) return w.isDone;
            return Time.frameCount > m_Frame;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                m_Wait = top.Current;
                if (m_Wait is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (m_Wait is WaitForSeconds ws) m_WakeTime = Time.time + ws.m_Seconds;
                m_Frame = Time.frameCount;
                return;
            }
        }
    }
}
