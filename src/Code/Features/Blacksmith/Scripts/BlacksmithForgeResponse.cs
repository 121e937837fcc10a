namespace CALNEVEL
{
    [System.Serializable]
    public class BlacksmithForgeResponse : BaseServerResponse
    {
        public bool success;
        public long goldBalance;
        public long gemBalance;
        public BlacksmithForgeInst forge;
        public RewardData rewardData;
    }
}
