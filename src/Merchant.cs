/*
 * Holds per-type merchant settings as data in an asset and looks them up by MerchantType. OnEnable
 * builds the static defs dictionary from the data array, keeping the first entry for each type.
 * When the dictionary is null or empty, GetDef rebuilds it through Game.Def.merchantDefs before
 * looking up a type.
 */
using PRIDALIN;
namespace CALNEVEL
{
	[System.Serializable]
	public class MerchantDef
	{
		public MerchantType type;
		
		public UnityEngine.Vector2 positionOffset;
		
		public bool clickable;

		[UnityEngine.HeaderAttribute("Visual")]
		public float sortOrderOffset;
		public UnityEngine.Sprite normalPalette;
		public int palleteVariation;

		public TinyAnimationClip idleClip;
		
		public float stepOnRadius = 0.5f;
		
	}

	[UnityEngine.CreateAssetMenuAttribute(fileName="MerchantDefs", menuName="DQ2/Defs/MerchantDefs")]
	public class MerchantDefs : TinyData 
	{
		public Merchant merchantPrefab;

		public MerchantDef[] data;
		
		public static System.Collections.Generic.Dictionary<MerchantType,MerchantDef> defs;
		
		public static MerchantDef GetDef(MerchantType type)
		{
			if(defs.IsNullOrEmpty())
			{
				Game.Def.merchantDefs.OnEnable();
			}
			MerchantDef def = null;
			// Types with no entry return null.
			defs.TryGetValue(type,out def);

			return def;
		}

		private void OnEnable()
		{
			if(data != null && data.Length > 0)
			{
				defs = new System.Collections.Generic.Dictionary<MerchantType, MerchantDef>(new MerchantTypeComparer());
				for(int i = 0; i < data.Length; i++)
				{
					MerchantDef def = data[i];
					MerchantDef oldDef;
					if(!defs.TryGetValue(def.type,out oldDef))
					{
						defs.Add(def.type,def);
					}
				}
			}
		}
	}
}
