/*
 * Feeds a palette-swap shader on the attached SpriteRenderer through one MaterialPropertyBlock: a
 * base palette texture and row, an optional animated palette that steps through rows and fades
 * out, and targeting and colour-offset values. Each Apply method reads the renderer's current
 * block, sets its own property and writes the block back, so values set by the other methods
 * survive. Init, run from Awake or by callers, must come first, since the Apply methods need the
 * renderer and the block. PlayPaletteAnim resets the animation state and registers itself with
 * Game, and TickAnim then counts cycles or play time down to a fade that ends with
 * OnFinishedAnimation.
 */
using UnityEngine;
using System;

namespace CALNEVEL
{
    /// <summary>
    /// ExecuteInEditMode makes Awake run in the editor too, so the palette shows outside play mode.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
	public class PaletteRenderer : MonoBehaviour
	{
        public Sprite paletteSprite;
        /// <summary>
        /// Palette row handed to the shader as a float.
        /// </summary>
        [Range(0, 32)]
        public int variation;
        public AnimPaletteData animPaletteData;
        /// <summary>
        /// Runtime animation state, kept out of serialization so it is never saved with the object.
        /// </summary>
        [NonSerialized] public bool useAnimPalette;
        [NonSerialized] public int animVariation;
        /// <summary>
        /// Blend weight of the animated palette, from 0 to 1. It is 1 at start and falls during the
        /// fade.
        /// </summary>
        [NonSerialized] public float animPaletteAmount;
        [NonSerialized] public bool fadeOutAnim = false;
        [NonSerialized] public float curFadeOutTime;
        [NonSerialized] public float curCycleTime;
        /// <summary>
        /// Cycles left to play. A value of -1 loops forever unless a play time is in use.
        /// </summary>
        [NonSerialized] public int curPlayCount;
        [NonSerialized] public float curPlayTime;
        [NonSerialized] public bool usingPlayTime;
        /// <summary>
        /// When set, TickAnim returns immediately.
        /// </summary>
        [NonSerialized] public bool animDead = false;
        public Action OnFinishedAnimation;

        private SpriteRenderer renderer;
        private MaterialPropertyBlock materialPropertyBlock;
        
        private float _lastTime;

        private void Awake()
        {
            Init();
        }
        
        public void Init()
        {
            // A fresh block on each Init, followed by a full reapply of every property.
            materialPropertyBlock = new MaterialPropertyBlock();
            if (renderer == null)
                renderer = GetComponent<SpriteRenderer>();
            ApplyAllMaterialProperties();
        }

        public void SetPalette(Sprite palette, int paletteVariation = 0)
        {
            // With no palette the renderer falls back to the plain tinySprite material. The
            // reapply then skips the palette texture and row, because paletteSprite is null.
            if (palette == null)
            {
                paletteSprite = null;
                ClearMaterialBlock();
                renderer.material = Game.def.tinySprite;
                ApplyAllMaterialProperties();
            }
            else
            {
                ClearMaterialBlock();
                renderer.enabled = true;
                renderer.material = Game.def.spritePaletized;
                paletteSprite = palette;
                variation = paletteVariation;
                ApplyAllMaterialProperties();
            }
        }

        public void ClearMaterialBlock()
        {
            if (materialPropertyBlock == null)
                Init();

            // Clearing drops every property, including targeting and colour offset, so those must
            // be reapplied by their callers.
            materialPropertyBlock.Clear();
        }

        public void ApplyAllMaterialProperties()
        {
            ApplyPaletteTexture();
            ApplyVariation();
            ApplyAnimPaletteTexture();
            // The animated-palette toggle is turned on only when it has been requested and data is
            // present.
            if (useAnimPalette && animPaletteData != null)
            {
                SetUseAnimPalette(1f);
                ApplyAnimVariation();
            }
            else
            {
                SetUseAnimPalette(0f);
            }
        }

