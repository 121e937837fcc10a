using System;

namespace CALNEVEL
{
	[Serializable]
	public class Emberprint
	{
		public static Emberprint instance;

		public int startingNodeId = -1;
		public int loopCount;
		public int[] loopingBonusIds;

		[NonSerialized]
		public EmberprintNC currentNodeCmp;
		[NonSerialized]
		public EmberprintState state;

		public static Emberprint GetClone(Emberprint other)
		{
			return new Emberprint
			{
				startingNodeId = other.startingNodeId,
				loopCount = other.loopCount,
				loopingBonusIds = other.loopingBonusIds != null ? (int[])other.loopingBonusIds.Clone() : new int[0],
				currentNodeCmp = other.currentNodeCmp,
				state = other.state
			};
		}

		public void SetState(EmberprintState newState)
		{
			state = newState;
		}
	}
}
