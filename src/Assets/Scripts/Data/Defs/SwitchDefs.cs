/*
 * Maps each SwitchType to the SwitchDef authored for it in the editor, where SwitchClips bundles
 * the animations for one switch position. OnEnable builds a static lookup from this asset's data
 * array and keeps the first entry for each type. GetDef reads that lookup, and rebuilds it through
 * Game.Def.switchDefs when it is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	[System.Serializable]
	public class SwitchClips
	{
		public TinyAnimationClip activeClip;
		public TinyAnimationClip disabledClip;
		public TinyAnimationClip pressCorrectClip;
		public TinyAnimationClip pressWrongClip;
	}

	[System.Serializable]
	public class SwitchDef
	{
		public SwitchType type;
		public bool clickable;
		
		[Header("Visual")]
		public float sortOrderOffset;
		public Sprite normalPalette;
		public int palleteVariation;
		public Vector2 sessUIOffset;
		
		public SwitchClips leftSwitchClips;
		public SwitchClips rightSwitchClips;
		public SwitchClips centerSwitchClips;
		
		public float stepOnRadius = 0.5f;
	}
	
	[CreateAssetMenu( fileName="SwitchDefs", menuName="DQ2/Defs/SwitchDefs" )]
	public class SwitchDefs : ScriptableObject
	{
		public Switch switchPrefab;
		
		public SwitchDef[] data;
		/// <summary>
		/// This is static, so all code shares one table, and each OnEnable with non-empty data
		/// replaces it.
		/// </summary>
		public static Dictionary<SwitchType, SwitchDef> switchDefs;

		public static SwitchDef GetDef(SwitchType type)
		{
			if (  switchDefs.IsNullOrEmpty() )
			{
				Game.Def.switchDefs.OnEnable();
			}
			SwitchDef def = null;
			// Returns null when no entry has this type.
			switchDefs.TryGetValue( type, out def );
			return def;
		}
		
		private void OnEnable()
		{
			if ( data != null && data.Length > 0 )
			{
				switchDefs = new Dictionary<SwitchType, SwitchDef>( new SwitchTypeComparer() );

				for ( int i = 0; i < data.Length; ++i )
				{
					SwitchDef def = data[i];
					SwitchDef existing;
					// Duplicate types keep the earliest entry: if data[0] and data[2] share a
					// type, data[2] is never used.
					if ( !switchDefs.TryGetValue( def.type, out existing ) )
					{
						switchDefs.Add( def.type, def );
					}
				}
			}
		}
	}
}
