using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The archery minigame's data: one ArcheryDef per archery minigame (by minigame def id), the targets, and the
	// values all archery games share (scores per target rarity, arrow and bow placement, effects).
	[CreateAssetMenu(fileName = "ArcheryDefs", menuName = "DQ2/Defs/ArcheryDefs")]
	public class ArcheryDefs : TinyData
	{
		public List<ArcheryDef> archeryData = new List<ArcheryDef>();
		public List<ArcheryTargetDef> targetData = new List<ArcheryTargetDef>();

		[Header("Scores")]
		public float basicScore = 10f;
		public float rareScore = 25f;
		public float mythicScore = 50f;
		public float legendaryScore = 100f;

		[Header("Bow and arrows")]
		public float bowYOffset;
		public TinySprite.HighlightArgs bowAppearHighlight = new TinySprite.HighlightArgs();
		public TinySprite.HighlightArgs bowHideHighlight = new TinySprite.HighlightArgs();
		public Vec2 arrowSpawnPos = new Vec2();
		public Vec2 arrowColliderPos = new Vec2();
		public float arrowColliderRadius = 0.1f;
		public float arrowSortOffsetY;
		public TinySprite.HighlightArgs arrowAppearHighlight = new TinySprite.HighlightArgs();
		public TinySprite.HighlightArgs arrowShootHighlight = new TinySprite.HighlightArgs();

		[Header("Tracks")]
		public float trackSlideY;
		[Tooltip("How much faster targets leave the screen between rounds")]
		public float speedOffScreenMult = 3f;

		[Header("Bonuses")]
		public float bonusSpawnY;
		public float upAndFadeTime = 1f;
		public float upAndFadeAmount = 1f;
		public AnimationCurve upAndFadeCurve;
		public TinySprite.HighlightArgs bonusAppearHighlight = new TinySprite.HighlightArgs();

		static Dictionary<int, ArcheryDef> _defs;
		static Dictionary<int, ArcheryTargetDef> _targetDefs;

		void FillLookups()
		{
			_defs = new Dictionary<int, ArcheryDef>();
			for (int i = 0; i < archeryData.Count; i++)
			{
				_defs[archeryData[i].id] = archeryData[i];
			}
			_targetDefs = new Dictionary<int, ArcheryTargetDef>();
			for (int i = 0; i < targetData.Count; i++)
			{
				_targetDefs[targetData[i].targetId] = targetData[i];
			}
		}

		public static ArcheryDef GetDef(int minigameDefId)
		{
			if (_defs == null)
			{
				Game.Def.archeryDefs.FillLookups();
			}
			ArcheryDef def;
			_defs.TryGetValue(minigameDefId, out def);
			return def;
		}

		public static ArcheryTargetDef GetTargetDef(int targetId)
		{
			if (_targetDefs == null)
			{
				Game.Def.archeryDefs.FillLookups();
			}
			ArcheryTargetDef def;
			_targetDefs.TryGetValue(targetId, out def);
			return def;
		}
	}
}
