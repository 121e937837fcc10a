using UnityEngine;

namespace CALNEVEL
{
	// A monster's beam of moonlight: it marks the spot, then bursts on the players standing there.
	public class MonsterLunarBeam : BattleEffect
	{
		const float DAMAGE_DELAY = 0.3f;

		GenEffect _beamEffect;
		Vector2 _position;
		float _damageTimer = DAMAGE_DELAY;

		public MonsterLunarBeam(Monster monsterSource, int level, DamageData baseDamageData, Vector2 targetPosition) : base(monsterSource, level, baseDamageData)
		{
			_position = targetPosition;
			_beamEffect = Game.CreateGenEffect(targetPosition, GenEffectType.MonsterLunarBeam);
			_beamEffect.finishedCallback = BeamFinished;
			Audio.PlaySound(SoundFXType.BattleProjectileMagical);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_damageTimer <= 0)
			{
				dead = _beamEffect == null;
				return;
			}

			_damageTimer -= dt;
			if (_damageTimer <= 0)
			{
				Game.DamagePlayersInRadius(_position, finalDamageData.maximumRadius, monsterSource, finalDamageData, () =>
				{
					Game.player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.iceAnim);
				});
				Game.CreateGenEffect(_position, GenEffectType.MonsterLunarBurst);
				Game.CreateGenEffect(_position, GenEffectType.MonsterLunarSparkle);
				CameraController.TinyScreenShake();
			}
		}

		void BeamFinished()
		{
			GenEffect.IfNotNullKill(ref _beamEffect);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _beamEffect);
		}
	}
}
