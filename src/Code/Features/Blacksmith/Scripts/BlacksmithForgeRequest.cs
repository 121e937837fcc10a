namespace CALNEVEL
{
    // A forge of a blacksmith: started with the forge def to make, sped up or collected by the blacksmith alone.
    [System.Serializable]
    public class BlacksmithForgeRequest : AuthenticatedServerRequest
    {
        public int blacksmithDefId;
        public int forgeDefId;
    }
}
