// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UITextList, a list of paragraphs shown in the label on its object.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	List<string> _paragraphs = new List<string>();

	public void Add(string text)
	{
		_paragraphs.Add(text);
		UpdateLabel();
	}

	public void Clear()
	{
		_paragraphs.Clear();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.text = string.Join("\n", _paragraphs);
		}
	}
}
