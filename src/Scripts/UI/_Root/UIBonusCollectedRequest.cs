using System;

namespace CALNEVEL
{
	public class UIBonusCollectedRequest : UIRequest
	{
		public RewardData rewardData;
		public Action bonusPopupClosedCallback;
		public Action itemTransferShowCallback;
		public Action onRewardSequenceFinish;
		public UITinyAnimClip chestOpenClip;
		public bool showLevelUpEffect;
	}
}
