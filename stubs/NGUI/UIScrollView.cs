// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIScrollView, which moves a clipped panel over its content.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	// Moves the content by the given amount while the clipping region stays where it is on screen.
	internal void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			p.clipOffset -= new Vector2(relative.x, relative.y);
		}
	}

	// Brings the top-left of the content to the top-left of the clipping region.
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null || !p.hasClipping)
		{
			return;
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false, true);
		Vector3[] clip = p.localCorners;
		Vector3 offset = Vector3.zero;
		if (b.size.x > clip[2].x - clip[0].x)
		{
			offset.x = clip[0].x - b.min.x;
		}
		if (b.size.y > clip[2].y - clip[0].y)
		{
			offset.y = clip[2].y - b.max.y;
		}
		MoveRelative(offset);
		RestrictWithinBounds(true);
	}

	// Moves the content back so that it fills the clipping region (or stays inside it when smaller).
	public void RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null || !p.hasClipping)
		{
			return;
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false, true);
		Vector3[] clip = p.localCorners;
		Vector3 offset = new Vector3(ConstrainAxis(b.min.x, b.max.x, clip[0].x, clip[2].x), ConstrainAxis(b.min.y, b.max.y, clip[0].y, clip[2].y), 0f);
		if (offset.sqrMagnitude < 0.0001f)
		{
			return;
		}
		if (instant)
		{
			MoveRelative(offset);
		}
		else
		{
			SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		}
	}

	static float ConstrainAxis(float min, float max, float clipMin, float clipMax)
	{
		bool larger = max - min > clipMax - clipMin;
		if (larger ? min > clipMin : min < clipMin)
		{
			return clipMin - min;
		}
		if (larger ? max < clipMax : max > clipMax)
		{
			return clipMax - max;
		}
		return 0f;
	}
}
