namespace CALNEVEL
{
    /// <summary>
    /// Generic product used by the IStore interface that does not rely on a specific store API.
    /// </summary>
    public struct GameProduct
    {
        /// <summary>
        /// A default GameProduct has both id and localizedPrice null.
        /// </summary>
        public string id;
        public string localizedPrice;
    }
}
