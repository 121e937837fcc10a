// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): NGUIMath, the bounds of the widgets under a transform and point conversions between cameras.
using UnityEngine;

public static class NGUIMath
{
	// The bounds, in world space, of the active, enabled widgets under (and on) the transform.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return CalculateBounds(null, trans, false, true);
	}

	// The bounds, in relativeTo's space, of the widgets on content (and under it, with considerChildren).
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
	{
		return CalculateBounds(relativeTo, content, considerInactive, considerChildren);
	}

	static Bounds CalculateBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren)
	{
		if (content == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		UIWidget[] widgets = considerChildren ? content.GetComponentsInChildren<UIWidget>(considerInactive) : content.GetComponents<UIWidget>();
		bool found = false;
		Bounds b = new Bounds();
		for (int i = 0; i < widgets.Length; i++)
		{
			UIWidget w = widgets[i];
			if (!considerInactive && !w.enabled)
			{
				continue;
			}
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; j++)
			{
				Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(corners[j]) : corners[j];
				if (!found)
				{
					b = new Bounds(p, Vector3.zero);
					found = true;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		if (!found)
		{
			return new Bounds(relativeTo != null ? Vector3.zero : content.position, Vector3.zero);
		}
		return b;
	}

	// Where a point seen by worldCam appears for uiCam: in uiCam's world, or in relativeTo's space when given.
	public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
	{
		Vector3 pos = uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(worldPos));
		if (relativeTo == null)
		{
			return pos;
		}
		return relativeTo.InverseTransformPoint(pos);
	}
}
