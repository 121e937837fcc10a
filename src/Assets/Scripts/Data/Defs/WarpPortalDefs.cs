/*
 * Provides the WarpPortalDef for each WarpPortalType, plus the portal prefab and a stopping
 * distance shared by all portals. OnEnable fills a static dictionary from the data array and keeps
 * the first def per type. GetDef returns the def for a type, or null, and first rebuilds the
 * dictionary through Game.Def.warpPortalDefs if it is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	[System.Serializable]
	public class WarpPortalDef
	{
		public WarpPortalType type;
		public Vector2 positionOffset;
		
		public float stepOnRadius = 0.5f;
		
		[Header("Visual")]
		public float sortOrderOffset;
		public Sprite normalPalette;
		public int palleteVariation;
		public TinyAnimationClip activeClip;
	}
	
	[CreateAssetMenu( fileName="WarpPortalDefs", menuName="DQ2/Defs/WarpPortalDefs" )]
	public class WarpPortalDefs : ScriptableObject
	{
		public WarpPortal warpPortalPrefab;
		public float stoppingDistance;
		
		public WarpPortalDef[] data;
		/// <summary>
		/// One static table shared by all portals, rebuilt whenever OnEnable sees a non-empty data
		/// array.
		/// </summary>
		public static Dictionary<WarpPortalType, WarpPortalDef> defs;

		public static WarpPortalDef GetDef(WarpPortalType type)
		{
			if (  defs.IsNullOrEmpty() )
			{
				Game.Def.warpPortalDefs.OnEnable();
			}
			WarpPortalDef def = null;
			defs.TryGetValue( type, out def );
			return def;
		}
		
		private void OnEnable()
		{
			if ( data != null && data.Length > 0 )
			{
				defs = new Dictionary<WarpPortalType, WarpPortalDef>( new WarpPortalTypeComparer() );

				for ( int i = 0; i < data.Length; ++i )
				{
					WarpPortalDef def = data[i];
					WarpPortalDef existing;
					// Later entries of an already stored type are skipped rather than overwriting
					// it.
					if ( !defs.TryGetValue( def.type, out existing ) )
					{
						defs.Add( def.type, def );
					}
				}
			}
		}
	}
}
