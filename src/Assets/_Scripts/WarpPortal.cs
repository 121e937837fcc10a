/*
 * Runs a warp portal placed from a level node. Init loads the WarpPortalDef's active clip and
 * palette. Tick stops the player once they come within stoppingDistance, then opens the portal
 * selection UI for this node. The static Warp starts a coroutine that plays the player's cheer and
 * runs a full circle wipe, handing it the warp to the node's area as a callback. Once the wipe
 * finishes, the coroutine resumes walking, starts the level-begin transition and reports the new
 * area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class WarpPortal : MonoBehaviour
    {
        public const string ANIM_ACTIVE = "ANIM_ACTIVE";

        public static readonly string[] animationKeys = new string[]{ANIM_ACTIVE};
        [System.NonSerialized]
        public PaletteRenderer Renderer_PaletteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_SpriteRenderer;
        [System.NonSerialized]
        public TinyAnimator Renderer_TinyAnimator;
        [System.NonSerialized]
        public Transform WarpPortal_T;
        [System.NonSerialized]
        public Transform Renderer_T;
        [System.NonSerialized]
        public WarpPortal WarpPortal_WarpPortal;
        public WarpPortalType curType;
        [System.NonSerialized]
        public WarpPortalDef curDef;
        [System.NonSerialized]
        public WarpPortalNC currentNodeCmp;
        [System.NonSerialized]
        public bool dead;
        [System.NonSerialized]
        public bool stoppedPlayer;
        void Awake()
        {
            Dictionary<string,Component> allComponentsInHierarchy;
            InstaFinderUtils.DicAll(gameObject, out allComponentsInHierarchy);
            this.Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("WarpPortal", "Renderer_PaletteRenderer", allComponentsInHierarchy);
            this.Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("WarpPortal", "Renderer_SpriteRenderer", allComponentsInHierarchy);
            this.Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("WarpPortal", "Renderer_TinyAnimator", allComponentsInHierarchy);
            this.WarpPortal_T = InstaFinderUtils.SetField<Transform>("WarpPortal", "WarpPortal_T", allComponentsInHierarchy);
            this.Renderer_T = InstaFinderUtils.SetField<Transform>("WarpPortal", "Renderer_T", allComponentsInHierarchy);
            this.WarpPortal_WarpPortal = InstaFinderUtils.SetField<WarpPortal>("WarpPortal", "WarpPortal_WarpPortal", allComponentsInHierarchy);
        }

        public void Init(WarpPortalNC nodeComponent)
        {
            this.currentNodeCmp = nodeComponent;
            this.dead = false;
            // This is reset so a re-initialised portal can stop the player again.
            stoppedPlayer = false;
            this.curDef = WarpPortalDefs.GetDef(nodeComponent.warpPortalType);
            // An unknown portal type marks the portal dead and skips all visual setup.
            if (curDef == null)
            {
                this.dead = true;
                return;
            }
            if (WarpPortal_T == null)
            {
                this.Awake();
            }
            // Adds the def's offset to the current position; building the Vector3 from x and y
            // alone sets z to 0.
            this.WarpPortal_T.position = new Vector3(this.WarpPortal_T.position.x + this.curDef.positionOffset.x, this.WarpPortal_T.position.y + this.curDef.positionOffset.y);
            this.Renderer_SpriteRenderer.sprite = null;
            this.Renderer_PaletteRenderer.paletteSprite = null;
            this.Renderer_TinyAnimator.ClearClips();
            this.Renderer_TinyAnimator.AddClipsIfNotNull(WarpPortal.animationKeys, new TinyAnimationClip[]{this.curDef.activeClip});
            this.Renderer_PaletteRenderer.SetPalette(this.curDef.normalPalette, this.curDef.palleteVariation);
            if (this.curDef.activeClip != null)
            {
                TinyAnimationClip s;
                this.Renderer_TinyAnimator.PlayAnimationName(ANIM_ACTIVE, out s, false);
            }
        }

        public void Tick(float dt)
        {
            if (WarpPortal_T.position.y < CameraController.worldBounds.min.y - 1)
            {
                this.dead = true;
            }

            // Uses 2D distance to the player's center, so z is ignored. stoppedPlayer makes this
            // fire only once per Init.
            if (!stoppedPlayer && Vector2.Distance(WarpPortal_T.position, Game.player.CenterPos) < Game.Def.warpPortalDefs.stoppingDistance)
            {
                stoppedPlayer = true;
                // The selection UI opens through the StopWalking callback rather than immediately.
                Game.player.StopWalking(1, ShowWarpPortalSelectUI);
            }
        }

        void ShowWarpPortalSelectUI()
        {
            ScreenHUD.instance.ShowWarpPortalUI(currentNodeCmp);
        }

        public void DeathCleanup()
        {
        }
        /// <summary>
        /// This is a static entry point that needs only the node component, not a portal instance.
        /// </summary>
        public static void Warp(WarpPortalNC nc)
        {
            Game.StartCR(WarpPortalCR(nc));
        }

        static IEnumerator WarpPortalCR(WarpPortalNC nc)
        {
            // The target area is resolved once before the wipe and reused for the warp and for the
            // new-area notice.
            MapAreaDef areaToWarpTo = Map.CurrentMap.GetMapArea(nc.areaId);
            Game.player.PlayCheerAnimation();
            yield return ScreenHUD.instance.CircleWipeFullCR(delegate
            {
                Game.WarpToArea(areaToWarpTo);
            }, true);
            // These steps run only after the wipe coroutine has completed.
            Game.player.ContinueWalking();
            ScreenHUD.instance.InitiateScreenTransition(ScreenHUD.HUDScreenTransitions.LevelBegin);
            ScreenHUD.instance.NewAreaEntered(areaToWarpTo);
        }
    }
}
