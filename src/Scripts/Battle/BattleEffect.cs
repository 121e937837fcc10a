using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A spell-like effect in battle (meteor, shock, black hole, ...). Game ticks it until it is dead, then cleans it up.
	public class BattleEffect
	{
		public Player playerSource;
		public Monster monsterSource;
		public int level;
		public bool fromWeaponSpecial;
		public bool dead;

		// The damage of an effect cast by a monster, grown to the effect's level.
		protected DamageData finalDamageData;

		public BattleEffect(Player playerSource, int level, bool fromWeaponSpecial, SoundFXType sound = SoundFXType.None)
		{
			this.playerSource = playerSource;
			this.level = Mathf.Max(1, level);
			this.fromWeaponSpecial = fromWeaponSpecial;

			if (sound != SoundFXType.None)
			{
				Audio.PlaySound(sound);
			}
		}

		public BattleEffect(Monster monsterSource, int level, DamageData baseDamageData)
		{
			this.monsterSource = monsterSource;
			this.level = Mathf.Max(1, level);

			finalDamageData = baseDamageData.GetGrowthClone(this.level);
			finalDamageData.source = monsterSource;
		}

		public virtual void Tick(float dt)
		{
		}

		public virtual void Cleanup()
		{
			dead = true;
		}

		// The damage of a player's effect: the data's settings with an amount grown from base to this effect's level.
		protected DamageData GetDamageData(DamageData damageData, float damageBase, float damageGrowth)
		{
			DamageData result = damageData != null ? damageData.Clone() : new DamageData();
			result.amount = damageBase + (level - 1) * damageGrowth;
			result.source = playerSource;
			result.isWeaponSpecial = fromWeaponSpecial;
			return result;
		}

		// Up to count of the living monsters on screen, picked at random.
		public static List<Monster> GetRandomMonstersOnScreen(int count)
		{
			List<Monster> monsters = null;
			ActorFactory.TryGetActiveMonsterCollection(ref monsters, monster => monster.IsAlive());
			while (monsters.Count > Mathf.Max(0, count))
			{
				monsters.RemoveAt(UnityEngine.Random.Range(0, monsters.Count));
			}
			return monsters;
		}

		// A spot on the road ahead of the player, on one of the lanes, where an effect can land.
		public static Vector3 GetSpawnPosRelativeToPlayer(Player player)
		{
			Vector3 lanePos = player.RandomPlayerLanePos();
			return lanePos.AddOffset(new Vector2(0f, UnityEngine.Random.Range(2f, 5f)));
		}
	}
}
