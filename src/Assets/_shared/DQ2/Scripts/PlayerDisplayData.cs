using System;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerDisplayData
	{
		public string name;
		public int classDefId;
		public int level;
		public int weaponDefId = -1;
		public int armorDefId = -1;
		public int helmetDefId = -1;
		public int skinColorId;
		public int hairStyleId;
		public int hairColorId;
	}
}
