// Part of the stand-in for the Unity engine: Coroutine and the yield instructions a coroutine waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting { get { return _predicate(); } }
	}

	// Runs a routine with its nested routines on a stack; the engine loop resumes it each frame.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly string _methodName;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _waitFor;
		private double _resumeAt;
		private int _yieldFrame;
		internal bool _done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_methodName = methodName;
			_stack.Push(routine);
		}

		internal bool waitsForEndOfFrame { get { return _waitFor is WaitForEndOfFrame; } }

		internal void Stop()
		{
			_done = true;
			_stack.Clear();
			EngineLoop.coroutines.Remove(this);
			foreach (Coroutine waiting in EngineLoop.coroutines.ToArray())
			{
				if (waiting._waitFor == this && !waiting._done)
				{
					waiting.Run();
				}
			}
		}

		// Resumes the routine if what it waits on is over; endOfFrame tells which phase of the frame runs.
		internal void Resume(bool endOfFrame)
		{
			if (_done || waitsForEndOfFrame != endOfFrame)
			{
				return;
			}
			if (!endOfFrame && _yieldFrame == Time._frameCount)
			{
				return;
			}
			if (_waitFor is WaitForSeconds)
			{
				if (Time._time + 1E-06 < _resumeAt)
				{
					return;
				}
			}
			else if (_waitFor is CustomYieldInstruction)
			{
				if (((CustomYieldInstruction)_waitFor).keepWaiting)
				{
					return;
				}
			}
			else if (_waitFor is Coroutine)
			{
				if (!((Coroutine)_waitFor)._done)
				{
					return;
				}
			}
			else if (_waitFor is AsyncOperation)
			{
				if (!((AsyncOperation)_waitFor).isDone)
				{
					return;
				}
			}
			Run();
		}

		internal void Run()
		{
			_waitFor = null;
			while (!_done)
			{
				if (_stack.Count == 0)
				{
					Stop();
					return;
				}
				IEnumerator top = _stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (_done)
				{
					return;
				}
				if (!moved)
				{
					_stack.Pop();
					continue;
				}
				// a custom yield instruction is first asked the next frame: a routine that loops on one waits a frame a turn
				object current = top.Current;
				if (current is IEnumerator)
				{
					_stack.Push((IEnumerator)current);
					continue;
				}
				else if (current is Coroutine)
				{
					if (((Coroutine)current)._done)
					{
						continue;
					}
				}
				else if (current is WaitForSeconds)
				{
					_resumeAt = Time._time + ((WaitForSeconds)current)._seconds;
				}
				_waitFor = current;
				_yieldFrame = Time._frameCount;
				return;
			}
		}
	}
}
