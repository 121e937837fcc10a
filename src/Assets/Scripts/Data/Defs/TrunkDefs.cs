/*
 * Supplies the TrunkDef for each TrunkType, together with settings shared by all trunks: open
 * distance, fill time and orb throw tuning. OnEnable builds a static dictionary from the data
 * array and ignores repeated types after the first. GetDef returns the matching def, or null, and
 * first rebuilds the dictionary through Game.Def.trunkDefs when it is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	[System.Serializable]
	public class TrunkDef
	{
		public TrunkType type;
		public Vector2 positionOffset;
		public bool clickable;
		
		[Header("Visual")]
		public float sortOrderOffset;
		public Sprite normalPalette;
		public int palleteVariation;
		public TinyAnimationClip idle;
		public TinyAnimationClip idleFG;
		public TinyAnimationClip open;
		public TinyAnimationClip itemEnter;
		public TinyAnimationClip itemEnterFG;
		public TinyAnimationClip close;
		
		public float stepOnRadius = 0.5f;
	}
	
	[CreateAssetMenu( fileName="TrunkDefs", menuName="DQ2/Defs/TrunkDefs" )]
	public class TrunkDefs : ScriptableObject
	{
		public Trunk trunkPrefab;

		/// <summary>
		/// These values belong to the asset as a whole and apply to every trunk type, unlike the
		/// per-type fields in TrunkDef.
		/// </summary>
		public float trunkOpenDistance = 5f;
		public float trunkFillTime = 4f;
		
		public Vector2 throwOrbOffset;
		public float trunkOrbSpeed = 10f;
		public AnimationCurve trunkOrbCurve;
		
		public TrunkDef[] data;
		/// <summary>
		/// Static, so the table outlives any single asset instance and is replaced on each OnEnable
		/// that has data.
		/// </summary>
		public static Dictionary<TrunkType, TrunkDef> trunkDefs;

		public static TrunkDef GetDef(TrunkType type)
		{
			if (  trunkDefs.IsNullOrEmpty() )
			{
				Game.Def.trunkDefs.OnEnable();
			}
			TrunkDef def = null;
			trunkDefs.TryGetValue( type, out def );
			return def;
		}
		
		private void OnEnable()
		{
			if ( data != null && data.Length > 0 )
			{
				trunkDefs = new Dictionary<TrunkType, TrunkDef>( new TrunkTypeComparer() );

				for ( int i = 0; i < data.Length; ++i )
				{
					TrunkDef def = data[i];
					TrunkDef existing;
					// With two entries of one type at indices 1 and 4, only index 1 is stored.
					if ( !trunkDefs.TryGetValue( def.type, out existing ) )
					{
						trunkDefs.Add( def.type, def );
					}
				}
			}
		}
	}
}
