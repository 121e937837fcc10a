using System;

namespace CALNEVEL
{
	// a colour as the def files write it
	[Serializable]
	public class MyColor
	{
		public float r;
		public float g;
		public float b;
		public float a = 1f;

		public MyColor()
		{
		}

		public MyColor(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}
