/*
 * Tracks one tutorial step from a level node. Init starts the HUD tutorial and sets the tap count.
 * For Charge and Swap steps, Tick shows or removes an action prompt as the player enters or leaves
 * the node's radius. For TapRight and TapLeft steps, HandleTutorialTouch counts taps on the
 * matching screen side. The step sets dead once its taps are used up, and DeathCleanup hides its
 * HUD tutorial.
 */
using System;

namespace CALNEVEL
{
    public class TutorialAction
    {
        [NonSerialized]
        public TutorialActionNC currentNodeCmp;
        [NonSerialized]
        public bool dead;
        [NonSerialized]
        public int tapsLeft;
        [NonSerialized]
        public bool radiusBased;
        [NonSerialized]
        public bool inRadius;

        [NonSerialized]
        CmpActionPrompt _prompt;
        public void Init(TutorialActionNC nodeComponent)
        {
            this.currentNodeCmp = nodeComponent;
            dead = false;

            tapsLeft = nodeComponent.tapAmount;
            // The HUD call and radius mode apply only in play mode, so outside it only the node
            // and tap count are stored.
            if (UnityEngine.Application.isPlaying)
            {
                ScreenHUD.instance.PlayTutorial(nodeComponent, currentNodeCmp.tutorialAction);

                switch (currentNodeCmp.tutorialAction)
                {
                    case TutorialActionNC.TutorialActionType.Charge:
                    case TutorialActionNC.TutorialActionType.Swap:
                        radiusBased = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public void Tick(float dt)
        {

            if (radiusBased)
            {
                if (Game.PlayerWithinRadius(currentNodeCmp.WorldPos, currentNodeCmp.radius))
                {
                    if (!inRadius)
                    {
                        inRadius = true;
                        // The prompt is created once on entry and destroyed on exit, so
                        // re-entering the radius creates a new one. The prompt gets a link back to
                        // this action.
                        _prompt = ScreenHUD.instance.ShowActionPrompt(currentNodeCmp.tutorialAction, currentNodeCmp.offset, currentNodeCmp.actionLength);
                        _prompt.tutAction = this;
                    }
                }
                else
                {
                    if (inRadius && _prompt != null)
                    {
                        inRadius = false;
                        _prompt.IgnoredDestroy();
                    }
                }
            }
        }

        public void HandleTutorialTouch(FingerAction touch)
        {
            switch (currentNodeCmp.tutorialAction)
            {
                case TutorialActionNC.TutorialActionType.TapRight:
                    // An x of 0.5 or more counts as right and 0.5 or less counts as left, so
                    // exactly 0.5 counts for both sides.
                    if (touch.curScreenPosition.x >= 0.5f)
                    {
                        ScreenHUD.instance.HandleTutorialTap(TutorialActionNC.TutorialActionType.TapRight);
                        tapsLeft--;
                        // Each qualifying tap decrements the count. For example, a tapAmount of 3
                        // finishes after the third tap, and a tapAmount of 0 or less finishes on
                        // the first.
                        if (tapsLeft <= 0)
                        {
                            this.dead = true;
                            Audio.PlaySound(SoundFXType.UIClapping);
                            MetricManager.SubmitFtue(FtueStep.P1_FinishedAttackTut);
                        }
                    }
                    break;
                case TutorialActionNC.TutorialActionType.TapLeft:
                    if (touch.curScreenPosition.x <= 0.5f)
                    {
                        ScreenHUD.instance.HandleTutorialTap(TutorialActionNC.TutorialActionType.TapLeft);
                        tapsLeft--;
                        if (tapsLeft <= 0)
                        {
                            this.dead = true;
                            Audio.PlaySound(SoundFXType.UIClapping);
                            MetricManager.SubmitFtue(FtueStep.P1_FinishedBlockTut);
                        }
                    }
                    break;
            }
        }

        public void DeathCleanup()
        {
            ScreenHUD.instance.HideTutorial(currentNodeCmp.tutorialAction);
        }
    }
}
