// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIRect, the base of widgets and panels, with their anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
	}

	public class AnchorPoint
	{
		public int absolute;
		internal Transform target;
		internal float relative;

		internal void Set(Transform t, float rel, int abs)
		{
			target = t;
			relative = rel;
			absolute = abs;
		}
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	internal AnchorPoint leftAnchor = new AnchorPoint();
	internal AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
	bool _anchorsDirty = true;

	public abstract float alpha { get; set; }

	public abstract Vector3[] worldCorners { get; }

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go, 0f, 0, 0f, 0, 1f, 0, 1f, 0);
	}

	public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, left, leftOffset);
		bottomAnchor.Set(t, bottom, bottomOffset);
		rightAnchor.Set(t, right, rightOffset);
		topAnchor.Set(t, top, topOffset);
		_anchorsDirty = true;
	}

	public void ResetAndUpdateAnchors()
	{
		_anchorsDirty = false;
		UpdateAnchors();
	}

	public void ParentHasChanged()
	{
		_anchorsDirty = true;
	}

	protected virtual void OnEnable()
	{
		_anchorsDirty = true;
	}

	protected virtual void Update()
	{
		if (_anchorsDirty || updateAnchors == AnchorUpdate.OnUpdate)
		{
			_anchorsDirty = false;
			UpdateAnchors();
		}
	}

	protected bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public virtual void UpdateAnchors()
	{
	}

	// The four corners (bottom-left, top-left, top-right, bottom-right) of an anchor target, in the given space.
	internal static Vector3[] GetSides(Transform target, Transform relativeTo)
	{
		UIRect rect = target.GetComponent<UIRect>();
		Vector3[] corners = new Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 world = rect != null ? rect.worldCorners[i] : target.position;
			corners[i] = relativeTo != null ? relativeTo.InverseTransformPoint(world) : world;
		}
		return corners;
	}
}
