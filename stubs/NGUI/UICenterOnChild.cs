// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UICenterOnChild, which springs the scroll view above it until a child is in the middle of its panel;
// as NGUI's, it centres on the child nearest the middle when it starts and whenever it is enabled again.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public float nextPageThreshold;
	public Action<GameObject> onCenter;
	public SpringPanel.OnFinished onFinished;

	bool _started;

	void Start()
	{
		_started = true;
		Recenter();
	}

	void OnEnable()
	{
		if (_started)
		{
			Recenter();
		}
	}

	// Centres on the active child nearest the middle of the panel.
	void Recenter()
	{
		UIPanel panel = Panel();
		if (panel == null)
		{
			return;
		}
		Vector3 center = Center(panel);
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			float sqrDist = (t.position - center).sqrMagnitude;
			if (t.gameObject.activeInHierarchy && sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}
		if (closest != null)
		{
			CenterOn(closest);
		}
	}

	// The panel of the scroll view above.
	UIPanel Panel()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t.GetComponent<UIScrollView>() != null)
			{
				return t.GetComponent<UIPanel>();
			}
		}
		return null;
	}

	static Vector3 Center(UIPanel panel)
	{
		Vector3[] corners = panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	public void CenterOn(Transform target)
	{
		UIPanel panel = Panel();
		if (panel != null && target != null)
		{
			Vector3 center = Center(panel);
			Transform pt = panel.transform;
			Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(center);
			offset.z = 0f;
			Vector3 localOffset = pt.localRotation * Vector3.Scale(offset, pt.localScale);
			SpringPanel.Begin(panel.gameObject, pt.localPosition - localOffset, springStrength).onFinished = onFinished;
		}
		else if (onFinished != null)
		{
			onFinished();
		}
		if (onCenter != null)
		{
			onCenter(target != null ? target.gameObject : null);
		}
	}
}
