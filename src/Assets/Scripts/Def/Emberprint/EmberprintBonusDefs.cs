/*
 * Holds the three ember bonus pools (normal, looping, dragon), rolls weighted picks from them and
 * applies the status effects of picked bonuses to the player. Applying a looping bonus records it
 * in permanentBonuses. That list removes it from later Loop and Dragon rolls and from the
 * remaining counts. GetLoopingBonusIds and ApplyCurrentLoopingBonuses save and restore the list by
 * id when a game resumes, and Cleanup empties it for a fresh run.
 */
using System;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL {
	[Serializable]
	public class EmberprintBonusDefs : BaseDataFile {
		/// <summary>
		/// Not saved with the data; while set, CanShowBonuses reports false on a loop-bonus node.
		/// </summary>
		[NonSerialized] public bool renewedEmberprint = false;

		/// <summary>
		/// Percentage kept in the 0–100 range by the inspector; not read anywhere in this class.
		/// </summary>
		[Range(0,100)] public float twoBonusChance = 40f;
		public List<EmberBonusDef> emberBonuses = new List<EmberBonusDef>();
		public List<EmberBonusDef> loopingBonuses = new List<EmberBonusDef>();
		public List<EmberBonusDef> dragonBonuses = new List<EmberBonusDef>();

		// looping bonuses need a running reference, so that the next loop picks up the reference list on game resume, instead of needing to reconstruct this
		[NonSerialized] public List<EmberBonusDef> permanentBonuses = new List<EmberBonusDef>();

		/// <summary>
		/// Returns up to count distinct bonuses from the pool for type, drawn by weight without
		/// replacement, or an empty list when GetBonusesLeft reports none left.
		/// </summary>
		public List<EmberBonusDef> Roll(EmberBonusType type, int count) {
			List<EmberBonusDef> basePool = null;

			switch (type) {
				case EmberBonusType.Normal:
					basePool = emberBonuses;
					break;
				case EmberBonusType.Loop:
					basePool = loopingBonuses;
					break;
				case EmberBonusType.Dragon:
					basePool = dragonBonuses;
					break;
			}

			List<EmberBonusDef> list = new List<EmberBonusDef>();
			List<EmberBonusDef> rollList = new List<EmberBonusDef>();
			List<int> weights = new List<int>();

			int bonusesLeft = GetBonusesLeft(type);
			if (bonusesLeft == 0) {
				return list;
			}

			for (int i = 0; i < basePool.Count; ++i) {
				var bonus = basePool[i];
				if (bonus.disabled) {
					continue;
				}
				// Marks the shared pool entry itself, so the flag stays set on that def after this
				// call.
				if (type == EmberBonusType.Dragon) {
					bonus.isDragonBonus = true;
				}
				// Loop and Dragon bonuses the player already owns are left out; Normal bonuses can
				// be offered again.
				if ((type == EmberBonusType.Dragon || type == EmberBonusType.Loop) && permanentBonuses.Contains(bonus)) {
					continue;
				}
				rollList.Add(bonus);
				weights.Add(bonus.weight);
			}

			// Caps the draw at what remains, e.g. count 2 with one bonus left yields a single
			// pick.
			if (bonusesLeft < count) { count = bonusesLeft; }

			for (int i = 0; i < count; ++i) {
				// rollList and weights stay parallel, so the returned index selects the matching
				// bonus; removing both entries afterwards stops one bonus being drawn twice in a
				// roll.
				int indexOfChosenBonus = Utils.Array.Weights(weights);
				list.Add(rollList[indexOfChosenBonus]);
				rollList.RemoveAt(indexOfChosenBonus);
				weights.RemoveAt(indexOfChosenBonus);
			}
			return list;
		}

		public void ApplyToPlayer(List<EmberBonusDef> list) {
			for (int i = 0; i < list.Count; ++i) {
				var e = list[i];
				ApplyToPlayer(e);
			}
		}

		public void ApplyToPlayer(EmberBonusDef e) {
			// Kept so the bonus can be reapplied on resume and excluded from further Loop and
			// Dragon rolls.
			if (e.isLooping) {
				permanentBonuses.Add(e);
			}

			if (e.statusEffect != null && e.statusEffect.type != StatusEffectType.None) {
				// Looping effects are made endless before applying, so they persist across loops.
				if (e.isLooping) { e.statusEffect.infiniteDuration = true; }
				e.statusEffect.ApplyToPlayer(Game.player, this);
			}
		}

		public void Cleanup() {
			permanentBonuses.Clear();
		}

		/// <summary>
		/// Searches the normal, then looping, then dragon pools; the first id match wins, and null
		/// is returned when none matches.
		/// </summary>
		public EmberBonusDef GetDef(int id) {
			EmberBonusDef def = null;
			for (int i = 0; i < emberBonuses.Count; ++i) {
				var bonus = emberBonuses[i];
				if (bonus.id == id) { return bonus; }
			}

			for (int i = 0; i < loopingBonuses.Count; ++i) {
				var bonus = loopingBonuses[i];
				if (bonus.id == id) { return bonus; }
			}

			for (int i = 0; i < dragonBonuses.Count; ++i) {
				var bonus = dragonBonuses[i];
				if (bonus.id == id) { return bonus; }
			}

			return def;
		}

		/// <summary>
		/// Rebuilds permanentBonuses from saved ids, skipping unknown ids, non-looping defs, defs
		/// without an effect and ones already listed, then reapplies the effect of every listed
		/// bonus.
		/// </summary>
		public void ApplyCurrentLoopingBonuses(int[] ids) {
			for (int i = 0; i < ids.Length; ++i) {
				int id = ids[i];
				var bonus = GetDef(id);

				if (bonus != null && bonus.isLooping && bonus.statusEffect != null && bonus.statusEffect.type != StatusEffectType.None && !permanentBonuses.Contains(bonus)) {
					permanentBonuses.Add(bonus);
				}
			}

			for (int i = 0; i < permanentBonuses.Count; ++i) {
				var bonus = permanentBonuses[i];
				if (bonus.statusEffect != null) {
					if (bonus.isLooping) { bonus.statusEffect.infiniteDuration = true; }
					bonus.statusEffect.ApplyToPlayer(Game.player, this);
				}
			}
		}

		public int[] GetLoopingBonusIds() {
			int[] arr = new int[permanentBonuses.Count];
			for (int i = 0; i < arr.Length; ++i) {
				arr[i] = permanentBonuses[i].id;
			}
			return arr;
		}

		/// <summary>
		/// Counts enabled bonuses in the pool for type that are not yet in permanentBonuses.
		/// </summary>
		public int GetBonusesLeft(EmberBonusType type) {
			int left = 0;
			List<EmberBonusDef> list = null;
			switch (type) {
				case EmberBonusType.Normal:
					list = emberBonuses;
					break;
				case EmberBonusType.Loop:
					list = loopingBonuses;
					break;
				case EmberBonusType.Dragon:
					list = dragonBonuses;
					break;
			}

			for (int i = 0; i < list.Count; ++i) {
				var e = list[i];
				if (!e.disabled && !permanentBonuses.Contains(e)) {
					++left;
				}
			}
			return left;
		}

		/// <summary>
		/// True whenever the current node is not a loop-bonus node; on such a node, true only when
		/// the emberprint was not renewed and a Loop or Dragon bonus remains.
		/// </summary>
		public bool CanShowBonuses() {
			bool canShow = false;
			if (Emberprint.instance != null && Emberprint.instance.currentNodeCmp != null && Emberprint.instance.currentNodeCmp.loopBonusPrint) {
				if (!renewedEmberprint) {
					var l = GetBonusesLeft(EmberBonusType.Loop);
					var d = GetBonusesLeft(EmberBonusType.Dragon);
					canShow = l > 0 || d > 0;
				}
			}
			else {
				canShow = true;
			}
			return canShow;
		}
	}

	/// <summary>
	/// One bonus entry; id links it to saved looping ids and to tracking, and weight is its value
	/// in the weighted pick in Roll.
	/// </summary>
	[Serializable]
	public class EmberBonusDef {
		public int id;
		public bool disabled;
		public Rarity rarity;
		public bool isLooping;
		public int weight = 1;
		public SpawnableStatusEffect statusEffect;

		public string iconString;

		/// <summary>
		/// Set by Roll when the def is drawn from the dragon pool; not saved.
		/// </summary>
		[NonSerialized] public bool isDragonBonus;
	}
}
