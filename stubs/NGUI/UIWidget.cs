// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIWidget, a sized, coloured rectangle centred on its transform.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		Center,
	}

	public Color color = Color.white;
	public int depth;
	int _width = 100;
	int _height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public int width
	{
		get { return _width; }
		set { _width = value; }
	}

	public int height
	{
		get { return _height; }
		set { _height = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(_width, _height); }
	}

	internal Vector3[] localCorners
	{
		get
		{
			float x = _width * 0.5f;
			float y = _height * 0.5f;
			return new Vector3[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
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

	public Vector3 worldCenter
	{
		get { return transform.position; }
	}

	public void SetDimensions(int w, int h)
	{
		_width = w;
		_height = h;
	}

	// Places the rectangle with its bottom-left corner at (x, y) in the parent's space.
	public void SetRect(float x, float y, float w, float h)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x + w * 0.5f;
		pos.y = y + h * 0.5f;
		transform.localPosition = pos;
		SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h));
	}

	public override void UpdateAnchors()
	{
		if (!isAnchored)
		{
			return;
		}
		Transform parent = transform.parent;
		Vector3 pos = transform.localPosition;
		float left = pos.x - _width * 0.5f;
		float right = pos.x + _width * 0.5f;
		float bottom = pos.y - _height * 0.5f;
		float top = pos.y + _height * 0.5f;
		if (leftAnchor.target != null)
		{
			Vector3[] sides = GetSides(leftAnchor.target, parent);
			left = Mathf.Lerp(sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
		}
		if (rightAnchor.target != null)
		{
			Vector3[] sides = GetSides(rightAnchor.target, parent);
			right = Mathf.Lerp(sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
		}
		if (bottomAnchor.target != null)
		{
			Vector3[] sides = GetSides(bottomAnchor.target, parent);
			bottom = Mathf.Lerp(sides[0].y, sides[2].y, bottomAnchor.relative) + bottomAnchor.absolute;
		}
		if (topAnchor.target != null)
		{
			Vector3[] sides = GetSides(topAnchor.target, parent);
			top = Mathf.Lerp(sides[0].y, sides[2].y, topAnchor.relative) + topAnchor.absolute;
		}
		transform.localPosition = new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
		SetDimensions(Mathf.RoundToInt(right - left), Mathf.RoundToInt(top - bottom));
	}
}
