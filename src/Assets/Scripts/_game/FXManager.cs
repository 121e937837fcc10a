using UnityEngine;

namespace CALNEVEL
{
	public static class FXManager
	{
		// a floating battle text (Game.CreateBuffLabel)
		public class FXLabel
		{
			public UILabel Label;

			public FXLabel(UILabel label)
			{
				Label = label;
			}
		}

		// a puff of dust at a running foot
		public static void SpawnFXRunSmoke(Vector3 position, bool flipX)
		{
			Game.CreateGenEffect(position, GenEffectType.LargeDust, -1, null, 1f, null, flipX);
		}
	}
}
