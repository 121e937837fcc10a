/*
 * Keeps a two-section window of a node-based map scrolling upward past the camera: a current
 * section, and a next section spawned from the following map node and stacked on its top edge.
 * SetMap must run first, because Tick and the spawning methods dereference currentSection and
 * currentMapNode without checks. On each Tick, once the current section's tilemap has dropped
 * below the camera, it is destroyed and the next one is promoted. SpawnInOrderNextSection then
 * chooses and spawns a successor through conditional links, normal links or a wrap-around. Nodes
 * that declare a camera transition are instead handed over by a two-phase pan in TickInTransition.
 * All state is static and shared.
 */
using System;
using System.Linq;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
    public static class Map
    {
        /// <summary>
        /// Node whose section the player is on; promoted from nextMapNode when the current section
        /// leaves the camera.
        /// </summary>
        public static MapNodeDef currentMapNode;
        /// <summary>
        /// Node chosen to follow currentMapNode; written by the spawn and swap methods before
        /// SetNextSection reads its transition and type.
        /// </summary>
        public static MapNodeDef nextMapNode;

        public static MapSection currentSection;
        public static MapSection nextSection;

        public static MapNodesDef CurrentMap { get { return Game.Def.AdventureMap; } set { Game.Def.AdventureMap = value; } }

        /// <summary>
        /// Copied from the next node by SetNextSection; while not None, Tick drives
        /// TickInTransition.
        /// </summary>
        public static CameraTransition currentInTransition = CameraTransition.None;
        public static MapNodeType currentMapNodeType = MapNodeType.Normal;
        /// <summary>
        /// Set when a next node with a camera transition is spawned, and cleared when the pan
        /// finishes; TickInTransition acts only while it is true.
        /// </summary>
        public static bool camTransitionPhase1 = false;

        /// <summary>
        /// Added to InstantSectionTimer on each instant spawn, in the same units as the dt given to
        /// Tick. Two instant spawns in a row leave 16 on the timer.
        /// </summary>
        private const float InstantSectionPeriod = 8;
        static float InstantSectionTimer = 0;
        public static bool InstantSectionSpawns { get { return InstantSectionTimer > 0; } }
        /// <summary>
        /// Null while SetNextSection runs, 0 for instant spawns or spawns inside the instant
        /// window, and otherwise the time GetSectionSpawnTime estimates.
        /// </summary>
        public static float? SectionTotalWaitTime = null;
        public static MapAreaDef CurrentArea
        {
            get { return CurrentMap.GetMapArea(currentMapNode.areaId); }
        }
        /// <summary>
        /// Falls back to the current node's area when no next node is set.
        /// </summary>
        public static MapAreaDef NextArea
        {
            get
            {
                if (nextMapNode != null)
                {
                    return CurrentMap.GetMapArea(nextMapNode.areaId);
                }
                return CurrentMap.GetMapArea(currentMapNode.areaId);
            }
        }
        /// <summary>
        /// Returns null rather than throwing when there is no current node or its area is missing.
        /// </summary>
        public static MapAreaType? GetCurrentAreaType()
        {
            if (currentMapNode != null)
            {
                MapAreaDef curArea = CurrentArea;
                if (curArea != null)
                {
                    return curArea.areaType;
                }
            }
            return null;
        }

        /// <summary>
        /// Computes where the player stands on a section. The source lane's spline gives the point
        /// and the progress, and that point is moved into world space by the section transform.
        /// When either lane is off-center, y is taken from the center lane so that every lane sits
        /// at the same height. When the lanes differ, x is blended toward the target lane: with a
        /// source x of 2, a target x of 4 and laneTransitionProgress 0.25, x is 2.5. A missing
        /// section or path gives the origin and progress 0.
        /// </summary>
        public static void PlayerPathPosition(MapSection section, LanePosition lanePos, LanePosition targetLanePos, float distanceOnSection, out float progress, out Vector3 worldpos, float laneTransitionProgress = 0)
        {
            if (section == null || section.currentPath == null)
            {
                worldpos = Vector2.zero;
                progress = 0f;
                return;
            }
            Bezier2DSpline sourcePath = section.currentPath.GetLaneSpline(lanePos);
            Vector3 movePos;
            sourcePath.EvaluateDist(distanceOnSection, out movePos, out progress);
            worldpos = section.transform.TransformPoint(movePos);

            if (targetLanePos != LanePosition.CenterLane || lanePos != LanePosition.CenterLane)
            {
                // we need to get the pos of the center lane
                float centerProgress;
                Vector3 centerWorldPos;
                // Both lanes passed are center, so this nested call skips both branches and does
                // not recurse again.
                PlayerPathPosition(section, LanePosition.CenterLane, LanePosition.CenterLane, distanceOnSection, out centerProgress, out centerWorldPos);
                worldpos.y = centerWorldPos.y;
            }
            if (lanePos != targetLanePos)
            {
                var targetPath = section.currentPath.GetLaneSpline(targetLanePos);
                Vector3 targetMovePos;
                float targetProgress;
                targetPath.EvaluateDist(distanceOnSection, out targetMovePos, out targetProgress);
                var targetWorldPos = section.transform.TransformPoint(targetMovePos);

                worldpos.x = Mathf.Lerp(worldpos.x, targetWorldPos.x, laneTransitionProgress);
            }
        }

        /// <summary>
        /// Leaves currentSection assigned; SetMap replaces it right after.
        /// </summary>
        public static void Cleanup()
        {
            if (currentSection != null)
            {
                DespawnSection(currentSection);
            }
            if (nextSection != null)
            {
                DespawnSection(nextSection);
                nextSection = null;
            }
        }

        /// <summary>
        /// Resets the transition state, destroys any live sections and places the starting node's
        /// section at the camera bottom. The successor is spawned only when the node has outgoing
        /// links.
        /// </summary>
        public static void SetMap(MapNodesDef map, int startingNodeId)
        {
            camTransitionPhase1 = false;
            currentInTransition = CameraTransition.None;
            currentMapNodeType = MapNodeType.Normal;
            CurrentMap = map;
            Cleanup();
            currentMapNode = CurrentMap.GetMapNode(startingNodeId);
            currentSection = SpawnSection(currentMapNode, true);
            currentSection.SetCurrentPath(MapPathType.Straight);
            SetSectionToBotOfCam(currentSection);
            currentSection.InitNodeData(currentMapNode);
            if (currentSection.currentNode.nextLinks.Count > 0)
            {
                SpawnInOrderNextSection(MapPathType.Straight);
            }
        }
        /// <summary>
        /// An instant spawn opens or extends the instant window, so any section spawned in the next
        /// 8 units of time gets a wait time of 0.
        /// </summary>
        private static MapSection SpawnSection(MapNodeDef Node, bool instant = false)
        {
            if (instant)
            {
                InstantSectionTimer += InstantSectionPeriod;
            }
            SectionTotalWaitTime = 0;
            var levelPrefab = Node.GetMapSection();
            var level = Game.InstPrefab(levelPrefab, Vector3.zero, Quaternion.identity);

            ScreenLabelOverlay.SecSpawned = true;

            return level;
        }
        private static void DespawnSection(MapSection Section)
        {
            // Before the object is destroyed, clears the player's reference to it so the player
            // does not keep pointing at a dead section.
            if (Section != null && Section.gameObject != null)
            {
                Section.CleanupTilemaps();
                if (Game.player.onSection == Section)
                {
                    Game.player.onSection = null;
                }
                Game.DestroyIt(Section.gameObject);
            }
        }


        /// <summary>
        /// Anchors the section at the camera's x and at the bottom edge of the camera's world
        /// bounds.
        /// </summary>
        public static void SetSectionToBotOfCam(MapSection section)
        {
            Vector2 mapBottomLeft = CameraController.camTransform.position;
            float deltaX = CameraController.worldBounds.min.y;
            section.SetPosition(mapBottomLeft.x, deltaX);
        }

        /// <summary>
        /// The section swap and the transition run only in the listed states. Because the pan
        /// pauses the game, this keeps the transition's second trigger from firing again mid-pan.
        /// The conditional check, the section ticks and the timer decay run in every state.
        /// </summary>
        public static void Tick(float dt)
        {
            var camBotY = CameraController.worldBounds.min.y;
            var camTopY = CameraController.worldBounds.max.y;

            if (Game.state == GameState.Playing ||
                Game.state == GameState.Cutscene ||
                Game.state == GameState.CreditsRoll ||
                Game.state == GameState.ViewingTownNode)
            {
                // Check if it's time to despawn the old section and populate a new next section
                if (nextSection != null && currentSection.TilemapWorldBounds.max.y < camBotY)
                {
                    DespawnSection(currentSection);
                    currentSection = nextSection;
                    nextSection = null;
                    currentMapNode = nextMapNode;
                    SpawnInOrderNextSection(currentSection.currentPath.type);
                }
                else if (currentInTransition != CameraTransition.None)
                {
                    TickInTransition(dt);
                }
            }

            // it's right before we transition to the next section.  see if we want to conditionally swap it
            if (
                !currentSection.performedLastConditionalNodeCheck
               )
            {
                // Fires once per section, when the section's top comes within one unit above the
                // camera top. The successor can then be replaced just before it scrolls into view.
                if (currentSection.TilemapWorldBounds.max.y < camTopY + 1)
                {
                    currentSection.performedLastConditionalNodeCheck = true;
                    MapNodeDef newMapNode;
                    NodeLink newNodeLink;

                    if (ConditionalNodeSwapCheck(out newMapNode, out newNodeLink))
                    {
                        // Respawns only when the condition points to a different node than the one
                        // already spawned next.
                        if (nextSection == null || newMapNode.id != nextSection.currentNode.id)
                        {
                            SwapInNewNextNode(newMapNode);
                        }
                    }
                }
            }

            currentSection.Tick(dt);
            if (nextSection != null)
            {
                nextSection.Tick(dt);
            }

            // Counts the instant window down and clamps it at zero so that InstantSectionSpawns
            // turns false.
            if (InstantSectionTimer > 0)
            {
                InstantSectionTimer -= dt;
                if (InstantSectionTimer < 0)
                {
                    InstantSectionTimer = 0;
                }
            }
        }

        /// <summary>
        /// Estimates how long the player needs to reach the section's bottom: the gap above the
        /// camera's max y plus half its height, divided by the player's top speed. For example,
        /// with the section bottom at 30, the camera max at 10 and extents of 5, the gap is 15, and
        /// at a speed of 5 the wait is 3. Sections already in reach give 0.
        /// </summary>
        public static float GetSectionSpawnTime(MapSection Section)
        {
            var sectionMin = Section.Min.y;
            var camMax = CameraController.Max.y;
            camMax += CameraController.worldBounds.extents.y;
            var dy = Mathf.Max(0, sectionMin - camMax);
            var waitTime = dy / Player.maxPlayerSpeed;

            return waitTime;
        }

        /// <summary>
        /// Only WalkOffPanUp is handled; other transition types do nothing.
        /// </summary>
        public static void TickInTransition(float dt)
        {
            switch (currentInTransition)
            {
                case CameraTransition.WalkOffPanUp:
                    // phase 1: start the player running off the top of
                    // the screen.  phase 2: camera panned down to show nextBottom
                    if (camTransitionPhase1)
                    {
                        CameraTriggerAction(currentSection, () =>
                        {
                            CameraController.SetState(CameraState.StayStill);
                        }, () =>  // phase2
                        {
                            // Pausing stops Tick from calling this again while the pan runs.
                            Game.SetGameState(GameState.Paused);
                            var nextPanBottom = nextSection.GetEntryPointWorldPos(LanePosition.CenterLane);
                            nextSection.SpawnAll();
                            Game.cameraController.PanBottomTo(nextPanBottom, () =>
                            {
                                Game.SetGameState(GameState.Playing);
                                camTransitionPhase1 = false;
                                currentInTransition = CameraTransition.None;
                                // Read before onSection is reassigned, so HandleAreaTransition
                                // receives the node being left.
                                var formerMapNode = Game.player.onSection.currentNode;
                                Game.player.onSection = nextSection;
                                Game.player.HandleAreaTransition(formerMapNode);

                                Game.player.distanceOnSection = 0;
                                if (Game.player.onSection.currentNode.nodeType == MapNodeType.Outpost)
                                {
                                    Game.player.EnterOutpost();
                                }
                                else
                                {
                                    CameraController.SetState(CameraState.FollowPlayer);
                                }
                            });
                        });
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Runs at most one trigger per call. The first runs while the camera follows the player
        /// and its top, plus 0.1, passes the section's top, and then it returns. Once the first
        /// trigger has stopped the camera, later calls reach the second, which fires each time the
        /// player is within 0.3 of the section end.
        /// </summary>
        public static void CameraTriggerAction(MapSection section, System.Action firstTrigger, System.Action secondTrigger)
        {
            var ydist = CameraController.worldBounds.max.y;
            // if level is over && first time in the level, do the first action (check for the first time is level is over)
            if (CameraController.state == CameraState.FollowPlayer)
            {
                if (ydist + .1f > section.TilemapWorldBounds.max.y)
                {
                    if (firstTrigger != null)
                        firstTrigger();
                    return;
                }
            }

            // if second action not performed yet, and the player has surpassed the end
            // so we've already panned and have people exiting the map, do the second
            // act
            var playerDistLeft = Game.player.PlayerDistanceLeftOnSection();
            if (playerDistLeft <= .3f)
            {
                if (secondTrigger != null)
                {
                    secondTrigger();
                }
            }
        }


        public static MonsterDef GetRandomMonsterDef()
        {
            MonsterDef ret = null;
            return ret;
        }

        /// <summary>
        /// Scans the current node's conditional entries in order and stops at the first whose
        /// conditions all hold. If that entry's target node cannot be found, the result is false,
        /// even when a later entry would match.
        /// </summary>
        static bool ConditionalNodeSwapCheck(out MapNodeDef newNode, out NodeLink nodeLink)
        {
            bool ret = false;
            newNode = null;
            nodeLink = null;

            if (currentMapNode.conditionalNodes != null)
            {
                for (var i = 0; i < currentMapNode.conditionalNodes.Count; i++)
                {
                    ConditionalMapNode condNode = currentMapNode.conditionalNodes[i];
                    ret = ConditionManager.MeetsAllConditions(Game.player, condNode.conditions);
                    if (ret)
                    {
                        nodeLink = condNode.nodeLink;
                        newNode = CurrentMap.GetMapNode(nodeLink.toNodeId);
                        ret = newNode != null;
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Picks the node after currentMapNode and spawns its section. A node with links tries its
        /// conditional entries first, then the regular link for fromPath. A world-end node wraps to
        /// the first node of the starting area. A node without links in an overworld area restarts
        /// at its area's first node. Any other node leaves no successor.
        /// </summary>
        public static void SpawnInOrderNextSection(MapPathType fromPath = MapPathType.Straight)
        {
            bool conditionalRouteActive = false;
            NodeLink nodeLink = null;

            // Check for a conditional node.  Conditional nodes put a specific map node
            // next in the chain, and if a condition is met, that node will become the node
            // after this node

            if (currentMapNode.nextLinks.Count > 0 && currentMapNode.nodeType != MapNodeType.WorldEnd)
            {
                // The out parameter writes nextMapNode directly; on failure it is null until
                // GetNextNode fills it.
                conditionalRouteActive = ConditionalNodeSwapCheck(out nextMapNode, out nodeLink);
                if (!conditionalRouteActive)
                {
                    nextMapNode = CurrentMap.GetNextNode(currentMapNode, fromPath, out nodeLink);
                }
            }
            else if (currentMapNode.nodeType == MapNodeType.WorldEnd)
            {
                // Wrap-around spawns here with a straight path, because nodeLink stays null and
                // the shared block below is skipped.
                var firstArea = CurrentMap.GetMapArea(CurrentMap.startingAreaId);
                nextMapNode = CurrentMap.GetFirstNodeOfArea(firstArea);
                SetNextSection(nextMapNode, MapPathType.Straight);
                nextSection.InitNodeData(nextMapNode);
            }
            else if (CurrentArea.areaType == MapAreaType.Overworld)
            {
                nextMapNode = CurrentMap.GetFirstNodeOfArea(CurrentArea);
                if (nextMapNode != null)
                {
                    SetNextSection(nextMapNode, MapPathType.Straight);
                    nextSection.InitNodeData(nextMapNode);
                }
            }
            else
            {
                nextMapNode = null;
            }

            // Covers only the linked branch; a next node of the world-end type counts one
            // completed loop.
            if (nextMapNode != null && nodeLink != null)
            {
                SetNextSection(nextMapNode, nodeLink.toNodePathType);
                nextSection.InitNodeData(nextMapNode);
                if (nextMapNode.nodeType == MapNodeType.WorldEnd)
                {
                    Game.currentStats.loopCount++;
                }
            }
        }

        /// <summary>
        /// Replaces the already spawned successor with the given node. The new section spawns
        /// instantly and continues the current section's path type.
        /// </summary>
        public static bool SwapInNewNextNode(MapNodeDef newNextNode)
        {
            if (newNextNode == null)
            {
                return false;
            }

            nextMapNode = newNextNode;
            if (nextSection != null)
            {
                DespawnSection(nextSection);
            }
            SetNextSection(nextMapNode, currentSection.currentPath.type, true);
            nextSection.InitNodeData(nextMapNode);

            return true;
        }

        public static bool SwapInNodeSectionOfType(MapPathType fromPath)
        {
            bool bSwappedIn = false;

            // Only a node with more than one outgoing link has an alternative path to switch to.
            if (currentMapNode.nextLinks.Count > 1)
            {
                NodeLink nextNodeLink;
                var newNextNode = CurrentMap.GetNextNode(currentMapNode, fromPath, out nextNodeLink);
                if (newNextNode != null)
                {
                    nextMapNode = newNextNode;
                    if (nextSection != null)
                    {
                        DespawnSection(nextSection);
                    }
                    SetNextSection(nextMapNode, nextNodeLink.toNodePathType, true);
                    nextSection.InitNodeData(nextMapNode);
                    bSwappedIn = true;
                }
            }
            return bSwappedIn;
        }

        /// <summary>
        /// The order matters: the section is positioned against currentSection before its wait time
        /// is measured, since the measurement uses its position. The transition state is then read
        /// from nextMapNode, which every caller here has just set to node.
        /// </summary>
        public static void SetNextSection(MapNodeDef node, MapPathType startPathType, bool instant = false)
        {
            SectionTotalWaitTime = null;
            nextSection = SpawnSection(node, instant);
            nextSection.SetCurrentPath(startPathType);
            SnapSectionToCurrent(nextSection);
            if (!InstantSectionSpawns)
            {
                SectionTotalWaitTime = GetSectionSpawnTime(nextSection);
            }
            MasterGrid.MasterGridUpdate(currentSection, nextSection);
            currentInTransition = nextMapNode.inCamTransition;
            currentMapNodeType = nextMapNode.nodeType;
            if (currentInTransition != CameraTransition.None)
            {
                camTransitionPhase1 = true;
            }
        }
        /// <summary>
        /// Shifts the section so that its center-lane entry lines up horizontally with the current
        /// section's center-lane exit, and rests it on the current tilemap's top. For example, with
        /// the exit at x 10, a bottom-left offset of -3 and an entry at local x 5, the position x
        /// is 8.
        /// </summary>
        public static void SnapSectionToCurrent(MapSection nextSection)
        {
            float currentExitX = currentSection.GetExitPointWorldPos(LanePosition.CenterLane).x;
            float nextEntryX = nextSection.GetEntryPointLocalPos(LanePosition.CenterLane).x;
            float nextMapLocalX = nextSection.MapBotLeft.x + nextEntryX;
            float nextPos = currentExitX - nextMapLocalX;

            nextSection.transform.position = new Vector3(nextPos, currentSection.TilemapWorldBounds.max.y);
        }
        /// <summary>
        /// Points below the current section's top belong to it; points above go to the next
        /// section, or back to the current one when none is spawned.
        /// </summary>
        public static MapSection GetCurrentSection(Vector3 worldPos)
        {
            if (worldPos.y < currentSection.TilemapWorldBounds.max.y)
            {
                return currentSection;
            }
            return nextSection != null ? nextSection : currentSection;
        }
    }
}
