// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIPanel, the parent of widgets, with its alpha, sorting order and clipping region.
using UnityEngine;

public class UIPanel : UIRect
{
	public int sortingOrder;
	float _alpha = 1f;
	bool _clipped;
	Vector2 _clipCenter;
	Vector2 _clipSize;
	internal Vector2 clipOffset;

	public override float alpha
	{
		get { return _alpha; }
		set { _alpha = Mathf.Clamp01(value); }
	}

	public float height
	{
		get
		{
			Vector3[] corners = localCorners;
			return corners[1].y - corners[0].y;
		}
	}

	internal bool hasClipping
	{
		get { return _clipped; }
	}

	// Corners in the panel's own space: the clipping region when it has one, else what the UI camera sees.
	internal Vector3[] localCorners
	{
		get
		{
			if (_clipped)
			{
				Vector2 c = _clipCenter + clipOffset;
				float x = _clipSize.x * 0.5f;
				float y = _clipSize.y * 0.5f;
				return new Vector3[] { new Vector3(c.x - x, c.y - y), new Vector3(c.x - x, c.y + y), new Vector3(c.x + x, c.y + y), new Vector3(c.x + x, c.y - y) };
			}
			Camera cam = UICamera.first != null ? UICamera.first.GetComponent<Camera>() : null;
			Vector3[] corners = new Vector3[4];
			if (cam != null)
			{
				corners[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0f));
				corners[1] = cam.ViewportToWorldPoint(new Vector3(0f, 1f));
				corners[2] = cam.ViewportToWorldPoint(new Vector3(1f, 1f));
				corners[3] = cam.ViewportToWorldPoint(new Vector3(1f, 0f));
			}
			for (int i = 0; i < 4; i++)
			{
				corners[i] = transform.InverseTransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < 4; i++)
			{
				corners[i] = transform.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	// Clips the panel to a width x height region centred on (x, y) of its own space.
	public void SetRect(float x, float y, float width, float height)
	{
		_clipped = true;
		_clipCenter = new Vector2(x, y);
		_clipSize = new Vector2(width, height);
	}

	public bool IsVisible(Vector3 worldPos)
	{
		if (_alpha < 0.001f)
		{
			return false;
		}
		if (!_clipped)
		{
			return true;
		}
		Vector3[] corners = localCorners;
		Vector3 pos = transform.InverseTransformPoint(worldPos);
		return pos.x >= corners[0].x && pos.x <= corners[2].x && pos.y >= corners[0].y && pos.y <= corners[2].y;
	}
}
