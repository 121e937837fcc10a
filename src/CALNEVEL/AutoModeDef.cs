/*
 * Drives automatic play for a Player from the values set on this asset. Init hooks the player's
 * input event, clears runtime state and allocates the choice buffer. Any player input pushes auto
 * play back by regainAutoModeTime seconds. Tick is called with the frame delta. It first handles
 * pulling the player back to the center lane. Then, every aiChoiceTime seconds, it scans the
 * choices list in order, skipping entries that are disabled, cooling down, clashing or not
 * stackable. TryMakeChoice tests the world for each candidate and stores any lane or button index
 * it needs, and ExecuteChoice later acts on that stored value and restarts the entry's cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "AutoModeDef", menuName = "DQ2/AutoModeDef")]
    public class AutoModeDef: TinyData
    {
        /// <summary>
        /// Seconds without player input before auto play resumes; PlayerDidInput loads it into
        /// playerMadeInputCD.
        /// </summary>
        public float regainAutoModeTime = 5f;
        public float outPostContinueTime = 5f;
        public float dialogContinueTime = 4f;
        public float emberBonusContinueTime = 7f;
        public float GMCContinueTime = 5f;
        public float gradeContinueTime = 6f;
        
        [Tooltip ("Time Before he will recenter back to the center lane, if he is in a side lane for this time")]
        public float recenterTime = 6f;
        
        /// <summary>
        /// When false, the first choice that succeeds is executed at once and the scan stops. When
        /// true, every choice that succeeds in one scan is collected first and then executed in
        /// list order.
        /// </summary>
        public bool multiChoiceMode;
        /// <summary>
        /// Seconds of unpaused time between scans of the choices list; also the amount each cooling
        /// entry loses per scan.
        /// </summary>
        public float aiChoiceTime;
        
        /// <summary>
        /// Scanned in list order, so an earlier entry wins in single-choice mode and is collected
        /// first in multi-choice mode.
        /// </summary>
        public List<AutoModeAIChoice> choices;

        /// <summary>
        /// The NonSerialized fields from here on are runtime state and are not stored in the asset.
        /// This one counts down from regainAutoModeTime after each input, and Tick does nothing
        /// else while it is above zero.
        /// </summary>
        [NonSerialized] public float playerMadeInputCD;
        [NonSerialized] public Player player;
        [NonSerialized] public bool enabled;
        [NonSerialized] public float currentChoiceTime;
        [NonSerialized] public float currentOutpostLeaveTime;
        [NonSerialized] public float currentDialogContinueTime;
        [NonSerialized] public float currentGMCContinueTime;
        [NonSerialized] public float currentEmberBonusContinueTime;
        [NonSerialized] public float currentGradeContinueTime;
        [NonSerialized] public float currentRecenterTime;

        /// <summary>
        /// Lane seen at the end of the previous unpaused tick; a move from center to a side lane
        /// restarts the recenter countdown.
        /// </summary>
        [NonSerialized] public LanePosition lastLanePosition;
        /// <summary>
        /// Allocated once in Init and reused every scan; only the first currentNonAlocChoice slots
        /// belong to the current scan, and later slots may still hold entries from earlier scans.
        /// </summary>
        [NonSerialized] public AutoModeAIChoice[] nonAlocChoices;
        
        /// <summary>
        /// Must run before Tick, which reads player and nonAlocChoices. Clearing every cooldown
        /// makes all enabled entries eligible on the first scan.
        /// </summary>
        public void Init (Player player)
        {
            this.player = player;
            player.onPlayerInput += PlayerDidInput;
            
            this.currentChoiceTime = 0;
            this.playerMadeInputCD = 0;
            this.nonAlocChoices = new AutoModeAIChoice[13];

            for (int i = 0; i < choices.Count; i++)
            {
                choices[i].Restart ();
            }
        }

        public void PlayerDidInput ()
        {
            // Resets rather than adds, so after repeated inputs auto play resumes
            // regainAutoModeTime after the last one.
            playerMadeInputCD = regainAutoModeTime;
        }

        public void Tick (float dt)
        {
            // Decremented before the pause check, so this countdown keeps running during popups
            // and an active super, while the choice and recenter timers below do not.
            playerMadeInputCD -= dt;
            
            if (playerMadeInputCD > 0f || UI.activePopupOrSubscreen || 
                (player.superAbility != null && !player.superAbility.IsNotActive ()))
            {
                return;
            }
            
            currentChoiceTime += dt;
            currentOutpostLeaveTime -= dt;

            // Example with recenterTime 6 and dt 0.5: the first tick in a side lane reloads the
            // timer to 6 and lowers it to 5.5, and the twelfth tick reaches 0 and swaps to center.
            // Moving directly between the two side lanes does not reload the timer.
            if (player.currentLane != LanePosition.CenterLane)
            {
                if (this.lastLanePosition == LanePosition.CenterLane)
                {
                    this.currentRecenterTime = recenterTime;        
                }
                currentRecenterTime -= dt;
                if (currentRecenterTime <= 0f)
                {
                    // Reloaded so that, if the player is still reported in a side lane on later
                    // ticks, another swap waits a full recenterTime.
                    currentRecenterTime = recenterTime;
                    player.SwapLane (LanePosition.CenterLane);
                    // Returning skips the choice scan for this tick and leaves lastLanePosition
                    // unchanged.
                    return;
                }
            }

            this.lastLanePosition = player.currentLane;
            
            // The timer is set to zero rather than reduced by aiChoiceTime, so any overshoot is
            // dropped; with aiChoiceTime 0 a scan runs on every unpaused tick.
            if (currentChoiceTime >= aiChoiceTime)
            {
                currentChoiceTime = 0f;

                int currentNonAlocChoice = 0;

                for (int i = 0; i < choices.Count; i++)
                {
                    AutoModeAIChoice aiChoice = choices[i];
                
                    if (!aiChoice.enabled)
                    {
                        continue;
                    }   
                    
                    //Time remaining before you want to do this action?
                    if (aiChoice.currentCooldown > 0f)
                    {
                        // Cooldowns drop by aiChoiceTime once per scan, so they count scans rather
                        // than frames. Example: cooldown 3 with aiChoiceTime 1 skips the next
                        // three scans (3, 2, 1) and the entry is tried on the fourth.
                        aiChoice.currentCooldown -= aiChoiceTime;
                        continue;
                    }

                    //Does this Ai Choice clash with other chosen Ai Choices
                    bool choiceClashFound = aiChoice.choiceClashes.Count > 0 && ChoiceClashCheck (aiChoice, currentNonAlocChoice);
                    if (choiceClashFound)
                    {
                        continue;
                    }
                    
                    // The canStack flag of the later candidate decides; the first collected entry
                    // needs no flag.
                    if (currentNonAlocChoice > 0 && !aiChoice.canStack)
                    {
                        continue;
                    }

                    // A successful TryMakeChoice may have stored swapLanePos or indexChoice on the
                    // entry for ExecuteChoice to use.
                    if (TryMakeChoice (aiChoice))
                    {
                        nonAlocChoices [currentNonAlocChoice] = aiChoice;
                        currentNonAlocChoice++;
                        if (!multiChoiceMode)
                        {
                            ExecuteChoice (aiChoice);
                            break;
                        }
                    }
                }

                if (multiChoiceMode)
                {
                    for (int i = 0; i < currentNonAlocChoice; i++)
                    {
                        AutoModeAIChoice aiChoice = nonAlocChoices [i];
                        ExecuteChoice (aiChoice);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any type in the entry's choiceClashes equals the choice type of
        /// one of the first totalChoicesMade collected entries; an empty list or zero collected
        /// entries gives false.
        /// </summary>
        bool ChoiceClashCheck (AutoModeAIChoice aiChoice, int totalChoicesMade)
        {
            bool choiceClashFound = false;
            for (int choiceClashIndex = 0; choiceClashIndex < aiChoice.choiceClashes.Count; choiceClashIndex++)
            {
                AutoModeChoice choiceClash =  aiChoice.choiceClashes [choiceClashIndex];
                bool nonAlocChoiceFound = false;
                                        
                for (int j = 0; j < totalChoicesMade; j++)
                {
                    AutoModeAIChoice nonAlocChoice = nonAlocChoices [j];
                    AutoModeChoice madeChoice = nonAlocChoice.choice;

                    if (choiceClash == madeChoice)
                    {
                        nonAlocChoiceFound = true;
                        break;
                    }
                }

                if (nonAlocChoiceFound)
                {
                    choiceClashFound = true;
                    break;
                }
            }

            return choiceClashFound;
        }

        /// <summary>
        /// Reports whether the entry's condition holds right now. The movement and button cases
        /// also record their target on the entry, and StartSuper acts directly here.
        /// </summary>
        bool TryMakeChoice (AutoModeAIChoice aiChoice)
        {
            bool choiceMade = false;
            // Every radius search for this entry is centred on the collider centre raised by its
            // checkYOffset.
            var vPlayerCenter = player.ColliderCenter.AddY (aiChoice.checkYOffset);

            switch (aiChoice.choice)
            {
                case AutoModeChoice.Attack:
                    choiceMade = ActorFactory.HasMonstersInRadius (vPlayerCenter, aiChoice.checkRadius);
                    break;

                case AutoModeChoice.Block:
                    choiceMade = ActorFactory.HasMonstersThatCanDealDamage ();
                    break;

                case AutoModeChoice.AvoidProjectile:
                    Vector2 projectilePos;
                    if (EnemyProjectileManager.ProjectileWithinRadius (aiChoice.checkRadius, vPlayerCenter, out projectilePos))
                    {
                        choiceMade = true;
                        aiChoice.swapLanePos = GetAvoidSomethingLane (projectilePos);
                    }
                    break;
                
                case AutoModeChoice.AvoidObstacle:
                    Vector2 obstaclePos;
                    if (Game.ObstaclesWithinRadius (aiChoice.checkRadius, vPlayerCenter, out obstaclePos, false))
                    {
                        choiceMade = true;
                        aiChoice.swapLanePos = GetAvoidSomethingLane (obstaclePos);
                    }
                    break;
                
                case AutoModeChoice.AttackObstacle:
                    Vector2 attackobstaclePos;
                    // Same obstacle search as AvoidObstacle but with the last argument true; the
                    // found position is not used.
                    choiceMade = Game.ObstaclesWithinRadius (aiChoice.checkRadius, vPlayerCenter, out attackobstaclePos, true);
                    break;
                
                case AutoModeChoice.AttackBreakable:
                    Vector2 attackBreakableeObstaclePos;
                    choiceMade = Game.BreakablesWithinRadius (aiChoice.checkRadius, vPlayerCenter, out attackBreakableeObstaclePos);
                    break;

                case AutoModeChoice.CastAbility:
                    ScreenHUD screenHUD = ScreenHUD.instance;

                    //Randomize choice
                    int randAbilityChoice = UnityEngine.Random.Range (0, screenHUD.abilityButtons.Length);

                    // Unity's integer Random.Range excludes its upper bound, so the pick is 0 to
                    // Length - 1. Indices above it are skipped, so the loop tries the pick and
                    // then each lower index, taking the first usable non-targetable ability.
                    // Example: with 4 buttons and a pick of 2, buttons 2, 1 and 0 are tried, which
                    // favours low indices. With no buttons the loop does not run.
                    for (int i = screenHUD.abilityButtons.Length -1; i > -1 ; i--)
                    {
                        CmpHudButton hudButton = screenHUD.abilityButtons [i];

                        if (i > randAbilityChoice)
                        {
                            continue;
                        }
                            
                        if (hudButton.ability != null && !hudButton.ability.IsTargetable () && hudButton.ability.CanUse ())
                        {
                            aiChoice.indexChoice = i;
                            choiceMade = true;
                            break;
                        }
                    }
                
                    break;

                case AutoModeChoice.UseItem:
                    // No item is chosen while either attack animation is playing.
                    if (player.CurrentAnimation == "Attack" || player.CurrentAnimation == "attack_2"){
                        break;
                    }
                    
                    ScreenHUD screenHUD2 = ScreenHUD.instance;

                    //Randomize choice
                    int randItemChoice = UnityEngine.Random.Range (0, screenHUD2.itemButtons.Length);

                    // Same downward scan as CastAbility, over item buttons holding a usable battle
                    // item.
                    for (int i = screenHUD2.itemButtons.Length -1; i > -1 ; i--)
                    {
                        CmpHudButton hudButton = screenHUD2.itemButtons [i];

                        //Skip area based on rand choice
                        if (i > randItemChoice)
                        {
                            continue;
                        }
                            
                        if (hudButton.battleItem != null && hudButton.battleItem.CanUse ())
                        {
                            aiChoice.indexChoice = i;
                            choiceMade = true;
                            break;
                        }
                    }

                    break;

                case AutoModeChoice.UseTool:
                    if (!player.CantUseTool ())
                    {
                        choiceMade = ActorFactory.HasMonstersInRadius (vPlayerCenter, aiChoice.checkRadius);
                    }
                    break;
                
                case AutoModeChoice.StartSuper:
                    // The super is activated here while choiceMade stays false, so this entry is
                    // not collected, does not reach ExecuteChoice and gets no cooldown; while the
                    // super is active, Tick stays paused.
                    if (player.superAbility != null && player.superAbility.CanUse ())
                    {
                        player.superAbility.Activate ();
                    }
                    break;
                
                case AutoModeChoice.MoveTowardsPickup:
                    Vector2 pickupPos;
                    choiceMade = Game.PickupsWithinRadius (aiChoice.checkRadius, vPlayerCenter, out pickupPos);
                    if (choiceMade)
                    {
                        aiChoice.swapLanePos = GetGotoLane (pickupPos);
                    }

                    break;
                
                case AutoModeChoice.MoveTowardsSwitch:
                    LanePosition switchPos;
                    // The switch search yields a lane directly, which is stored unchanged.
                    choiceMade = Game.SwitchesWithinRadius (aiChoice.checkRadius, vPlayerCenter, out switchPos);
                    if (choiceMade)
                    {
                        aiChoice.swapLanePos = switchPos;
                    }
                    break;
            }
            return choiceMade;
        }

        /// <summary>
        /// Performs the action for the entry's choice type, using values stored by TryMakeChoice,
        /// then restarts the entry's cooldown whether or not the action ran.
        /// </summary>
        void ExecuteChoice (AutoModeAIChoice aiChoice)
        {
            switch (aiChoice.choice)
            {
                case AutoModeChoice.Attack:
                case AutoModeChoice.AttackObstacle:
                case AutoModeChoice.AttackBreakable:
                    // A super may have been started earlier in the same scan, so weapon swings are
                    // held back while one is active.
                    if (player.superAbility == null || player.superAbility.IsNotActive ())
                    {
                        player.UseWeapon (false);
                    }
                    break;

                case AutoModeChoice.Block:
                    player.Block (false);
                    break;
                
                case AutoModeChoice.AvoidProjectile:
                case AutoModeChoice.AvoidObstacle:
                case AutoModeChoice.MoveTowardsPickup:
                case AutoModeChoice.MoveTowardsSwitch:

                    // No lane change is made while path arrows are showing, though the cooldown
                    // below is still restarted.
                    if (!ScreenHUD.instance.showingPathArrows)
                    {
                        player.SwapLane (aiChoice.swapLanePos);
                    }

                    break;

                case AutoModeChoice.CastAbility:
                    ScreenHUD.instance.AbilityButtonClicked (aiChoice.indexChoice);
                    break;

                case AutoModeChoice.UseItem:
                    ScreenHUD.instance.ItemButtonClick (aiChoice.indexChoice);
                    break;

                case AutoModeChoice.UseTool:
                    if (player.superAbility == null || player.superAbility.IsNotActive ())
                    {
                        player.battleTool.Use ();
                    }
                    break;
                
                case AutoModeChoice.StartSuper:
                    player.superAbility.Activate ();
                    break;

            }

            aiChoice.currentCooldown = aiChoice.cooldown;
        }

        /// <summary>
        /// From the center lane, picks a side by comparing x: a position with greater x than the
        /// player gives LeftLane, and anything else, including equal x, gives RightLane. From
        /// either side lane the result is always CenterLane.
        /// </summary>
        LanePosition GetAvoidSomethingLane (Vector2 posToAvoid)
        {
            LanePosition swapLanePos = player.currentLane;
            
            if (swapLanePos == LanePosition.CenterLane)
            {
                swapLanePos = (posToAvoid.x > player.transform.position.x) ? LanePosition.LeftLane : LanePosition.RightLane;
            }
            else
            {
                swapLanePos = LanePosition.CenterLane;
            }

            return swapLanePos;
        }

        /// <summary>
        /// Steps one lane toward the target when the horizontal gap exceeds 0.5, otherwise keeps
        /// the current lane. Example: a target 1.2 to the right gives CenterLane from LeftLane,
        /// RightLane from CenterLane, and stays RightLane from RightLane.
        /// </summary>
        LanePosition GetGotoLane (Vector2 posToGoTo)
        {
            LanePosition swapLanePos = player.currentLane;
            float diff = Mathf.Abs (posToGoTo.x - player.transform.position.x);
            
            if (posToGoTo.x > player.transform.position.x && diff > 0.5f)
            {
                swapLanePos = swapLanePos == LanePosition.LeftLane ? LanePosition.CenterLane : LanePosition.RightLane;
            }
            else if (posToGoTo.x < player.transform.position.x && diff > 0.5f)
            {
                swapLanePos = swapLanePos == LanePosition.RightLane ? LanePosition.CenterLane : LanePosition.LeftLane;
            }

            return swapLanePos;
        }
    }

    [System.Serializable]
    public class AutoModeAIChoice
    {
        public bool enabled = true;

        public AutoModeChoice choice;
        /// <summary>
        /// Copied into currentCooldown by ExecuteChoice and counted down in steps of aiChoiceTime.
        /// </summary>
        public float cooldown;

        /// <summary>
        /// Range only limits editing in the inspector; TryMakeChoice passes the value unchanged as
        /// the search radius.
        /// </summary>
        [Range (0.1f, 8)]
        public float checkRadius = 1f;

        public float checkYOffset;

        [Tooltip ("If Stacking.. this will check to see that another choice of this type hasnt been made")]
        public List<AutoModeChoice> choiceClashes;

        [Tooltip ("Lets this choice stack with other choices made")]
        public bool canStack;

        [NonSerialized]
        public float currentCooldown;

        /// <summary>
        /// Button index picked by CastAbility or UseItem and handed to the matching ScreenHUD click
        /// in ExecuteChoice.
        /// </summary>
        [NonSerialized]
        public int indexChoice;

        /// <summary>
        /// Lane chosen by TryMakeChoice for the movement cases and read by ExecuteChoice.
        /// </summary>
        [NonSerialized]
        public LanePosition swapLanePos = LanePosition.CenterLane;


        /// <summary>
        /// Called from Init so the entry can be chosen on the first scan.
        /// </summary>
        public void Restart ()
        {
            currentCooldown = 0;
        }
    }
}
