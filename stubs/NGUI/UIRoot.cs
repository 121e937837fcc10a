// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIRoot, which scales the UI so that the screen is activeHeight UI pixels tall.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Constrained,
	}

	public Scaling scalingStyle;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;

	// The screen height in UI pixels: the designed height, or taller when the width must fit a narrower screen.
	public int activeHeight
	{
		get
		{
			float screenAspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			float designAspect = manualHeight > 0 ? (float)manualWidth / manualHeight : 1f;
			if (fitWidth && (!fitHeight || screenAspect < designAspect))
			{
				return Mathf.RoundToInt(manualWidth / screenAspect);
			}
			return manualHeight;
		}
	}

	void Update()
	{
		int h = activeHeight;
		if (h > 0)
		{
			float s = 2f / h;
			transform.localScale = new Vector3(s, s, s);
		}
	}
}
