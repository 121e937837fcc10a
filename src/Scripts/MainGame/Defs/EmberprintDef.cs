/*
 * Serializable settings for one emberprint type: its position offset, whether it is clickable, the
 * step-on radius, a sort offset, its palette and four animation clips. EmberprintDefs serves these
 * entries by type.
 */
using System;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    [Serializable]
    public class EmberprintDef
    {

        public EmberprintType type;
        public Vector2 positionOffset;
        public bool clickable;
        
        public float stepOnRadius = 0.5f;

        [Header("Visual")]
        public float sortOrderOffset;
        public Sprite normalPalette;
        public int palleteVariation;
        public TinyAnimationClip activeClip;
        public TinyAnimationClip disabledClip;
        public TinyAnimationClip printStart;
        public TinyAnimationClip printLoop;
    }
}
