/*
 * Serializable payloads for a skill-point reset: the request names the class, gold cost and forced
 * flag, and the response returns points, gold, skills and abilities.
 */
namespace CALNEVEL {
    [System.Serializable]
    public class ResetSkillPointsRequest : AuthenticatedServerRequest {
        public int classDefId;
        public int goldCost;
        public bool isForcedReset;
    }

    [System.Serializable]
    public class ResetSkillPointsResponse : BaseServerResponse {
        public bool success;
        public int skillPointsToAdd;
        public long goldTotal;
        public SkillInst[] skills;
        public AbilityInst[] abilities;
        public bool wasForced;
    }

}
