namespace CALNEVEL
{
	public class SubscreenGradesRequest : UIRequest
	{
		public int kills;
		public MapAreaDef area;
		public long bonusGold;
		public int rank;
		public float time;
	}
}
