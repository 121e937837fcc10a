namespace CALNEVEL
{
	// One of the droplets a loot type can be spawned as: the loot type and which of its idle clip variations it shows.
	public class Droplet
	{
		public LootItemTypes type;
		public int variation;
	}
}
