// Stand-in for UnityEngine (Unity engine): MonoBehaviour (messages, coroutines, Invoke) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        internal void EnsureAwake()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Host.SendMessageTo(this, "Awake");
        }

        internal void CallOnEnable()
        {
            if (m_OnEnableCalled) return;
            m_OnEnableCalled = true;
            Host.SendMessageTo(this, "OnEnable");
        }

        internal void CallOnDisable()
        {
            if (!m_OnEnableCalled) return;
            m_OnEnableCalled = false;
            Host.SendMessageTo(this, "OnDisable");
        }

        internal override void OnEnabledChanged()
        {
            GameObject go = m_GameObject;
            if (go == null || !go.IsLive || !go.activeInHierarchy || !m_Awoken || m_Destroyed) return;
            if (m_Enabled) CallOnEnable();
            else CallOnDisable();
        }

        // Live for Start/Update: awake, enabled, on an active object in the scene.
        internal bool IsRunnable
        {
            get { return !m_Destroyed && m_Awoken && m_Enabled && m_GameObject.IsLive && m_GameObject.activeInHierarchy; }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineCore(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, null, false);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutineCore((IEnumerator)m.Invoke(this, null), methodName);
        }

        private Coroutine StartCoroutineCore(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.IsLive || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            Host.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Host.s_Coroutines.ToArray())
            {
                if (c.m_Owner == this && c.m_MethodName == methodName) c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.s_Coroutines.ToArray())
            {
                if (c.m_Owner == this) c.Stop();
            }
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            Host.s_Invokes.Add(new Host.InvokeEntry { Owner = this, Method = methodName, Time = Time.s_Time + time, Rate = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Any repeat rate above 0 passes in this stub; Unity throws this exception for rates
            // up to 0.00001 too, as its message says.
            if (repeatRate <= 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Host.s_Invokes.Add(new Host.InvokeEntry { Owner = this, Method = methodName, Time = Time.s_Time + time, Rate = repeatRate });
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal bool m_EndOfFrame;
        private int m_ResumeFrame;
        private double m_ResumeTime;
        private Coroutine m_WaitCoroutine;
        private AsyncOperation m_WaitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            Host.s_Coroutines.Remove(this);
        }

        internal bool IsReady
        {
            get
            {
                if (m_EndOfFrame) return false;
                if (Time.frameCount < m_ResumeFrame || Time.s_Time < m_ResumeTime) return false;
                if (m_WaitCoroutine != null && !m_WaitCoroutine.m_Done) return false;
                if (m_WaitOperation != null && !m_WaitOperation.isDone) return false;
                return true;
            }
        }

        // Runs the coroutine until its next yield.
        internal void Advance()
        {
            m_EndOfFrame = false;
            m_WaitCoroutine = null;
            m_WaitOperation = null;
            m_ResumeTime = 0;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.Report(e);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        // A coroutine waiting on this one resumes in the same frame, as in Unity.
                        foreach (Coroutine waiting in Host.s_Coroutines.ToArray())
                        {
                            if (waiting.m_WaitCoroutine == this && !waiting.m_Done) waiting.Advance();
                        }
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                m_ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds) m_ResumeTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                else if (y is WaitForEndOfFrame)
                {
                    m_EndOfFrame = true;
                    m_ResumeFrame = Host.s_InFrame && !Host.s_InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                }
                else if (y is Coroutine) m_WaitCoroutine = (Coroutine)y;
                else if (y is AsyncOperation) m_WaitOperation = (AsyncOperation)y;
                return;
            }
        }

        internal bool IsEndOfFrameReady
        {
            get { return m_EndOfFrame && Time.frameCount >= m_ResumeFrame; }
        }
    }
}
