// Part of the stand-in for the Unity engine: MonoBehaviour, the base of game scripts (coroutines started, waited on and stopped).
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
		}	}
}
