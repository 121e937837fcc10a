using System;
using UnityEngine;

namespace CALNEVEL
{
	// One fish living in a fishing nook, as the server keeps it; its size scales the score it is worth.
	[Serializable]
	public class FishInstance
	{
		public int id;
		public int fishDefId;
		public float sizeModifier = 1f;

		[NonSerialized]
		FishDef _def;

		public FishDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetFishDefById(fishDefId);
				}
				return _def;
			}
		}

		public int CalculateScore()
		{
			return Mathf.RoundToInt(Def.score * sizeModifier);
		}
	}
}
