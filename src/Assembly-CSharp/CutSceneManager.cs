using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using CALNEVEL;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Manages the playing, skipping and progress of all cut scenes.
    /// </summary>
    public static class CutSceneManager {
        static List<Act> _theActs = null;
        static int _actIndex = 0;
        static CutScene _scene = null;
        static ActorDialogueLine _curLine = null;
        static KeyItemTypes _resumeKey = KeyItemTypes.None;
        /// <summary>
        /// -1 means no warp and no sub component. Warp only acts on values of zero or more.
        /// </summary>
        static int _nodeWarp = -1, _subNC = -1;
        static int _resumeAct;
        static UISubType _screen = UISubType.None;
        static Action _onSuspend, _onEnd;
        static Transform _cameraContainer;
        static CutSceneComponentCache _cutScenePlayer = null;
        static Transform _cameraFormerParent;
        static CameraState _previousCamState;
        static List<Monster> _cutSceneCreatedMonsters = null;
        static int _cutsceneKills = 0;
        static CutsceneResumeType _resumeCondition = CutsceneResumeType.None;
        // Bools
        static bool _camControlled = false;
        public static bool keepCamControl = false, cutSceneActiveOrSuspended = false;
        /// <summary>
        /// Begins a new cut scene.
        /// </summary>
        public static void BeginNewCutscene(CutScene theScene, Vector3 worldAnchor, Action suspend = null, Action end = null) {
            // Destroys anything the previous scene left in the world container before this scene
            // builds its objects.
            Cleanup();
            // If we were mid specialling during an adventure during cutscene, then reset that now. Poor guy.
            if (Game.player != null && Game.player.specialAttack != null && Game.focus == GameFocus.AdventureMode)
                Game.player.specialAttack.ResetSpecial();
            // Clean up
            _cutScenePlayer = null;
            // Prepare for new cut scene
            _resumeKey = KeyItemTypes.None;
            // End tasks are reset for each scene. Acts set them again through SetKeyItemToGrant,
            // SetWarpOnEnd, SetScreenMove and SetResumeType.
            _nodeWarp = -1;
            _subNC = -1;
            _resumeCondition = CutsceneResumeType.None;
            _screen = UISubType.None;
            _onSuspend = suspend;
            _onEnd = end;
            theScene.Initialize(worldAnchor);
            _scene = theScene;
            // This is a copy, so later changes to _scene.acts don't shift the indices that NextAct
            // and GotoAct use.
            _theActs = new List<Act>(_scene.acts);
            // -1 lets NextAct's first increment land on act 0.
            _actIndex = -1;
            cutSceneActiveOrSuspended = true;
            keepCamControl = false;
            if (theScene.hideHud && Game.focus == GameFocus.AdventureMode) {
                ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
            }
            Game.PrepareForCutscene();
            NextAct();
        }

        public static void OnCutSceneOriginatedMonsterDeath(Monster monster) {
            _cutsceneKills++;
            // Every OnDeath call counts once, whichever monster raised it. When the count reaches
            // the number of created monsters, all handlers are removed and the scene resumes.
            if (_cutsceneKills >= _cutSceneCreatedMonsters.Count) {
                for (int i = 0; i < _cutSceneCreatedMonsters.Count; i++) {
                    _cutSceneCreatedMonsters[i].OnDeath -= OnCutSceneOriginatedMonsterDeath;
                }
                ResumeScene();
            }
        }
        /// <summary>
        /// Enter the cut scene.
        /// </summary>
        public static void NextAct() {
            // Past the last act the scene ends. The loop below then finds no further act, so
            // nothing new begins.
            if (_actIndex >= _theActs.Count - 1) {
                if (CutScene.currentAct != null)
                    End(CutScene.currentAct.onEndPlayerCanWalk, CutScene.currentAct.onEndPlayerCanAct);
                else
                    End(false, false);
            }
            // Acts whose Evaluate returns false are skipped. If none of the remaining acts passes,
            // the loop stops on the last index without beginning an act, and the scene ends on the
            // next NextAct call.
            while (_actIndex == -1 || _actIndex + 1 < _theActs.Count) {
                _actIndex++;
                if (_theActs[_actIndex].Evaluate()) {
                    _scene.BeginAct(_theActs[_actIndex]);
                    break;
                }
            }
        }

        /// <summary>
        /// Jump to a given act.
        /// </summary>
        public static void GotoAct(int id) {
            for (int i = 0; i < _theActs.Count; i++) {
                if (_theActs[i].identifier == id) {
                    // The index is set to i - 1 because NextAct increments before evaluating. With
                    // no matching identifier the index is unchanged and play moves on from the
                    // current act.
                    _actIndex = i - 1;
                    break;
                }
            }
            NextAct();
        }

        /// <summary>
        /// Perform things that must be done after an act is over.
        /// </summary>
        /// <param name="playerWalk">If set to <c>true</c> player walk.</param>
        /// <param name="playerAct">If set to <c>true</c> player act.</param>
        /// <param name="emberPrint">If set to <c>true</c> ember print.</param>
        static void PerformFinalActTasks(bool playerWalk, bool playerAct, bool emberPrint) {
            // Send back the keyitem if any
            GrantKeyItem();
            // And anything involved with warping.
            Warp(playerWalk, playerAct);
            // CreateMonsters always runs last and rebuilds the monster list that SuspendScene
            // subscribes to afterwards.
            MoveScreens();
            CreateMonsters();
        }

        /// <summary>
        /// Cleanup the cut scene, effectively ending it.
        /// </summary>
        public static void End(bool playerWalk = false, bool playerAct = false) {
            // Camera and player are restored before the end tasks, so a scheduled warp or screen
            // move starts from normal control.
            ReturnCameraControl();
            ReturnPlayerControl(playerWalk, playerAct);
            PerformFinalActTasks(playerWalk, playerAct, _scene.emberPrint);
            _scene.EndScene();
            // This flag is cleared before _onEnd runs, so that callback and CanShowEntering see no
            // active scene.
            cutSceneActiveOrSuspended = false;
            if (_scene.hideHud && Game.focus == GameFocus.AdventureMode && !Game.player.OnSpecialNode)
                ScreenHUD.instance.ShowElementBits(
                    ScreenHUD.HUDElementType.AbilityButtons |
                    ScreenHUD.HUDElementType.ItemButtons |
                    ScreenHUD.HUDElementType.HpContainer |
                    ScreenHUD.HUDElementType.ApContainer |
                    ScreenHUD.HUDElementType.SuperContainer |
                    ScreenHUD.HUDElementType.ToolContainer |
                    ScreenHUD.HUDElementType.MainTopElements |
                    ScreenHUD.HUDElementType.MainTimeContainer |
                    ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                    ScreenHUD.HUDElementType.CollectablesContainer);
            if (Game.player.InOutpost)
                ScreenHUD.instance.OnOutpostCentered(true);
            // With a cleanup timer of zero or less nothing is destroyed here. The objects stay
            // until the next BeginNewCutscene calls Cleanup.
            Game.ReturnFromCutscene();
            // Cleanup, only when it isn't preferable to have these things stay for some period of time.
            if (_scene.cutSceneCleanupTimer > 0)
                Game.DelayedFunction(Cleanup, _scene.cutSceneCleanupTimer);
            if (_onEnd != null)
                _onEnd();
        }

        /// <summary>
        /// Cleanup the scene.
        /// </summary>
        public static void Cleanup() {
            if (CutScene.cutSceneWorldContainer != null)
                CutScene.cutSceneWorldContainer.DestroyAllChildren();
        }

        /// <summary>
        /// Performs a given action when an act ends.
        /// </summary>
        /// <param name="aea">Action to perform when ending.</param>
        /// <param name="gotoAct">Act to go to if GotoAct action is performed.</param>
        public static void ActionOnActEnd(ActEndAction aea, int gotoAct, bool playerWalks = false, bool playerActs = false) {
            // Any other ActEndAction value does nothing. For SuspendScene, gotoAct is the act
            // identifier that ResumeScene uses later.
            switch (aea) {
                case ActEndAction.Continue:
                    NextAct();
                    break;
                case ActEndAction.Goto:
                    GotoAct(gotoAct);
                    break;
                case ActEndAction.EndScene:
                    End(playerWalks, playerActs);
                    break;
                case ActEndAction.SuspendScene:
                    SuspendScene(gotoAct, playerWalks, playerActs);
                    break;
            }
        }

        /// <summary>
        /// Grant a key item to the player after the completion of the cutscene.
        /// </summary>
        /// <param name="type">Type.</param>
        public static void SetKeyItemToGrant(KeyItemTypes type) {
            // None is ignored, so it can't clear a key set earlier in the scene.
            if (type != KeyItemTypes.None) {
                _resumeKey = type;
            }
        }

        /// <summary>
        /// If the cutscene ends as soon as we get a keyitem, 
        /// we resume the scene instead of ending it.
        /// </summary>
        /// <see cref="CALNEVEL.CutsceneResumeType"/>
        public static void SetResumeType(CutsceneResumeType resumeCondition) {
            _resumeCondition = resumeCondition;
        }

        public static void SetWarpOnEnd(int nodeWarp, int subComponentId) {
            _nodeWarp = nodeWarp;
            _subNC = subComponentId;
        }

        public static void SetScreenMove(UISubType screen) {
            _screen = screen;
        }

        /// <summary>
        /// Game asks if we want to show the entering thing.
        /// </summary>
        public static bool CanShowEntering() {
            // Returns true unless a scene is active or suspended and has disableNowEntering set.
            return _scene == null || !cutSceneActiveOrSuspended || !_scene.disableNowEntering;
        }

        /// <summary>
        /// Grant the player a key item
        /// </summary>
        static void GrantKeyItem() {
            if (_resumeKey != KeyItemTypes.None) {
                if (_resumeKey == KeyItemTypes.TrunkKey) {
                    MetricManager.Submit(MetricType.ProgressTrimlyMeet);
                }
                int keyItemToGrant = (int)_resumeKey;
                // The key is kept only for an OnKeyItem resume, so GotAKeyItem can match it.
                // Otherwise it is cleared here, after its value was read, so a later end task
                // doesn't grant it again.
                if (_resumeCondition != CutsceneResumeType.OnKeyItem)
                    _resumeKey = KeyItemTypes.None;
                var dropPos = Game.player.NeckPos;
                // The item drops from the cut scene player when one overrides the player.
                if (_cutScenePlayer != null) {
                    // The pos of the NewItem displayed, by default, equals the position of Game.player + 1.5 in the up axis.
                    // We will force it to emerge from the cut scene player since CSP may not be always located at Player's pos.
                    dropPos = _cutScenePlayer.transform.position + Vector3.up * Game.player.HalfHeight;
                }

                // We need to add this special paramter so that things that depend of this being a monster drop (like the ParticleTrail, etc) are not triggered.
                Game.CheckServerForSpecificDrop(dropPos, new Item {
                    useSpecificType = true,
                    specificType = LootItemSpecificType.KeyItem,
                    specificCount = 1,
                    specificId = keyItemToGrant
                }, true, true);
                // Removing first keeps exactly one subscription however often this runs. When
                // _resumeKey was cleared above, the handler can't resume the scene, because
                // GotAKeyItem ignores the case where both ids are None.
                PopupNewThing.onRequestComplete -= GotAKeyItem;
                PopupNewThing.onRequestComplete += GotAKeyItem;
            }
        }

        /// <summary>
        /// Warp the player at the end of a cutscene to a node, if a node has been specified by the act.
        /// </summary>
        static void Warp(bool playerWalk, bool playerAct) {
            // A missing node skips the warp entirely, so an OnNodeWarp resume never fires either.
            if (_nodeWarp >= 0) {
                var node = Map.CurrentMap.GetMapNode(_nodeWarp);
                if (node != null) {
                    ScreenHUD.overrideCircleWipePosition = true;
                    CutSceneObject cso = null;
                    // The wipe closes on the act's circle-in object when its id is set and an
                    // instance exists, otherwise on the world container.
                    if (CutScene.currentAct.circleInObjectId >= 0 && _scene.cutSceneObjectInstLookup.TryGetValue(CutScene.currentAct.circleInObjectId, out cso))
                        ScreenHUD.overridenCircleWipeWorldTransform = cso.cache.transform;
                    else
                        ScreenHUD.overridenCircleWipeWorldTransform = CutScene.cutSceneWorldContainer;
                    // Everything in the callback waits until the circle wipe invokes it, including
                    // the OnNodeWarp resume.
                    Game.StartCR(
                    ScreenHUD.instance.CircleWipeFullCR(() => {
                        // A camera kept through a suspend is released before the warp moves the
                        // player.
                        if (_camControlled)
                            ReturnCameraControl();
                        Game.WarpToNode(node, playerWalk, playerAct, false);
                        if (_subNC >= 0) {
                            var pos = Game.JumpToComponentOnNode(node, _subNC);
                            CutScene.cutSceneWorldContainer.position = pos;
                            CameraController.camTransform.position.SetXY(pos.x, pos.y);
                            // For the wipe out, the anchor switches to the act's circle-out
                            // object, with the same fallback.
                            ScreenHUD.overrideCircleWipePosition = true;
                            CutSceneObject cso2 = null;
                            if (CutScene.currentAct.circleOutObjectId >= 0 && _scene.cutSceneObjectInstLookup.TryGetValue(CutScene.currentAct.circleOutObjectId, out cso2))
                                ScreenHUD.overridenCircleWipeWorldTransform = cso2.cache.transform;
                            else
                                ScreenHUD.overridenCircleWipeWorldTransform = CutScene.cutSceneWorldContainer;
                        }
                        if (_resumeCondition == CutsceneResumeType.OnNodeWarp) {
                            ResumeScene();
                        }
                    }), null, 0f);
                }
            }
        }

        static void MoveScreens() {
            if (_screen != UISubType.None) {
                ScreenHUD.overrideCircleWipePosition = true;
                CutSceneObject cso = null;
                if (CutScene.currentAct.circleInObjectId >= 0 && _scene.cutSceneObjectInstLookup.TryGetValue(CutScene.currentAct.circleInObjectId, out cso))
                    ScreenHUD.overridenCircleWipeWorldTransform = cso.cache.transform;
                else
                    ScreenHUD.overridenCircleWipeWorldTransform = CutScene.cutSceneWorldContainer;

                Game.StartCR(
                    ScreenHUD.instance.CircleWipeHalfCR(() => {
                        // The target screen is passed on so the session ends into that UI screen.
                        Game.EndGame(BattleSessionEndType.CutScene, false, _screen);
                    }));
            }
        }

        public static void SuspendScene(int act, bool playerCanWalk, bool playerCanAct) {
            // This is an act identifier, which GotoAct resolves on resume.
            _resumeAct = act;
            // keepCamControl leaves the cut scene camera in place while suspended. ResumeScene and
            // BeginNewCutscene reset it.
            if (!keepCamControl)
                ReturnCameraControl();
            ReturnPlayerControl(playerCanWalk, playerCanAct);
            if (_scene.hideHud && Game.focus == GameFocus.AdventureMode && !Game.player.OnSpecialNode)
                ScreenHUD.instance.ShowElementBits(
                    ScreenHUD.HUDElementType.AbilityButtons |
                    ScreenHUD.HUDElementType.ItemButtons |
                    ScreenHUD.HUDElementType.HpContainer |
                    ScreenHUD.HUDElementType.ApContainer |
                    ScreenHUD.HUDElementType.SuperContainer |
                    ScreenHUD.HUDElementType.ToolContainer |
                    ScreenHUD.HUDElementType.MainTopElements |
                    ScreenHUD.HUDElementType.MainTimeContainer |
                    ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                    ScreenHUD.HUDElementType.CollectablesContainer);
            // This must run before the subscription below, because CreateMonsters fills
            // _cutSceneCreatedMonsters. With an empty list nothing is subscribed, and no death can
            // resume the scene.
            PerformFinalActTasks(playerCanWalk, playerCanAct, false);
            if (_resumeCondition == CutsceneResumeType.OnMonsterDeath) {
                for (int i = 0; i < _cutSceneCreatedMonsters.Count; i++) {
                    _cutSceneCreatedMonsters[i].OnDeath += OnCutSceneOriginatedMonsterDeath;
                }
            }
            // Unlike End, this leaves cutSceneActiveOrSuspended true while suspended.
            Game.ReturnFromCutscene();
            // We send out another event here so other objects can determine what they need to do when the scene is suspended.
            if (_onSuspend != null)
                _onSuspend();
        }

        public static void GotAKeyItem(object possibleKeyItem) {
            // We need to check if the popup is associated with the key item we want
            if (possibleKeyItem is KeyItemDef) {
                var keyItem = possibleKeyItem as KeyItemDef;
                KeyItemTypes itemId = (KeyItemTypes)keyItem.id;
                if (itemId != KeyItemTypes.None || _resumeKey != KeyItemTypes.None) {
                    if (itemId == _resumeKey) {
                        PopupNewThing.onRequestComplete -= GotAKeyItem;
                        _resumeKey = KeyItemTypes.None;
                        ResumeScene();
                    }
                }
            }
        }

        /// <summary>
        /// Undoes SuspendScene: the HUD is hidden again and play jumps to the stored act
        /// identifier.
        /// </summary>
        public static void ResumeScene() {
            keepCamControl = false;
            if (_scene.hideHud && Game.focus == GameFocus.AdventureMode) {
                ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
            }
            Game.PrepareForCutscene();
            GotoAct(_resumeAct);
        }

        ///////////////////////////////////////////////////////////////////////
        ////// Passing on tasks to the current Cut Scene
        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Begins a new line.
        /// </summary>
        /// <param name="adl">The actor dialogue line.</param>
        public static void BeginLine(ActorDialogueLine adl) {
            _curLine = adl;
            _scene.BeginningLine(adl);
        }

        public static void Tick(float dt) {
            _scene.Tick(dt);
        }

        public static void CreateMonsters() {
            // The counter and list are reset on every call, which includes each suspend and each
            // end.
            _cutsceneKills = 0;
            _cutSceneCreatedMonsters = new List<Monster>();
            for (int i = 0; i < _scene.cutSceneObjects.Count; i++)
            {
                var cso = _scene.cutSceneObjects[i];
                if (cso.isActiveAndEnabled && cso.cache.cutsceneObjectDef.type == CutSceneObjectType.Monster) {
                    var monster = cso.ConvertToActorMonster();
                    // disable rewards if we do not want drops on cleared object.
                    monster.disableRewards = !cso.cache.cutsceneObjectDef.enableRewards;
                    _cutSceneCreatedMonsters.Add(monster);
                    // The source object is hidden once its monster exists.
                    cso.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Overrides the player with the given CSP.
        /// </summary>
        /// <param name="cutScenePlayer">Cut scene player.</param>
        public static void OverridePlayer(CutSceneComponentCache cutScenePlayer) {
            _cutScenePlayer = cutScenePlayer;
            cutScenePlayer.transform.SetActive(true);
            Game.player.transform.SetActive(false);
        }

        /// <summary>
        /// Returns player control after a CSP has been the player for a cut scene, hiding the CSP object again.
        /// </summary>
        public static void ReturnPlayerControl(bool canWalk, bool canAct) {
            // Without a cut scene player nothing is restored here, so canWalk and canAct have no
            // effect.
            if (_cutScenePlayer != null) {
                // The player takes up the distance along the section's center lane that matches
                // where the cut scene player stood.
                var dist = Game.player.onSection.DistOnPathFromWorldPos(_cutScenePlayer.transform.position, LanePosition.CenterLane);
                Game.player.distanceOnSection = dist;
                Game.player.transform.SetActive(true);
                // A zero time step places the player at the new distance without advancing time.
                Game.player.Tick(0f);
                // A false flag leaves walking or input as they were; neither is turned off here.
                if (canWalk) {
                    Game.player.ContinueWalking();
                }
                if (canAct) {
                    Game.playerCanUseInput = true;
                }
                _cutScenePlayer.transform.SetActive(false);
            }
        }

        public static void ReturnCameraControl() {
            // Returns at once when the camera isn't overridden, so repeated calls don't restore a
            // stale state.
            if (!_camControlled)
                return;
            _camControlled = false;
            CameraController.camTransform.parent = _cameraFormerParent;
            CameraController.SetState(_previousCamState);
        }
        /// <summary>
        /// Overrides the camera with a given CutSceneCamContainer
        /// </summary>
        /// <param name="camParent">Cut scene cam container.</param>
        public static void OverrideCamera(Transform camParent, float time) {
            // When the camera is already parented to this container, no new move starts.
            if (CameraController.camTransform.parent != camParent)
                Game.StartCR(OverrideCameraCR(camParent, time));
        }

        static IEnumerator OverrideCameraCR(Transform camParent, float time) {
            // The original state and parent are saved only on the first override, so chained
            // overrides still restore the camera as it was before the cut scene.
            if (!_camControlled) {
                _previousCamState = CameraController.state;
                _cameraFormerParent = CameraController.camTransform.parent;
            }
            _camControlled = true;
            _cameraContainer = camParent;
            CameraController.SetState(CameraState.StayStill);
            CameraController.camTransform.parent = _cameraContainer;
            // The target keeps the camera's current world z as its local z. It moves x and y to
            // the container origin over time seconds.
            var dest = new Vector3(0, 0, CameraController.camTransform.position.z);
            yield return Utils.Coroutines.Move(CameraController.camTransform, CameraController.camTransform.localPosition, dest, time, null, false, 0f, null, null, false);
            yield return null;
        }
    }
}