        public void ApplyPaletteTexture()
        {
            if (paletteSprite != null && paletteSprite.texture != null)
            {
                // Reading the block first keeps the properties set elsewhere; SetPropertyBlock
                // replaces the whole block.
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetTexture(ShaderProperties.paletteTextureID, paletteSprite.texture);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }

        public void ApplyVariation()
        {
            if (paletteSprite != null && paletteSprite.texture != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetFloat(ShaderProperties.paletteRowUVID, (float)variation);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }

        public void ApplyColorOffset(Vector4 colorOffset)
        {
            if (renderer != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetVector(ShaderProperties.colorOffset, colorOffset);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }

        public void ApplyTargetColor(Vector4 colorOffset, float value)
        {
            renderer.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetVector(ShaderProperties.targettingColor, colorOffset);
            materialPropertyBlock.SetFloat(ShaderProperties.targettingHighlightAmount, value);
            renderer.SetPropertyBlock(materialPropertyBlock);
        } 
        
        public void ApplyTargetValue(float value)
        {
            renderer.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetFloat(ShaderProperties.targettingHighlightAmount, value);
            renderer.SetPropertyBlock(materialPropertyBlock);
        }

        public void PlayPaletteAnim(AnimPaletteData animData, int playCount)
        {
            PlayPaletteAnim(animData);
            curPlayCount = playCount;
        }

        public void PlayPaletteAnim(AnimPaletteData animData, float playTime)
        {
            PlayPaletteAnim(animData);
            // This is set after the base call because the base call clears usingPlayTime.
            curPlayTime = playTime;
            usingPlayTime = true;
        }

        public void PlayPaletteAnim(AnimPaletteData animData)
        {
            if (animData == null)
                return;
            
            fadeOutAnim = false;
            animDead = false;
            usingPlayTime = false;

            curCycleTime = 0;
            animVariation = 0;
            animPaletteAmount = 1f;
            // By default the play count comes from the data.
            curPlayCount = animData.playCount;

            animPaletteData = animData;

            ApplyAnimPaletteTexture();
            ApplyAnimAmount();
            SetUseAnimPalette(1f);

            Game.RegisterPaletteAnim(this);
        }

        public void StopPaletteAnim()
        {
            // Marks the animation dead so TickAnim stops, then switches the shader's animated
            // palette off.
            animDead = true;
            ApplyAnimPaletteTexture();
            SetUseAnimPalette(0f, 0f);
        }

        public void SetUseAnimPalette(float active, float amount = 1f)
        {
            // The toggle is written only when both animation data and a base palette texture
            // exist.
            if (animPaletteData != null && paletteSprite != null && paletteSprite.texture != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetFloat(ShaderProperties.animPaletteToggle, active);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
        
        public void TickAnim(float dt)
        {
            if (animDead)
                return;
            
            // Seconds per row times the row count. For example, 0.1 × 8 = 0.8 s per cycle.
            float totalCycleDuration = animPaletteData.animationSpeed * animPaletteData.animPaletteRowCount;
            
            curCycleTime += dt;
            curPlayTime -= dt;

            // a runs from 1 down to 0 across a cycle. After 0.2 s of a 0.8 s cycle, a is 0.75.
            float a = 1 - curCycleTime / totalCycleDuration;
            if(a <= 0)
            {
                curCycleTime = 0;
                // Counting happens only with a finite count or a time limit. With -1 and no play
                // time the cycle simply restarts.
                if(curPlayCount != -1 || usingPlayTime)
                {
                    curPlayCount -= 1;

                    // Both limits are checked only at a cycle boundary, so a time-limited
                    // animation finishes its current cycle before fading.
                    if( (!usingPlayTime && curPlayCount <= 0) ||
                        (usingPlayTime && curPlayTime <= 0))
                    {
                        // The guard keeps a fade already in progress from being restarted.
                        if (!fadeOutAnim)
                        {
                            fadeOutAnim = true;
                            curFadeOutTime = Game.Def.animPaletteDefs.fadeOutTime;
                        }
                    }
                }  
            }

            if(fadeOutAnim && curFadeOutTime > 0)
            {
                curFadeOutTime -= dt;

                // The remaining fraction of the fade. For example, 0.15 s left of 0.3 s gives an
                // amount of 0.5.
                animPaletteAmount = Mathf.Clamp01(curFadeOutTime / Game.Def.animPaletteDefs.fadeOutTime);

                ApplyAnimAmount();

                // When the fade ends, the toggle is switched off, further ticks are stopped and
                // the listener is notified.
                if (curFadeOutTime <= 0f)
                {
                    fadeOutAnim = false;
                    SetUseAnimPalette(0f);
                    animDead = true;
                    if (OnFinishedAnimation != null)
                    {
                        OnFinishedAnimation();
                    }
                }
            }

            int oldVariation = animVariation;
            // Row = floor((1 − curve(a)) × rowCount). With a linear curve, 8 rows and a = 0.75,
            // that is floor(0.25 × 8) = 2.
            animVariation = Mathf.FloorToInt((1 - animPaletteData.animCurve.Evaluate(a)) * animPaletteData.animPaletteRowCount);
            // The row is uploaded only when it changes, to avoid a block write every frame.
            if (animVariation != oldVariation)
            {
                ApplyAnimVariation();
            }
        }

        public void ApplyAnimPaletteTexture()
        {
            if (animPaletteData != null && animPaletteData.animPaletteSprite != null && animPaletteData.animPaletteSprite.texture != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetTexture(ShaderProperties.animPaletteTextureID, animPaletteData.animPaletteSprite.texture);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }

        public void ApplyAnimAmount()
        {
            if (animPaletteData != null && animPaletteData.animPaletteSprite != null && animPaletteData.animPaletteSprite.texture != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetFloat(ShaderProperties.animPaletteAmount, animPaletteAmount);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
        
        public void ApplyAnimVariation()
        {
            if (animPaletteData != null && animPaletteData.animPaletteSprite != null && animPaletteData.animPaletteSprite.texture != null)
            {
                renderer.GetPropertyBlock(materialPropertyBlock);
                materialPropertyBlock.SetFloat(ShaderProperties.animPaletteRowUV, (float) animVariation);
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }
}
