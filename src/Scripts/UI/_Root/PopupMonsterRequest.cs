namespace CALNEVEL
{
	public class PopupMonsterRequest : UIRequest
	{
		public MonsterDef monsterDef;
	}
}
