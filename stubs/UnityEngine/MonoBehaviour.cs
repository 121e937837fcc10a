// Part of the stand-in for the Unity engine: MonoBehaviour, the base of game scripts (coroutines, Invoke).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _onEnableCalled;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return StartCoroutine(routine, methodName);
		}

		private Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new System.NullReferenceException("routine is null");
			}
			if (_destroyed || !gameObject._inScene || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			EngineLoop.coroutines.Add(co);
			co.Run();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine._owner == this)
			{
				routine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in EngineLoop.coroutines.ToArray())
			{
				if (co._owner == this && co._routine == routine)
				{
					co.Stop();
				}
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineLoop.coroutines.ToArray())
			{
				if (co._owner == this && co._methodName == methodName)
				{
					co.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvokes(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}
