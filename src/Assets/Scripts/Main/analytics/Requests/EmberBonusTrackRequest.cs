/*
 * Reports the ember bonuses chosen in the current battle to the server, with at most one request
 * in flight at a time.
 */
using System;

namespace CALNEVEL {
	[Serializable]
	public class EmberBonusTrackRequest : AuthenticatedServerRequest {
		public int battleId;
		public int bonusId1;
		public int bonusId2;
		public bool watchedAd;
		public bool isLooping;

		/// <summary>
		/// Set before sending and cleared by the blm response callback; while it is set, further
		/// calls return without sending.
		/// </summary>
		public static bool sendingRequest;
		static Action<string> blm = (json) => { sendingRequest = false; };

		public static void SendTracking(EmberBonusDef bonusDef1, EmberBonusDef bonusDef2, bool watchedAd, bool isLooping) {
			// Nothing is sent without an active battle (battleId -1) or when both bonuses are
			// null; a missing single bonus is sent as id -1.
			if (Game.currentStats == null || Game.currentStats.battleId == -1) {
				return;
			}

			if (bonusDef1 == null && bonusDef2 == null) { return; }
			if (sendingRequest) { return; }

			sendingRequest = true;

			EmberBonusTrackRequest req = new EmberBonusTrackRequest {
				function = "TrackingService.TrackEmberBonus",
				battleId = (int)Game.currentStats.battleId,
				bonusId1 = (bonusDef1 != null ? bonusDef1.id : -1),
				bonusId2 = (bonusDef2 != null ? bonusDef2.id : -1),
				isLooping = isLooping,
				watchedAd = watchedAd
			};
			ServerManager.SendRequest(req, blm);			
		}
	}
}
