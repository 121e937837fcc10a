/*
 * Stores per-type pickup settings in a ScriptableObject asset, covering collider, amount, visuals,
 * sound and what spawns on pickup. A static dictionary indexes them by PickupType. OnEnable fills
 * the dictionary, keeping the first entry for each type. GetDef rebuilds it through
 * Game.Def.pickupDefs when it is null or empty.
 */
using PRIDALIN;
namespace CALNEVEL
{
	[System.Serializable]
	public class PickupDef
	{
		public PickupType type;
		public Vec2 colliderOffset;
		public int pickupAmount;
		[UnityEngine.TooltipAttribute("When the breakable spawns in, its position will be offset by this value")] 
			public UnityEngine.Vector2 positionOffset;

		public float colliderRadius = 0.5f;
		public bool clickable = true;

		[UnityEngine.HeaderAttribute("Visual")]
 		public UnityEngine.Sprite normalPalette;
 		public int palleteVariation;
 		public TinyAnimationClip idleClip;
 		public TinyAnimationClip deathClip;
 		public UnityEngine.Sprite shadowSprite;
 		public UnityEngine.Vector2 shadowOffset;

		[UnityEngine.HeaderAttribute("SoundFX")]
		public SoundFXType pickupSound;
		
		[UnityEngine.HeaderAttribute("On Player Pickup")]
		public Spawnables onPickupSpawnables = new Spawnables();
		
	}

	[UnityEngine.CreateAssetMenuAttribute(fileName="PickupDefs", menuName="DQ2/Defs/PickupDefs")]
	public class PickupDefs : UnityEngine.ScriptableObject 
	{
		public Pickup pickupPrefab;

		public PickupDef[] data;

		public static System.Collections.Generic.Dictionary<PickupType,PickupDef> pickupDefs;

		public static PickupDef GetDef(PickupType type)
		{
			if(pickupDefs.IsNullOrEmpty())
			{
				Game.Def.pickupDefs.OnEnable();
			}
			PickupDef def = null;
			// Types with no entry return null.
			pickupDefs.TryGetValue(type,out def);

			return def;
		}

		private void OnEnable()
		{
			if(data != null && data.Length > 0)
			{
				pickupDefs = new System.Collections.Generic.Dictionary<PickupType, PickupDef>(new PickupTypeComparer());
				for(int i = 0; i < data.Length; i++)
				{
					PickupDef def = data[i];
					PickupDef oldDef;
					if(!pickupDefs.TryGetValue(def.type,out oldDef))
					{
						pickupDefs.Add(def.type,def);

					}
				}
			}
		}

	}
}
