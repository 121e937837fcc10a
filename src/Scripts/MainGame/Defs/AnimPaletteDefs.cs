using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "AnimPaletteDefs", menuName = "DQ2/Defs/AnimPaletteDefs")]
    public class AnimPaletteDefs : TinyData
    {
        public float fadeOutTime = 0.2f;

        public AnimPaletteData redAnim;
        public AnimPaletteData blueAnim;
        public AnimPaletteData iceAnim;
        public AnimPaletteData greenAnim;
        public AnimPaletteData purpleAnim;
        public AnimPaletteData lightPurpleAnim;
        public AnimPaletteData yellowAnim;
        public AnimPaletteData rainbowAnim;
        public AnimPaletteData matrixAnim;
        public AnimPaletteData shockAnim;
        public AnimPaletteData redYellowAnim;

        public AnimPaletteData GetPaletteByType(AnimPaletteType type)
        {
            switch (type)
            {
                case AnimPaletteType.Red: return redAnim;
                case AnimPaletteType.Blue: return blueAnim;
                case AnimPaletteType.Ice: return iceAnim;
                case AnimPaletteType.Green: return greenAnim;
                case AnimPaletteType.Purple: return purpleAnim;
                case AnimPaletteType.Yellow: return yellowAnim;
                case AnimPaletteType.Rainbow: return rainbowAnim;
                case AnimPaletteType.Matrix: return matrixAnim;
                case AnimPaletteType.Shock: return shockAnim;
                case AnimPaletteType.RedYellow: return redYellowAnim;
            }
            return null;
        }
    }
}
