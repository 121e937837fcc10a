/*
 * Holds per-loot-type droplet settings edited as Unity assets and serves them through a static
 * lookup. DropletDefs is a ScriptableObject whose OnEnable turns its data array into the shared
 * dropletDefs dictionary. It calls Initialize on each def it keeps, so that def's idle clip
 * variations can be found by clip name. Callers then use the static GetDef to fetch a DropletDef
 * by LootItemTypes, and GetIdleClipVariation on that def to pick a variation. GetDef depends on
 * OnEnable having already run on an asset with a non-empty data array.
 */
namespace CALNEVEL {
	using System.Collections.Generic;
	using UnityEngine;
	using PRIDALIN;

	[System.Serializable]
	public class DropletDef {
		public LootItemTypes currentDropType;

		public bool canBeClicked = true;
		public bool fliesToPlayer = true;
		public bool rotates = true;
		public bool diesAfterBouncing = true;

		public bool doesntBounce = false;
		public bool customDeathTime = false;
		public bool deadFall = false;
		public bool ricochetBack = false;

		public float initialYHeight = 0.0f;
		public float initialYVelocity = 0.15f;
		public float speed = 0.75f;
		public float gotoPlayerSpeed = 4.0f;
		public float gravity = -0.32f;
		public float coefficientOfRestitution = 0.5f;
		public float finishingBounceTime = 0.05f;
		public float shadowYOffset = -0.26f;

		public int goldValue = 0;
		public int gemValue = 0;

		public float trunkYOffset;

		public Attrib attribToHeal;
		public float attribHealAmount;

		public Sprite palleteSprite;
		public int palleteVariation;
		public DQ2SortingLayers sortingLayer;
		public float sortingOrderOffset = 0f;

		public TinyAnimationClip idleClip;
		public List<TinyAnimationClip> idleClipVariations = new List<TinyAnimationClip>();

		public TinyAnimationClip deathClip;
		public Sprite deathPaletteSprite;
		public int deathPaletteVariation;
		public bool deathAlphaFlicker;

		public SoundFXType appearSound = SoundFXType.BattleDropletAppear;

		/// <summary>
		/// Built by Initialize from idleClipVariations and keyed by each clip's name. Unity does
		/// not serialize private Dictionary fields, so this stays null until Initialize runs.
		/// </summary>
		private Dictionary<string,TinyAnimationClip> _idleClipVariations;

		public void Initialize()
		{
			_idleClipVariations = new Dictionary<string,TinyAnimationClip>();
			for(int i = 0; i < idleClipVariations.Count; i++)
			{
				TinyAnimationClip clip = idleClipVariations[i];
				// Dictionary.Add throws when two variations share a name, so clip names in the
				// list must be unique.
				_idleClipVariations.Add( clip.name, clip );
			}
		}

		public TinyAnimationClip GetIdleClipVariation(string clipName)
		{
			// An unknown name returns null rather than throwing. Initialize must have run first so
			// the dictionary exists.
			if (!_idleClipVariations.ContainsKey(clipName))
			{
				return null;
			}

			return _idleClipVariations[clipName];
		}
	}

	[CreateAssetMenu(fileName = "DropletDefs", menuName = "DQ2/Defs/DropletDefs")]
	public class DropletDefs : ScriptableObject
	{
		public LootDroplet dropletPrefab;

		public float deathFlickerTime = 0.3f;
		public float deathFlickerTotalTime = 2.0f;

		public DropletDef[] data;

		public TinyAnimationClip basicChestDroplet;
		public TinyAnimationClip basicChestDropletBounce;

		public TinyAnimationClip magicChestDroplet;
		public TinyAnimationClip magicChestDropletBounce;

		public TinyAnimationClip rareChestDroplet;
		public TinyAnimationClip rareChestDropletBounce;

		public TinyAnimationClip mythicChestDroplet;
		public TinyAnimationClip mythicChestDropletBounce;

		public TinyAnimationClip legendaryChestDroplet;
		public TinyAnimationClip legendaryChestDropletBounce;

		public float chestDeathPitchOffset = 0.033f;

		/// <summary>
		/// Static, so every DropletDefs instance shares it. Each OnEnable with data replaces the
		/// whole dictionary, so the most recently enabled asset wins.
		/// </summary>
		public static Dictionary<LootItemTypes, DropletDef> dropletDefs;
		public static DropletDef GetDef (LootItemTypes type)
		{
			DropletDef def = null;

			// LootItemTypes.None skips the lookup and returns null. For any other type the result
			// is the stored def, or the null that TryGetValue writes out when the type is not
			// registered.
			if( type != LootItemTypes.None 
				&& !dropletDefs.TryGetValue(type, out def)
				&& def == null )
			{
			}

			return def;
		}

		void OnEnable()
		{
			// An asset with a null or empty data array leaves any earlier dictionary in place.
			if (data != null && data.Length > 0)
			{
				dropletDefs = new Dictionary<LootItemTypes, DropletDef>(new LootItemTypesComparer());

				for (int i = 0; i < data.Length; i++)
				{
					DropletDef def = data [i];

					DropletDef check;
					// When two entries share a drop type, the first one in the array is kept and
					// initialized. Later duplicates are skipped and never get Initialize called on
					// them.
					if (!dropletDefs.TryGetValue (def.currentDropType, out check)) {
						def.Initialize ();

						dropletDefs.Add (def.currentDropType, def);
					}
				}
			}
		}
	}
}
