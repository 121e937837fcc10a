// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): SpringPanel, which springs a panel to a target position as frames run.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	internal Vector3 target;
	internal float strength = 10f;
	internal OnFinished onFinished;

	internal static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done)
		{
			after = target;
		}
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null)
		{
			sv.MoveRelative(after - before);
		}
		else
		{
			transform.localPosition = after;
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
