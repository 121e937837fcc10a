/*
 * Serializable settings for one game-mode choice sign type: its position offset, sort offset,
 * palette with variation, and active animation clip.
 */
using System;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    [Serializable]
    public class GameModeChoiceSignDef
    {

        public GameModeChoiceSignType signType;
        public Vector2 positionOffset;

        [Header("Visual")]
        public float sortOrderOffset;
        public Sprite normalPalette;
        public int palleteVariation;


        public TinyAnimationClip activeClip;
        
    }
}
