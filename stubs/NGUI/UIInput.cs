// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIInput, a text field: a click selects it, and typed text goes to the selected one.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput selection;
	public string value = "";

	void OnClick()
	{
		selection = this;
	}

	void OnDisable()
	{
		if (selection == this)
		{
			selection = null;
		}
	}
}
