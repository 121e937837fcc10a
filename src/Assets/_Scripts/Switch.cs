/*
 * Drives a three-lane switch placed from a level node. Awake gathers the renderer, animator and
 * transform components by name and wraps them as left, center and right VisualSwitch entries. Init
 * looks up the SwitchDef for the node's switch type, then sets up or hides each lane according to
 * the node's lane flags. Tick runs every frame after a successful Init: it marks the switch dead
 * once it drops below the camera, ticks each visible lane, and handles the first lane the player
 * steps on. The dead flag is the only signal back to the owner, and DeathCleanup does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class Switch : MonoBehaviour
    {
        public const string ANIM_ACTIVE = "ANIM_ACTIVE";
        public const string ANIM_DISABLED = "ANIM_DISABLED";
        public const string ANIM_PRESS_CORRECT = "ANIM_PRESS_CORRECT";
        public const string ANIM_PRESS_WRONG = "ANIM_PRESS_WRONG";

        public static readonly string[] animationKeys = new string[]{ANIM_ACTIVE, ANIM_DISABLED, ANIM_PRESS_CORRECT, ANIM_PRESS_WRONG};
        [System.NonSerialized]
        public PaletteRenderer Renderer_0_PaletteRenderer;
        [System.NonSerialized]
        public PaletteRenderer Renderer_1_PaletteRenderer;
        [System.NonSerialized]
        public PaletteRenderer Renderer_2_PaletteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_0_SpriteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_1_SpriteRenderer;
        [System.NonSerialized]
        public SpriteRenderer Renderer_2_SpriteRenderer;
        [System.NonSerialized]
        public Switch Switch_Switch;
        [System.NonSerialized]
        public TinyAnimator Renderer_0_TinyAnimator;
        [System.NonSerialized]
        public TinyAnimator Renderer_1_TinyAnimator;
        [System.NonSerialized]
        public TinyAnimator Renderer_2_TinyAnimator;
        [System.NonSerialized]
        public Transform Switch_T;
        [System.NonSerialized]
        public Transform Renderer_0_T;
        [System.NonSerialized]
        public Transform Renderer_1_T;
        [System.NonSerialized]
        public Transform Renderer_2_T;
        /// <summary>
        /// Serialized type value; Init reads the type from the node component and does not read
        /// this field.
        /// </summary>
        public SwitchType curType;
        [System.NonSerialized]
        public SwitchDef curDef;
        [System.NonSerialized]
        public SwitchNC currentNodeCmp;
        [System.NonSerialized]
        public bool dead;
        /// <summary>
        /// Indexed by lane: 0 is left, 1 is center and 2 is right, matching the renderer suffixes
        /// assigned in Awake.
        /// </summary>
        [System.NonSerialized]
        public VisualSwitch[] visualSwitches;
        void Awake()
        {
            Dictionary<string,Component> allComponentsInHierarchy;
            // Builds a name-keyed map of the components in this hierarchy. The Dictionary indexer
            // below throws KeyNotFoundException if a key is absent, and each as cast yields null
            // if the type does not match.
            InstaFinderUtils.DicAll(gameObject, out allComponentsInHierarchy);
            this.Renderer_0_PaletteRenderer = allComponentsInHierarchy["Renderer_0_PaletteRenderer"] as PaletteRenderer;
            this.Renderer_1_PaletteRenderer = allComponentsInHierarchy["Renderer_1_PaletteRenderer"] as PaletteRenderer;
            this.Renderer_2_PaletteRenderer = allComponentsInHierarchy["Renderer_2_PaletteRenderer"] as PaletteRenderer;
            this.Renderer_0_SpriteRenderer = allComponentsInHierarchy["Renderer_0_SpriteRenderer"] as SpriteRenderer;
            this.Renderer_1_SpriteRenderer = allComponentsInHierarchy["Renderer_1_SpriteRenderer"] as SpriteRenderer;
            this.Renderer_2_SpriteRenderer = allComponentsInHierarchy["Renderer_2_SpriteRenderer"] as SpriteRenderer;
            this.Switch_Switch = allComponentsInHierarchy["Switch_Switch"] as Switch;
            this.Renderer_0_TinyAnimator = allComponentsInHierarchy["Renderer_0_TinyAnimator"] as TinyAnimator;
            this.Renderer_1_TinyAnimator = allComponentsInHierarchy["Renderer_1_TinyAnimator"] as TinyAnimator;
            this.Renderer_2_TinyAnimator = allComponentsInHierarchy["Renderer_2_TinyAnimator"] as TinyAnimator;
            this.Switch_T = allComponentsInHierarchy["Switch_T"] as Transform;
            this.Renderer_0_T = allComponentsInHierarchy["Renderer_0_T"] as Transform;
            this.Renderer_1_T = allComponentsInHierarchy["Renderer_1_T"] as Transform;
            this.Renderer_2_T = allComponentsInHierarchy["Renderer_2_T"] as Transform;

            visualSwitches = new VisualSwitch[3];
            visualSwitches[0] = new VisualSwitch(LanePosition.LeftLane, Renderer_0_T, Renderer_0_SpriteRenderer, Renderer_0_TinyAnimator, Renderer_0_PaletteRenderer);
            visualSwitches[1] = new VisualSwitch(LanePosition.CenterLane, Renderer_1_T, Renderer_1_SpriteRenderer, Renderer_1_TinyAnimator, Renderer_1_PaletteRenderer);
            visualSwitches[2] = new VisualSwitch(LanePosition.RightLane,Renderer_2_T, Renderer_2_SpriteRenderer, Renderer_2_TinyAnimator, Renderer_2_PaletteRenderer);
        }

        /// <summary>
        /// Binds this switch to a node and prepares its lanes. It must run before Tick, which reads
        /// curDef and visualSwitches without checks.
        /// </summary>
        public void Init(SwitchNC nodeComponent)
        {
            this.currentNodeCmp = nodeComponent;
            dead = false;
            this.curDef = SwitchDefs.GetDef(nodeComponent.switchType);
            // An unknown switch type leaves every lane untouched and marks the switch dead so the
            // owner can discard it.
            if (curDef == null)
            {
                dead = true;
                return;
            }

            // Switch_T is still null when Init is reached before Awake has filled the references,
            // so Awake is run here by hand.
            if (Switch_T == null)
            {
                Awake();
            }

            if (nodeComponent.leftLane)
            {
                visualSwitches[0].Init(curDef, curDef.leftSwitchClips, nodeComponent);
                // The left and right lanes take their positions from the node, while the center
                // lane keeps the position it has in the hierarchy.
                visualSwitches[0].transform.localPosition = currentNodeCmp.leftLaneLocalPos;
            }
            else
            {
                visualSwitches[0].SetActive(false);
            }
            if (nodeComponent.centerLane)
            {
                visualSwitches[1].Init(curDef, curDef.centerSwitchClips, nodeComponent);
            }
            else
            {
                visualSwitches[1].SetActive(false);
            }
            if (nodeComponent.rightLane)
            {
                visualSwitches[2].Init(curDef, curDef.rightSwitchClips, nodeComponent);
                visualSwitches[2].transform.localPosition = currentNodeCmp.rightLaneLocalPos;
            }
            else
            {
                visualSwitches[2].SetActive(false);
            }
        }

        /// <summary>
        /// This is the per-frame update, and it needs Init to have succeeded because curDef is read
        /// without a null check.
        /// </summary>
        public void Tick(float dt)
        {
            // This allows one unit of slack below the camera's lower bound. For example, with
            // min.y = -5 the switch dies once its y drops under -6.
            if (this.Switch_T.position.y < CameraController.worldBounds.min.y - 1)
            {
                dead = true;
            }

            for (int i = 0; i < visualSwitches.Length; i++)
            {
                var curSwitch = visualSwitches[i];
                // Hidden lanes neither animate nor accept presses.
                if (!curSwitch.hidden)
                {
                    curSwitch.Tick(dt);

                    if (curSwitch.canPress && Game.PlayerWithinRadius(Game.player, curSwitch.transform.position, curDef.stepOnRadius))
                    {
                        // A press happens once for the whole set. The lambda clears canPress
                        // across the array before the press is handled, so later lanes in this
                        // loop and later frames cannot trigger a second press.
                        visualSwitches.RunFuncOnAll(x => x.canPress = false);
                        curSwitch.SteppedOnSwitch();

                        for (int v = 0; v < visualSwitches.Length; v++)
                        {
                            var vs = visualSwitches[v];
                            // Every other visible lane is disabled, leaving only the pressed one.
                            // For example, pressing the center lane disables left and right, while
                            // a hidden lane is left alone.
                            if (!vs.hidden && vs.lanePosition != curSwitch.lanePosition)
                            {
                                vs.Disable();
                            }
                        }
                    }


                }
            }
        }

        public void DeathCleanup()
        {
        }
    }
}
