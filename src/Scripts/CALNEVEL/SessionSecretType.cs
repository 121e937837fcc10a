/*
 * Session secrets from None 0 to TempleHammer3 at 8. The numeric suffixes are not the values; for
 * example, FortressPillars1 is 3.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum SessionSecretType
    {
        None = 0,
        SavedAnimal,
        ShroudedLights,
        FortressPillars1, FortressPillars2, FortressPillars3,
        TempleHammer1, TempleHammer2, TempleHammer3
    }
}
