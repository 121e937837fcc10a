/*
 * Map sign that is placed for a split-area choice node and shows the area selection UI when the
 * player reaches it. Awake caches the sign's components into named fields. Init resets the sign's
 * state and looks up its definition from the node's sign type; it then offsets the sign's position
 * and sets up the palette and active animation from that definition. Each Tick marks the sign dead
 * once it falls below the camera bounds. The first time the player comes within the stopping
 * distance, the player is halted, and the area sign UI is shown when the halt completes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class AreaSign : MonoBehaviour
    {
        public static readonly string[] animationKeys = { "ANIM_ACTIVE" };
        public const string ANIM_ACTIVE = "ANIM_ACTIVE";

        [NonSerialized]
        public AreaSign AreaSign_AreaSign;
        [NonSerialized]
        public PaletteRenderer Renderer_PaletteRenderer;
        [NonSerialized]
        public SpriteRenderer Renderer_SpriteRenderer;
        [NonSerialized]
        public TinyAnimator Renderer_TinyAnimator;
        [NonSerialized]
        public Transform AreaSign_T;
        [NonSerialized]
        public Transform Renderer_T;
        private void Awake()
        {
            Dictionary<string, Component> components;
            // The sign's components are gathered into a dictionary, and each field below is filled
            // from it by the field's own name.
            InstaFinderUtils.DicAll(gameObject, out components);
            AreaSign_AreaSign = InstaFinderUtils.SetField<AreaSign>("AreaSign", "AreaSign_AreaSign", components);
            Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("AreaSign", "Renderer_PaletteRenderer", components);
            Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("AreaSign", "Renderer_SpriteRenderer", components);
            Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("AreaSign", "Renderer_TinyAnimator", components);
            AreaSign_T = InstaFinderUtils.SetField<Transform>("AreaSign", "AreaSign_T", components);
            Renderer_T = InstaFinderUtils.SetField<Transform>("AreaSign", "Renderer_T", components);
        }

        public AreaSignType curType;
        [NonSerialized]
        public AreaSignDef curDef;
        [NonSerialized]
        public SplitAreaChoiceNC currentNodeCmp;

        [NonSerialized]
        public bool dead;
        [NonSerialized]
        public bool stoppedPlayer;

        /// <summary>
        /// This method can be called on a reused sign. It resets the dead and stoppedPlayer flags
        /// before anything else, so a sign from an earlier node starts fresh.
        /// </summary>
        public void Init(SplitAreaChoiceNC nodeComponent)
        {
            currentNodeCmp = nodeComponent;
            dead = false;
            stoppedPlayer = false;

            curDef = AreaSignDefs.GetDef(nodeComponent.areaSignType);

            // When the node's sign type has no definition, the sign is marked dead and left
            // unconfigured.
            if (curDef == null)
            {
                dead = true;
                return;
            }

            // Init may run before Unity has called Awake. A null cached transform shows the
            // component fields are not filled yet, so they are filled now.
            if (AreaSign_T == null)
            {
                Awake();
            }

            // The definition offset is added to the sign's current position. The new Vector3 has
            // only two arguments, so z is set to 0.
            AreaSign_T.position = new Vector3(AreaSign_T.position.x + curDef.positionOffset.x, AreaSign_T.position.y + curDef.positionOffset.y);

            // The sprite, palette and clips are cleared first, so that visuals from a previous
            // definition do not remain when the new one lacks them.
            Renderer_SpriteRenderer.sprite = null;
            Renderer_PaletteRenderer.paletteSprite = null;
            Renderer_TinyAnimator.ClearClips();


            Renderer_TinyAnimator.AddClipsIfNotNull(animationKeys, curDef.activeClip);

            Renderer_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);


            // The active animation plays only when the definition has an active clip; otherwise
            // the palette sprite alone is shown.
            if (curDef.activeClip != null)
            {
                TinyAnimationClip unused = null;
                Renderer_TinyAnimator.PlayAnimationName(ANIM_ACTIVE, out unused);

            }
        }


        public void Tick(float dt)
        {
            // A sign more than one unit below the bottom of the camera's world bounds is flagged
            // dead.
            if (AreaSign_T.position.y < CameraController.worldBounds.min.y - 1)
            {
                dead = true;
            }

            // The stoppedPlayer flag lets this trigger only once per Init. Without it, the player
            // would be stopped again on every tick spent inside the radius.
            if (!stoppedPlayer && Vector2.Distance(AreaSign_T.position,Game.player.CenterPos) < Game.Def.areaSignDefs.signStoppingDistance)
            {
                stoppedPlayer = true;
                // ShowAreaSelectUI is passed as the callback, so the area sign UI for this node is
                // shown after the player has stopped.
                Game.player.StopWalking(1, ShowAreaSelectUI);
            }
        }

        private void ShowAreaSelectUI()
        {
            ScreenHUD.instance.ShowAreaSignUI(currentNodeCmp);
        }

        public void DeathCleanup()
        {
        }
    }
}
