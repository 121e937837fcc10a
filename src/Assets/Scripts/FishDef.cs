using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// A kind of fish: the item it gives when caught, its score, and how it behaves on the line and around the lure.
	[Serializable]
	public class FishDef
	{
		public int id;
		public int itemDefId;
		public FishSize size;
		public int score;
		[UnityEngine.Tooltip("How long the fish can fight before it is exhausted")]
		public float health = 10f;
		[UnityEngine.Tooltip("How fast the fish wears the line's tension down while it pulls")]
		public float strength = 1f;
		public float speed = 1f;
		[UnityEngine.Tooltip("The FishCurve (FishingBehaviorData) saying when, over the fight, the fish pulls")]
		public int fightCurveId;
		[UnityEngine.Tooltip("How quickly the fish grows interested in a lure it likes")]
		public float curiosity = 1f;
		public BobberMovementRates movementPreference;
		public List<int> preferredLureIds = new List<int>();

		[NonSerialized]
		ItemDef _itemDef;

		public ItemDef ItemDef
		{
			get
			{
				if (_itemDef == null)
				{
					_itemDef = DefManager.GetItemDef(itemDefId);
				}
				return _itemDef;
			}
		}
	}
}
