/*
 * Builds a character-stats panel: Spawn takes an instance from the pool, caches its components
 * once, then runs Initialize to apply the caller's flags, start the mini-arrow tweens and create
 * the stat rows once. Depth offsets are then pushed to the panel's own widgets and to every stat
 * row.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
	public partial class CmpCharacterStats : TinyCmp
	{
		/// <summary>
		/// Spawn an instance from prefab. If no instance exists, the pool will populate itself to accommodate.
		/// </summary>
		public static CmpCharacterStats Spawn(Transform parent, bool showCharacterSelect, bool showStatPopup)
		{
			// prefab is passed by ref, so the shared static prefab field can be set by this call.
			CmpCharacterStats cmp = UIComponents.ObjFromPrefab<CmpCharacterStats>(ref prefab, CMP_NAME, parent) as CmpCharacterStats;
			
			if (!cmp.instafound)
				cmp.Instafind();

			// Initialize runs on every spawn, including reuse of a pooled instance, while the stat
			// rows are created only once.
			cmp.Initialize(showCharacterSelect, showStatPopup);

			return cmp;
		}

		private TweenPosition _hpMiniIconTween;
		private TweenPosition _apMiniIconTween;
		private CmpStat[] Stats;

		private void Initialize(bool showCharacterSelect, bool showStatPopup)
		{
			HeroButton_T.gameObject.SetActive(showCharacterSelect);
			if (showStatPopup)
				HeroStatsButton_TinyButton.clickCallback = () => {
					UI.ShowSubScreen(UISubType.SubScreenAttributes);
				};

			var curve = Game.Def.curves.playerStatArrow;
			// Each mini arrow moves between two points 3 units apart on the y axis, following the
			// shared playerStatArrow curve.
			UI.AddTweenFromTo(HPminiIcon_UISprite.gameObject, new Vector2(-20,-16), new Vector2(-20,-19),curve , out _hpMiniIconTween);
			UI.AddTweenFromTo(APminiIcon_UISprite.gameObject, new Vector2(-20, -25), new Vector2(-20, -28), curve, out _apMiniIconTween);
			
			if (Stats == null)
			{
				// Ten rows are made: indices 0 to 4 go into the left grid and 5 to 9 into the
				// right one. AddDepthOffsetToComponents needs this array, so Initialize must run
				// first.
				Stats = new CmpStat[10];
				for (int i = 0; i < Stats.Length; i++)
				{
					Stats[i] = CmpStat.Spawn(i > 4 ? GridStatsRight_UIGrid.transform : GridStatsLeft_UIGrid.transform);
				}
				GridStatsLeft_UIGrid.Reposition();
				GridStatsRight_UIGrid.Reposition();
			}
			
		}

		/// <summary>
		/// Used to change the Depth of the existing widgets within the gameObject.
		/// </summary>
		/// <param name="offset"></param>
		public void AddDepthOffsetToComponents(int offset)
		{
			Dictionary<string, Component> cmps;
			InstaFinderUtils.DicAll(gameObject, out cmps);

			foreach (var cmp in cmps.Values)
			{
				if (cmp is UIWidget)
				{
					var widget = cmp as UIWidget;
					// The offset adds up over calls: a widget at depth 3 moves to 8 after an
					// offset of 5, then to 13 after a second offset of 5.
					widget.depth += offset;
				}
			}

			for (int i = 0; i < Stats.Length; i++)
			{
				var s = Stats[i];
				s.AddDepthOffsetToComponents(offset);
			}
		}
	}
}
