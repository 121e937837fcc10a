using System;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerPerkInst
	{
		public int perkDefId;
		public bool active;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public PlayerPerkDef perkDef;

		public void Initialize()
		{
			perkDef = DefManager.GetPlayerPerkDef(perkDefId);
			if (Game.localDataInstance.CheckForNotification(perkDefId, NotificationType.PlayerPerks))
			{
				isNew = true;
			}
		}
	}
}
