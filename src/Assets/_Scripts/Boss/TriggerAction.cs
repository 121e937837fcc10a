namespace CALNEVEL
{
	// what a battle trigger does when it goes off
	public enum TriggerAction
	{
		GenEffect = 0,
		StatusEffect,
		AttributeChange,
		BattleEffect,
		CameraShake,
		SpawnProjectile,
		GlobalColorChange,
		PlaySound
	}
}
