/*
 * Holds sprite-sheet animation settings. Clone makes a shallow copy, so the sprite and curve stay
 * shared with the original.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class AnimPaletteData : ICloneable
    {
        public Sprite animPaletteSprite;
        public AnimationCurve animCurve;
        public int animPaletteRowCount;
        public float animationSpeed;
        public int playCount = 1;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
