// Stand-in for Unity's coroutine types (Unity engine): YieldInstruction, Coroutine, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation; EngineLoop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Fixed, Coroutine, Custom }
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal WaitKind m_kind;
		internal int m_waitFrame;
		internal float m_until;
		internal object m_waitObject;
		internal Coroutine m_waitCoroutine;
		internal List<Coroutine> m_waiters;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : m_progress; } }
		public int priority { get; set; }
		/// <summary>
		/// A handler added after Complete has run is never called here, while Unity calls a handler
		/// added after completion right away.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			m_isDone = true;
			m_progress = 1f;
			if (completed != null) completed(this);
		}
	}
}
