using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The UI style asset (GameDef.CurrentUIStyle): the colour of each UILabelColorType and UILabelStrokeType.
	/// </summary>
	[CreateAssetMenu(fileName = "UIStyle", menuName = "DQ2/UI Style")]
	public class UIStyle : ScriptableObject
	{
		[Serializable]
		public struct LabelColor
		{
			public UILabelColorType type;
			public Color color;
		}

		[Serializable]
		public struct LabelStrokeColor
		{
			public UILabelStrokeType type;
			public Color color;
		}

		public LabelColor[] labelColors = new LabelColor[0];
		public LabelStrokeColor[] labelStrokeColors = new LabelStrokeColor[0];

		public LabelColor GetLabelColor(UILabelColorType type)
		{
			for (int i = 0; i < labelColors.Length; i++)
			{
				if (labelColors[i].type == type)
				{
					return labelColors[i];
				}
			}
			return new LabelColor { type = type, color = Color.white };
		}

		public LabelStrokeColor GetLabelStrokeColor(UILabelStrokeType type)
		{
			for (int i = 0; i < labelStrokeColors.Length; i++)
			{
				if (labelStrokeColors[i].type == type)
				{
					return labelStrokeColors[i];
				}
			}
			return new LabelStrokeColor { type = type, color = Color.clear };
		}
	}
}
