namespace CALNEVEL
{
    /// <summary>
    /// Enumeration to define possible choice styles for the PlayerController
    /// </summary>
    public enum FingerActionTypes
    {
        /// <summary>
        /// Values are implicit, Blk 0 to Spcl 4; inserting one shifts later values.
        /// </summary>
        Blk,
        Atk,
        SLft,
        SRht,
        Spcl
    }
}
