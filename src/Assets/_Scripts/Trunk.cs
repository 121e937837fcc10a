/*
 * Runs a loot trunk placed from a level node. Awake resolves its renderers, animators and
 * transforms, and Init loads the TrunkDef clips and palette and resets the visuals. Tick opens the
 * trunk once the player comes near carrying gear or a chest. Open, ChestOpened, ItemEntered and
 * Close move state through Idle, Opening, CanRecieveItems and Closed, chaining steps through
 * Renderer_0's onFinished callback. Renderer_0 plays the main clips, and Renderer_1 plays the FG
 * clips and is shown from ChestOpened on. Opening raises OnTrunkOpen and notifies the player, and
 * closing shows the secured total with a rising, fading icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class Trunk : MonoBehaviour
    {
        public const string ANIM_IDLE = "ANIM_IDLE";
        public const string ANIM_IDLE_FG = "ANIM_IDLE_FG";
        public const string ANIM_OPEN = "ANIM_OPEN";
        public const string ANIM_ITEM_ENTER = "ANIM_ITEM_ENTER";
        public const string ANIM_ITEM_ENTER_FG = "ANIM_ITEM_ENTER_FG";
        public const string ANIM_CLOSE = "ANIM_CLOSE";
        /// <summary>
        /// These keys pair by index with the clip arrays built in Init. animationKeys matches idle,
        /// open, itemEnter and close for Renderer_0, and animationKeysFG matches idleFG and
        /// itemEnterFG for Renderer_1.
        /// </summary>
        public static readonly string[] animationKeys = new string[]{ANIM_IDLE, ANIM_OPEN, ANIM_ITEM_ENTER, ANIM_CLOSE};
        public static readonly string[] animationKeysFG = new string[]{ANIM_IDLE_FG, ANIM_ITEM_ENTER_FG};
        [System.NonSerialized]
        public PaletteRenderer Renderer_0_PaletteRenderer;
        [System.NonSerialized]
        public PaletteRenderer Renderer_1_PaletteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_0_SpriteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_1_SpriteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Shadow_SpriteRenderer;
        [System.NonSerialized]
        public SpriteRenderer TrimlyIcon_SpriteRenderer;
        [System.NonSerialized]
        public TinyAnimator Renderer_0_TinyAnimator;
        [System.NonSerialized]
        public TinyAnimator Renderer_1_TinyAnimator;
        [System.NonSerialized]
        public TinyAnimator TrimlyIcon_TinyAnimator;
        [System.NonSerialized]
        public Transform Trunk_T;
        [System.NonSerialized]
        public Transform Renderer_0_T;
        [System.NonSerialized]
        public Transform Renderer_1_T;
        [System.NonSerialized]
        public Transform Shadow_T;
        [System.NonSerialized]
        public Transform TrimlyIcon_T;
        [System.NonSerialized]
        public Trunk Trunk_Trunk;

        /// <summary>
        /// Subscribers are dropped on every Init and are invoked only after the open animation
        /// finishes.
        /// </summary>
        public event Action<Trunk> OnTrunkOpen;
        public TrunkType curType;
        [System.NonSerialized]
        public TrunkDef curDef;
        [System.NonSerialized]
        public TrunkNC currentNodeCmp;
        [System.NonSerialized]
        public bool dead;
        /// <summary>
        /// State flows Idle, then Opening, then CanRecieveItems, then Closed. Tick only opens from
        /// Idle, and ItemEntered only reacts in CanRecieveItems.
        /// </summary>
        [System.NonSerialized]
        public TrunkState state;
        [System.NonSerialized]
        public int totalIncomingGear;
        /// <summary>
        /// Shown in the label after the close animation; the value is read when that animation
        /// ends, not when Close is called.
        /// </summary>
        [System.NonSerialized]
        public int totalSecured;

        /// <summary>
        /// The icon rises from 1.1 to 1.5 units above its parent, a climb of 0.4 units.
        /// </summary>
        const float TRIMLY_YOFFSET_START = 1.1f;
        const float TRIMLY_YOFFSET_END = 1.5f;

       

        const float TRIMLY_FADE_DURATION = 0.2f;
        /// <summary>
        /// The icon's fade waits 0.72 seconds and then runs for 0.2 seconds.
        /// </summary>
        const float TRIMLY_FADE_DELAY = 0.6f+0.12f;
        void Awake()
        {
            Dictionary<string,Component> allComponentsInHierarchy;
            InstaFinderUtils.DicAll(gameObject, out allComponentsInHierarchy);
            this.Renderer_0_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("Trunk", "Renderer_0_PaletteRenderer", allComponentsInHierarchy);
            this.Renderer_1_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("Trunk", "Renderer_1_PaletteRenderer", allComponentsInHierarchy);
            this.Renderer_0_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Trunk", "Renderer_0_SpriteRenderer", allComponentsInHierarchy);
            this.Renderer_1_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Trunk", "Renderer_1_SpriteRenderer", allComponentsInHierarchy);
            this.Shadow_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Trunk", "Shadow_SpriteRenderer", allComponentsInHierarchy);
            this.TrimlyIcon_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Trunk", "TrimlyIcon_SpriteRenderer", allComponentsInHierarchy);
            this.Renderer_0_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Trunk", "Renderer_0_TinyAnimator", allComponentsInHierarchy);
            this.Renderer_1_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Trunk", "Renderer_1_TinyAnimator", allComponentsInHierarchy);
            this.TrimlyIcon_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Trunk", "TrimlyIcon_TinyAnimator", allComponentsInHierarchy);
            this.Trunk_T = InstaFinderUtils.SetField<Transform>("Trunk", "Trunk_T", allComponentsInHierarchy);
            this.Renderer_0_T = InstaFinderUtils.SetField<Transform>("Trunk", "Renderer_0_T", allComponentsInHierarchy);
            this.Renderer_1_T = InstaFinderUtils.SetField<Transform>("Trunk", "Renderer_1_T", allComponentsInHierarchy);
            this.Shadow_T = InstaFinderUtils.SetField<Transform>("Trunk", "Shadow_T", allComponentsInHierarchy);
            this.TrimlyIcon_T = InstaFinderUtils.SetField<Transform>("Trunk", "TrimlyIcon_T", allComponentsInHierarchy);
            this.Trunk_Trunk = InstaFinderUtils.SetField<Trunk>("Trunk", "Trunk_Trunk", allComponentsInHierarchy);
        }

        public void Init(TrunkNC nodeComponent)
        {
            this.currentNodeCmp = nodeComponent;
            // Clearing the event keeps handlers attached during an earlier Init from firing for
            // this node.
            OnTrunkOpen = null;
            dead = false;
            this.curDef = TrunkDefs.GetDef(nodeComponent.trunkType);
            if (curDef == null)
            {
                dead = true;
                return;
            }
            // This covers Init arriving before Awake has resolved the references.
            if (Trunk_T == null)
            {
                Awake();
            }
            // The def's offset is added on top of the current position, and building the Vector3
            // from x and y alone sets z to 0.
            Trunk_T.position = new Vector3( Trunk_T.position.x + curDef.positionOffset.x, Trunk_T.position.y + curDef.positionOffset.y);
            // Sprites and clips are cleared before reloading so nothing from a previous def shows
            // through. The foreground object stays hidden until ChestOpened.
            Renderer_0_SpriteRenderer.sprite = null;
            Renderer_0_PaletteRenderer.paletteSprite = null;
            Renderer_1_SpriteRenderer.sprite = null;
            Renderer_1_PaletteRenderer.paletteSprite = null;
            Renderer_1_TinyAnimator.gameObject.SetActive(false);
            Renderer_0_TinyAnimator.ClearClips();
            Renderer_1_TinyAnimator.ClearClips();
            Renderer_0_TinyAnimator.AddClipsIfNotNull(animationKeys, new TinyAnimationClip[]{curDef.idle, curDef.open, curDef.itemEnter, curDef.close});
            Renderer_1_TinyAnimator.AddClipsIfNotNull(animationKeysFG, new TinyAnimationClip[]{curDef.idleFG, curDef.itemEnterFG});
            Renderer_0_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);
            Renderer_1_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);
            // State becomes Idle here only when an idle clip exists. Otherwise it keeps its
            // previous value, and Tick will not open a trunk that is not Idle.
            if (curDef.idle != null)
            {
                TinyAnimationClip s;
                Renderer_0_TinyAnimator.PlayAnimationName(Trunk.ANIM_IDLE, out s, false);
                state = TrunkState.Idle;
            }
        }

        public void Tick(float dt)
        {
            if (Trunk_T.position.y < CameraController.worldBounds.min.y - 1)
            {
                dead = true;
            }

            // Opening needs the Idle state, the player closer than trunkOpenDistance (a 3D
            // distance), and no cutscene that is active or suspended.
            if (state == TrunkState.Idle && Vector3.Distance(Trunk_T.position, Game.player.transform.position) < Game.Def.trunkDefs.trunkOpenDistance && !CutSceneManager.cutSceneActiveOrSuspended)
            {
                // At least one collected loot entry must be gear or a chest. With none, the trunk
                // stays Idle and the check repeats next frame.
                if (Game.currentStats.collectedLoot.Count(x => x is GearInstance || x is ChestInst) > 0)
                {
                    Open();
                }
            }
        }

        /// <summary>
        /// Starts the open animation. Switching to Opening stops Tick from calling this again, and
        /// ChestOpened runs when the clip finishes.
        /// </summary>
        public void Open()
        {
            Renderer_1_TinyAnimator.gameObject.SetActive(false);
            TinyAnimationClip s;
            Renderer_0_TinyAnimator.PlayAnimationName(ANIM_OPEN, out s);
            Renderer_0_TinyAnimator.onFinished = ChestOpened;
            this.state = TrunkState.Opening;
        }

        void ChestOpened()
        {
            // The callback is cleared first so that it fires only once per open.
            Renderer_0_TinyAnimator.onFinished = null;
            state = TrunkState.CanRecieveItems;
            if (OnTrunkOpen != null)
            {
                OnTrunkOpen(this);
            }
            Renderer_1_TinyAnimator.gameObject.SetActive(true);
            TinyAnimationClip s;
            Renderer_1_TinyAnimator.PlayAnimationName(ANIM_IDLE_FG, out s);
            // Listeners and the player hear about the open only after the animation completes,
            // when the trunk already accepts items.
            Game.player.OnNearbyTrunkOpen(this);
        }

        public void ItemEntered()
        {
            if (state != TrunkState.CanRecieveItems)
                return;
            // The item-enter animations restart only when that clip is not already running, so a
            // burst of items plays it once instead of restarting it each time.
            if (!this.Renderer_0_TinyAnimator.IsPlaying || this.Renderer_0_TinyAnimator.CurrentAnimationKey != ANIM_ITEM_ENTER)
            {
                TinyAnimationClip s;
                Renderer_0_TinyAnimator.PlayAnimationName(ANIM_ITEM_ENTER, out s);
                Renderer_1_TinyAnimator.PlayAnimationName(ANIM_ITEM_ENTER_FG, out s);

            }
        }

        /// <summary>
        /// Returns Renderer_0 to its idle clip after the current clip ends. It replaces any
        /// onFinished handler already set, and the handler clears itself so it runs once.
        /// </summary>
        public void PlayIdleAfter()
        {
            Renderer_0_TinyAnimator.onFinished = delegate
            {
                TinyAnimationClip s;
                Renderer_0_TinyAnimator.PlayAnimationName(ANIM_IDLE, out s, false);
                Renderer_0_TinyAnimator.onFinished = null;
            };
        }

        public void Close()
        {
            // Setting Closed first makes ItemEntered ignore further items and keeps Tick from
            // reopening the trunk.
            this.state = TrunkState.Closed;
            TinyAnimationClip s;
            Renderer_0_TinyAnimator.PlayAnimationName(ANIM_CLOSE, out s, false);
            Renderer_1_TinyAnimator.PlayAnimationName(ANIM_IDLE_FG, out s);

            // When the close clip ends, Renderer_0 returns to idle and a label shows the secured
            // total; for example, with totalSecured = 3, {VALUE} becomes 3. A sound then plays,
            // and the icon rises and fades until its own animation hides it.
            Renderer_0_TinyAnimator.onFinished = delegate
            {
                Renderer_0_TinyAnimator.PlayAnimationName(ANIM_IDLE, out s, false);
                Renderer_0_TinyAnimator.onFinished = null;
                var txt = LocalizationManager.GetText("ui_trunk_secured_total");
                txt = txt.Replace("{VALUE}", totalSecured.ToString());
                Game.CreateUpFadeLabel(Trunk_T.position, txt, UIInGameLabelType.Block);

                Audio.PlaySound(SoundFXType.OutpostTrimlyAppear);
                TrimlyIcon_T.SetActive(true);
                // The icon fades from 1 to 0 after TRIMLY_FADE_DELAY, and its rise lasts as long
                // as its current clip.
                StartCoroutine(CALNEVEL.Utils. Coroutines.Fade(TrimlyIcon_SpriteRenderer, 1, 0, TRIMLY_FADE_DURATION, null, TRIMLY_FADE_DELAY));
                StartCoroutine(CALNEVEL.Utils.Coroutines.Move(TrimlyIcon_T, Vector3.up * TRIMLY_YOFFSET_START, Vector3.up * TRIMLY_YOFFSET_END, TrimlyIcon_TinyAnimator.CurrentClipTotalTime, UI.curves.hugeOverShoot));
                TrimlyIcon_TinyAnimator.onFinished = delegate
                {
                    TrimlyIcon_T.SetActive(false);
                };

            };
        }

        public void DeathCleanup()
        {
        }
    }
}
