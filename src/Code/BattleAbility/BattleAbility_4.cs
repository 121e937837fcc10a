/*
 * Use starts a ground-strike effect that follows the player and calls GroundStrikeEffectDone when
 * it finishes, which kills the effect and calls AbilityDone. EnableAbility separately deals earth
 * damage around the player.
 */
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_4 : BattleAbility
	{
		GenEffect _groundStrikeEffect;
		
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			_player.PlayAnimation("ground_strike", false, 1f);
			_groundStrikeEffect = Game.CreateGenEffect(_player.transform.position, GenEffectType.GroundStrike, -1, _player.transform);
			_groundStrikeEffect.finishedCallback = GroundStrikeEffectDone;
		}

		public override void EnableAbility()
		{
			float damage = GetValue(0);
			
			float radiusIncrease = _player.GetAttributeValue(Attrib.GroundStrikeRadiusIncrease);
			// The attribute is a percentage: a base radius of 2 with a 50 percent increase gives
			// 3. Setting the minimum and maximum radius equal makes the area a single radius.
			float radius = GetValue(1) * (1 + (radiusIncrease / 100));
			
			DamageData data = new DamageData
			{
				attackType = AttackType.Melee,
				damageType = DamageType.Earth,
				amount = damage,
				source = _player,
				minimumRadius = radius,
				maximumRadius = radius
			};
			
			Game.DamageMonstersInRadius(_player.transform.position, data);
			CameraController.MediumScreenShake();
		}

		public void GroundStrikeEffectDone()
		{
			if (_groundStrikeEffect != null)
			{
				_groundStrikeEffect.Kill();
				_groundStrikeEffect = null;
			}
			AbilityDone();
		}
	}
}
