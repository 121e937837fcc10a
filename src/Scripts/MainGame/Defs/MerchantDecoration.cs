using System;
using UnityEngine;

namespace CALNEVEL
{
	// A decoration of a merchant's shop screen: where it sits, the clips it plays one of, and its alpha.
	[Serializable]
	public class MerchantDecoration
	{
		public Vector2 position;
		public UITinyAnimClip[] clips;
		public float alpha = 1f;
	}
}
