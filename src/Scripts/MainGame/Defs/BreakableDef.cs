/*
 * Serializable settings for one kind of breakable object: its collider and walkability sizes,
 * spawn and UI offsets, sorting layers, palettes, animation clips, sounds, health and the things
 * it spawns. It holds no logic of its own. BreakableDefs indexes these entries by their type
 * field.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    [Serializable]
    public class BreakableDef
    {
        /// <summary>
        /// This is the key BreakableDefs uses to index the entry. When several entries share a
        /// type, only the first one in the data array is kept.
        /// </summary>
        public BreakableType type;
        [Header("Properties")]
        public float colliderRadius = 0.5f;
        [Header("Spawnable Items")]
        public Spawnables spawnables;
        public Vector2 colliderOffset;
        public bool projectilesCanHit;
        public bool stopsPlayer;

        public bool unWalkable;
        public bool makeAstarUnwalkable;
        public Vector2 unWalkableSize;
        public Vector2 unWalkableOffset;
        
        public float speedModifier;

        [Tooltip("When the breakable spawns in, its position will be offset by this value")]
        public Vector2 positionOffset;
        public Vector2 sessUIOffset;
        [Header("Visual")]
        public DQ2SortingLayers sortingLayer;
        public DQ2SortingLayers deathSortingLayer;
        public float sortingYOffset;
        [Tooltip("Used When a breakable doesnt have an idleAnimation ... depending on the health the sprite will be set")]
        public List<Sprite> lifeCycle;

        public Sprite normalPalette;
        public int palleteVariation;

        public Sprite deathPalette;
        public int deathPaletteVariation;

        public TinyAnimationClip idleClip;
        public TinyAnimationClip damageClip;
        public TinyAnimationClip deathClip;

        public SoundFXType deathSoundEffect;
        public SoundFXType onUseSoundEffect;

        public TinySprite.HighlightArgs onDamageHighlight;

        public ParticleTrail idleTrail;

        public float health = 1;
        public bool clickable = true;
        public bool slashable = true;

        public enum SpawnType
        {
            Nothing,
            RandomOrb,
            CoinsSmall
        }
    }
}
