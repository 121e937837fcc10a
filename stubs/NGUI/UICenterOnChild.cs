// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UICenterOnChild, which springs the scroll view above it until a child is in the middle of its panel.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public float nextPageThreshold;
	public Action<GameObject> onCenter;
	public SpringPanel.OnFinished onFinished;

	public void CenterOn(Transform target)
	{
		UIPanel panel = null;
		for (Transform t = transform; t != null && panel == null; t = t.parent)
		{
			if (t.GetComponent<UIScrollView>() != null)
			{
				panel = t.GetComponent<UIPanel>();
			}
		}
		if (panel != null && target != null)
		{
			Vector3[] corners = panel.worldCorners;
			Vector3 center = (corners[0] + corners[2]) * 0.5f;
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
