using System;

namespace CALNEVEL
{
	// the colour and outline of a TinyLabel
	[Serializable]
	public struct UILabelStyle
	{
		public UILabelColorType color;
		public UILabelStrokeType stroke;
	}
}
