namespace CALNEVEL
{
	public static class GameConstants
	{
		public const int PIXELS_PER_WORLD_UNIT = Game.PixelsPerUnit;
	}
}
