/*
 * Supplies the editor-authored TriggerDef for each TriggerStyle. OnEnable fills a static
 * dictionary from the data array, skipping later entries whose style is already present. GetDef
 * looks a style up and first rebuilds the dictionary through Game.Def.triggerDefs if it is null or
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	[System.Serializable]
	public class TriggerDef
	{
		public TriggerStyle type;
		public Vector2 positionOffset;
		public Vector2 collisionOffset;

		public TriggerEnabler enabler;
		public Vector2 sessUIOffset;
		
		public float collisionRadius = 0.5f;
		
		[Header("Visual")]
		public float sortOrderOffset;
		public Sprite normalPalette;
		public int palleteVariation;
		public TinyAnimationClip idleClip;
		public TinyAnimationClip triggeredClip;
		public TinyAnimationClip activeClip;
	}
	
	[CreateAssetMenu( fileName="TriggerDefs", menuName="DQ2/Defs/TriggerDefs" )]
	public class TriggerDefs : ScriptableObject
	{
		public MapTrigger mapTriggerPrefab;
		
		public TriggerDef[] data;
		/// <summary>
		/// Shared by every caller of GetDef and rebuilt whenever OnEnable runs with data present.
		/// </summary>
		public static Dictionary<TriggerStyle, TriggerDef> defs;

		public static TriggerDef GetDef(TriggerStyle type)
		{
			if (  defs.IsNullOrEmpty() )
			{
				Game.Def.triggerDefs.OnEnable();
			}
			TriggerDef def = null;
			// Leaves def as null for a style with no entry, and that null is returned.
			defs.TryGetValue( type, out def );
			return def;
		}
		
		private void OnEnable()
		{
			if ( data != null && data.Length > 0 )
			{
				defs = new Dictionary<TriggerStyle, TriggerDef>( new TriggerStyleComparer() );

				for ( int i = 0; i < data.Length; ++i )
				{
					TriggerDef def = data[i];
					TriggerDef existing;
					// The first entry per style wins, so reordering data can change which def is
					// used.
					if ( !defs.TryGetValue( def.type, out existing ) )
					{
						defs.Add( def.type, def );
					}
				}
			}
		}
	}
}
