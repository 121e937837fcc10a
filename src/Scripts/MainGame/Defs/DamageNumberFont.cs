using System;

namespace CALNEVEL
{
	// a font of the damage numbers (DamageNumberData.fonts, in DamageFontType order): the width of a digit's cell
	[Serializable]
	public class DamageNumberFont
	{
		public float spacing = 8f;
	}
}
