namespace CALNEVEL
{
	public static class ProjectileTypeExtensions
	{
		public static bool IsBoomerang(this ProjectileType type)
		{
			switch (type)
			{
				case ProjectileType.Boomerang:
				case ProjectileType.BoomerangHeavy:
				case ProjectileType.BoomerangSharp:
				case ProjectileType.BoomerangLightning:
					return true;
				default:
					return false;
			}
		}
	}
}
