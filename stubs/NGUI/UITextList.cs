// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UITextList, a list of paragraphs shown in its text label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;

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
		if (textLabel != null)
		{
			textLabel.text = string.Join("\n", _paragraphs);
		}
	}
}
