using UnityEngine;

namespace CALNEVEL
{
	// A grand finale lights up the monster, then strikes it when the light fades.
	public class GrandFinaleEnemyEffect : BattleEffect
	{
		Monster _target;
		GenEffect _highlightEffect;
		DamageData _damageData;

		public GrandFinaleEnemyEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_target = targetMonster;
			if (_target == null || !_target.IsAlive())
			{
				dead = true;
				return;
			}

			GrandFinaleEnemyEffectData data = Game.Def.battleEffectDefs.grandFinaleEnemyEffectData;
			_damageData = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);

			_highlightEffect = Game.CreateGenEffect(_target.hitEffectTransform.position, GenEffectType.GrandFinaleHighlight, -1, _target.hitEffectTransform);
			_highlightEffect.finishedCallback = HighlightFinished;
			_target.PlayPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);
			Audio.PlaySequence(data.soundSequence);
		}

		void HighlightFinished()
		{
			GenEffect.IfNotNullKill(ref _highlightEffect);
			if (_target != null && _target.IsAlive())
			{
				_target.TakeDamage(_damageData);
			}
			dead = true;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_target == null || !_target.IsAlive())
			{
				dead = true;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _highlightEffect);
			_target = null;
		}
	}
}
