/*
 * Supplies a guild message's background sprite name and its creation time as an int Unix
 * timestamp.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface IGuildMessageData
    {
        string GetBackgroundSpriteName();
        int GetCreatedUnixTimestamp();
    }
}
