using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class PaletteRefs
    {
        public Sprite playerPalette;

        public Sprite GetPlayerPalette()
        {
            return playerPalette;
        }
    }
}
