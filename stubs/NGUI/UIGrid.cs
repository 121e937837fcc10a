// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIGrid, which lays its children out in a row or a column of cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;
	public UIWidget.Pivot pivot;
	public Arrangement arrangement;

	void Start()
	{
		Reposition();
	}

	// Puts each (active, if hideInactive) child in its cell, the row (or column) centred on the grid.
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		bool vertical = arrangement == Arrangement.Vertical;
		float cell = vertical ? -cellHeight : cellWidth;
		float start = -(children.Count - 1) * cell * 0.5f;
		for (int i = 0; i < children.Count; i++)
		{
			Transform child = children[i];
			float at = start + i * cell;
			child.localPosition = new Vector3(vertical ? 0f : at, vertical ? at : 0f, child.localPosition.z);
		}
	}
}
