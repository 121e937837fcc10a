using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class RydianInstData
	{
		public long tradeId;
		public int refreshTimestampUnix;
		public int[] availableTradeDefIds;
		public RydianTradeInst[] trades;

		[NonSerialized]
		private Dictionary<int, RydianTradeInst> _tradesByDefId;

		public bool IsExpired
		{
			get { return refreshTimestampUnix <= ServerManager.CurrentUnixTime; }
		}

		public void Initialize()
		{
			_tradesByDefId = new Dictionary<int, RydianTradeInst>();
			if (trades != null)
			{
				for (int i = 0; i < trades.Length; i++)
				{
					_tradesByDefId[trades[i].defId] = trades[i];
				}
			}
		}

		public RydianTradeInst GetTradeInst(int defId)
		{
			if (_tradesByDefId == null)
			{
				Initialize();
			}
			RydianTradeInst trade = null;
			_tradesByDefId.TryGetValue(defId, out trade);
			return trade;
		}

		public void UpdateTradeFromServer(RydianTradeInst trade)
		{
			if (_tradesByDefId == null)
			{
				Initialize();
			}
			_tradesByDefId[trade.defId] = trade;
			trades = new List<RydianTradeInst>(_tradesByDefId.Values).ToArray();
		}
	}
}
