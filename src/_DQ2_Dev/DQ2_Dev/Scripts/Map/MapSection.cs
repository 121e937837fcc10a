/*
 * Runs one map section of a tilemap-based level as a Unity component. On Awake it finds its floor,
 * object, over and ceiling layers, joins their bounds into one local box, and makes sure the path
 * list exists. InitNodeData then binds a map node to the section, and Tick drives that node and
 * any environment generator each frame. The section also answers tile lookups at the player's
 * position, converts lane entry and exit points between local and world space, and builds a
 * walkability grid that NodeFromWorldPoint and NodesFromWorldPoint read. Below it are serializable
 * definitions for area signs, loot chances and spawnable effects, obstacles and status effects,
 * most of which can make shallow copies of themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using PRIDALIN;

namespace CALNEVEL
{
    [AddComponentMenu("DQ2/MapSection")]
    [RequireComponent(typeof(TilemapGroup))]
    public class MapSection : MonoBehaviour
    {
        //variable props
        [SerializeField]
        [HideInInspector]
        new public Transform transform;

        [Range(0, 1)]
        [SerializeField]
        [Tooltip("0 == completely clear ceiling")]
        public float ceilingFadeAlpha = 0.3f;

        //serialized variables
        [SerializeField]
        public float totalDistance;

        [SerializeField]
        public List<MapPath> paths;

        [SerializeField]
        public MapPathType[] totalPathTypes;

        //non serialized variables

        [System.NonSerialized]
        public TilemapGroup tilemapGroup;

        [System.NonSerialized]
        public Tilemap[] tileMaps;

        [System.NonSerialized]
        public Tilemap floorTileMap;

        [System.NonSerialized]
        public Tilemap objectTileMap;

        [System.NonSerialized]
        public Tilemap ceilingTileMap;

        [System.NonSerialized]
        public Tilemap overTileMap;

        //in local space tht is
        [System.NonSerialized]
        public Bounds tilemapBounds;

        [System.NonSerialized]
        public bool ceilingFaded = false;

        [System.NonSerialized]
        public MapPath currentPath;

        [System.NonSerialized]
        public int currentPathIndex = 0;

        [System.NonSerialized]
        public MapNodeDef currentNode;

        [System.NonSerialized]
        public float currentOutpostYStop = 0;

        [System.NonSerialized]
        public bool leavingOutpost = false;

        [System.NonSerialized]
        public bool performedLastConditionalNodeCheck = false;

        [System.NonSerialized]
        public EnviroGenerator enviroGenerator = null;

        //a star props
        int gridSizeX;
        int gridSizeY;


        [System.NonSerialized]
        public Node[,] grid;
        [System.NonSerialized]
        public Vector2 gridWorldSize;

        public Vector3 Max
        {
            get
            {
                return TilemapWorldBounds.max;
            }
        }
        public Vector3 Min
        {
            get
            {
                return TilemapWorldBounds.min;
            }
        }
        /// <summary>
        /// Moves the local bounds into world space by adding the section position to the centre;
        /// the size stays the same. For example, local centre (10,6) with position (100,0) gives a
        /// world centre of (110,6).
        /// </summary>
        public Bounds TilemapWorldBounds
        {
            get
            {
                Bounds b = tilemapBounds;
                if(transform != null)
                {
                    b.center += transform.position;
                }
                return b;
            }
        }
        public Vector3 MapBotLeft
        {
            get
            {                
                return TilemapWorldBounds.min;
            }
        }

        //lifecycle functions
        public void Awake()
        {
            // Caches the component so the hiding field is usable by the rest of the class.
            this.transform = GetComponent<Transform>();

            tilemapGroup = GetComponent<TilemapGroup>();
            tileMaps = GetComponentsInChildren<Tilemap>();            
            // Matches child tilemaps by exact layer name. If two children share a name, the later
            // one found wins; a layer with no match stays null.
            for(int i = 0; i < tileMaps.Length; i++)
            {
                if(tileMaps[i].name == "floor")
                {
                    floorTileMap = tileMaps[i];
                }
                else if(tileMaps[i].name == "object")
                {
                    objectTileMap = tileMaps[i];
                }
                else if(tileMaps[i].name == "over")
                {
                    overTileMap = tileMaps[i];
                }
                else if(tileMaps[i].name == "ceiling")
                {
                    ceilingTileMap = tileMaps[i];                    
                }
            }

            LayerLoadCheck("floor", floorTileMap);
            LayerLoadCheck("object", objectTileMap);
            LayerLoadCheck("over", overTileMap);
            
            // Bounds start from the first group tilemap and grow to enclose each later one. A
            // group with no tilemaps gives zero-size bounds at the origin.
            if (tilemapGroup.Tilemaps.Count > 0)
            {
                this.tilemapBounds = tilemapGroup.Tilemaps[0].MapBounds;                
                for(int i = 1; i < tilemapGroup.Tilemaps.Count; i++)
                {
                    tilemapBounds.Encapsulate(tilemapGroup.Tilemaps[i].MapBounds);
                }                
            }
            else
            {
                this.tilemapBounds = new Bounds();
            }

            // Runs last so the path list exists before any node data is applied.
            InitPoints();
        }
        public void CleanupTilemaps()
        {
            if (tileMaps != null)
            {
                for (int i = 0; i < tileMaps.Length; i++)
                {
                    Tilemap tm = tileMaps[i];
                    // Unity's bool conversion skips tilemaps that have been destroyed since Awake
                    // collected them.
                    if (tm)
                    {
                        tm.CleanupChunks();
                    }
                }
            }
        }
        /// <summary>
        /// Subscribed to Game.onGlobalColorChange while enabled, so all layers follow the global
        /// tint.
        /// </summary>
        public void SetTileMapColor(Color c)
        {
            if (tileMaps != null)
            {
                for (int i = 0; i < tileMaps.Length; i++)
                {
                    tileMaps[i].TintColor = c;
                }
            }
        }
        public void LayerLoadCheck(string layerName, Tilemap tileMap)
        {
            if (tileMap == null && transform != null)
            {
                
            }
        }
        public void InitPoints()
        {
            if (paths == null)
            {
                paths = new List<MapPath>();
            }
                        
        }
        /// <summary>
        /// Resets per-node state before use. The generator and check flag are cleared, the node
        /// resets against this section, and the ceiling goes back to opaque white, which replaces
        /// any global tint on that layer. It then rebuilds totalPathTypes from paths, so paths must
        /// not be null. For Outpost nodes it stores the world-space stop height, and it creates an
        /// environment generator only when the node has an atmosphere.
        /// </summary>
        public void InitNodeData(MapNodeDef node)
        {
            enviroGenerator = null;
            performedLastConditionalNodeCheck = false;
                        
            currentNode = node;
            node.Reset(this);    
            ceilingFaded = false;            
            if(ceilingTileMap != null)
            {
                ceilingTileMap.TintColor = Color.white;
            }            
            
            totalPathTypes = new MapPathType[paths.Count];
            for(int i = 0; i < totalPathTypes.Length; i++)
            {
                totalPathTypes[i] = paths[i].type;
            }

            if(node.nodeType == MapNodeType.Outpost)
            {
                if(transform != null)
                {
                    currentOutpostYStop = transform.TransformPoint(new Vector3(0, node.outpostYStopPos, 0)).y;                    
                }
            }

            //also set the enviro if any
            if(node.enviroAtmosphere != null)
            {
                enviroGenerator = new EnviroGenerator(node.enviroAtmosphere, this);
            }
            
        }
        void OnEnable()
        {
            // Subscribes, then applies the current colour at once, so a re-enabled section never
            // keeps a stale tint until the next change. OnDisable removes the handler again.
            Game.onGlobalColorChange += SetTileMapColor;
            SetTileMapColor(Game.GlobalColor);
        }
        void OnDisable()
        {
            Game.onGlobalColorChange -= SetTileMapColor;
        }


        /// <summary>
        /// The node ticks every call once bound. The environment generator ticks only when the game
        /// is unpaused, or when the focus is on a town node even while paused.
        /// </summary>
        public void Tick(float dt)
        {
            if(currentNode != null && transform != null)
            {                
                currentNode.Tick(dt);
                if (enviroGenerator != null)
                {                    
                    if (!Game.IsPaused() || Game.focus == GameFocus.TownNode)
                    {                    
                        enviroGenerator.Tick(dt);
                    }
                }                
            }
        }

        //map setting functions
        public void SetPosition(float x, float y)
        {            
            // Treats x as the horizontal centre of the section and y as the bottom edge. With
            // bounds 20 wide, SetPosition(0, 5) places the transform at (-10, 5).
            transform.position = new Vector3(x - TilemapWorldBounds.extents.x, y);
        }

        public void FadeCeiling(bool fadeIn)
        {
            if(ceilingTileMap != null)
            {
                // The flag follows the fadeIn argument, so it is true after a fade to full alpha
                // and false after a fade down to ceilingFadeAlpha.
                ceilingFaded = fadeIn;
                StopCoroutine("FadeCeilingCR");
                StartCoroutine(FadeCeilingCR(fadeIn));
            }
            
        }

        /// <summary>
        /// Fading in goes from the current alpha to 1; fading out starts at 1 and ends at
        /// ceilingFadeAlpha. Any override above -1 replaces the end value. Each frame adds
        /// Time.deltaTime, shapes the clamped progress with the gameOverZoomIn curve and lerps the
        /// alpha. With a fade time of 0.5 and 0.25 elapsed, progress is 0.5 before the curve is
        /// applied. A fade time of zero or less skips the loop, so the alpha does not change.
        /// </summary>
        public IEnumerator FadeCeilingCR(bool fadeIn, float endAlphaOverride = -1.0f)
        {            
            float startAlpha = fadeIn ? ceilingTileMap.TintColor.a : 1.0f;
            float endAlpha = fadeIn ? 1.0f : ceilingFadeAlpha;
            if(endAlphaOverride > -1.0f)
            {
                endAlpha = endAlphaOverride;
            }            

            float i = 0;
            float time = Game.Def.ceilingFadeTime;
            while(i < time)
            {
                i += Time.deltaTime;
                float progress = Mathf.Clamp01(i / time);
                float animVal = Game.Def.curves.gameOverZoomIn.Evaluate(progress);

                float finalAlpha = Mathf.Lerp(startAlpha, endAlpha, animVal);
                ceilingTileMap.TintColor = ceilingTileMap.TintColor.SetAlpha(finalAlpha);

                yield return null;
            }
        }
        //worldPos: this is the players worldpos
        public void GetTilesFromWorldPos(Vector2 worldPos, out Tile currentGroundTile, out Tile currentObjectTile, out Tile currentCeilingTile, out Tile currentOverTile)
        {
            // Every layer is sampled at this one position in the floor map's local space, so the
            // other layers are expected to share that frame. Object and over layers are used
            // without null checks.
            Vector2 localPos = floorTileMap.transform.InverseTransformPoint(worldPos);
            Vector2 snappedPos = Vector2.zero;
            float leniency = 1.0f;

            // Takes the snapped cell position from the library and adds half a cell to get that
            // cell's centre. The raw position is kept only when it lies within half a cell (scaled
            // by leniency) of that centre on both axes; otherwise every lookup uses the local
            // origin.
            Vector2 normalizedPos = CreativeSpore.SuperTilemapEditor.BrushUtil.GetSnappedPosition(localPos, floorTileMap.CellSize) + floorTileMap.CellSize * 0.5f;
            float offsetX = Mathf.Abs(localPos.x - normalizedPos.x);
            float offsetY = Mathf.Abs(localPos.y - normalizedPos.y);
            if (offsetX <= floorTileMap.CellSize.x * leniency * 0.5f)
            {
                if (offsetY <= floorTileMap.CellSize.y * leniency * 0.5f)
                {
                    snappedPos = localPos;
                }
            }            
            currentGroundTile = floorTileMap.GetTile(snappedPos);
            currentObjectTile = objectTileMap.GetTile(snappedPos);
            currentOverTile = overTileMap.GetTile(snappedPos);

            if (ceilingTileMap != null)
            {
                // The ceiling tile is read one unit above the player's cell, not at the same
                // position.
                currentCeilingTile = ceilingTileMap.GetTile(snappedPos.AddY(1.0f));
            }
            else
            {
                currentCeilingTile = null;
            }
        }
        /// <summary>
        /// Scans every parameter on the tile; only Bool parameters set to true and named stair,
        /// path or water count. Each match overwrites the previous one rather than adding to it. A
        /// tile with path=true followed by water=true returns WaterSpeedModifier. No tile, no
        /// parameters or no match returns 0.
        /// </summary>
        public static float GetSpeedModifierFromTile(Tile tile)
        {
            float addModifier = 0;
            if (tile != null && tile.paramContainer != null && tile.paramContainer.ParameterList.Count > 0)
            {
                List<Parameter> parameterList = tile.paramContainer.ParameterList;
                for (int i = 0; i < parameterList.Count; i++)
                {
                    Parameter p = parameterList[i];                    
                    if (p.GetParamType() == eParameterType.Bool && p.GetAsBool())
                    {
                        switch (p.name)
                        {
                            case "stair":
                                addModifier = Game.Def.StairSpeedModifier;
                                break;
                            case "path":
                                addModifier = Game.Def.PathSpeedModifier;
                                break;
                            case "water":
                                addModifier = Game.Def.WaterSpeedModifier;
                                break;
                        }
                    }
                }
            }
            return addModifier;
        }
        /// <summary>
        /// The value passed to the player is the last Int parameter in the list, whatever its name.
        /// The trail type becomes Liquid only if some Int parameter is named liquid. With Dust left
        /// in place, the player's trail is not changed.
        /// </summary>
        public static void SetCurrentFootEffectFromTile(Tile tile, Player player)
        {
            int leavesPropValue = 0;
            FootStepType leavesType = FootStepType.Dust;
            if (tile != null && tile.paramContainer != null && tile.paramContainer.ParameterList.Count > 0)
            {
                List<Parameter> parameterList = tile.paramContainer.ParameterList;
                for (int i = 0; i < parameterList.Count; i++)
                {
                    Parameter p = parameterList[i];
                    if (p.GetParamType() == eParameterType.Int)
                    {
                        leavesPropValue = p.GetAsInt();
                        switch (p.name)
                        {
                            case "liquid":
                                leavesType = FootStepType.Liquid;
                                break;
                        }
                    }
                }
            }
            if (leavesType != FootStepType.Dust)
            {
                player.SetTrailType(leavesType, leavesPropValue);
            }
            
        }
        /// <summary>
        /// Only the first parameter is read. It must be an Int named statusEffect, and its value is
        /// cast directly to StatusEffectType. The effect uses the player's level, and the tile is
        /// recorded as the player's current status-effect tile.
        /// </summary>
        public static void GetStatusEffectFromTile(Tile tile, Player player)
        {            
            if (tile != null && tile.paramContainer != null && tile.paramContainer.ParameterList.Count > 0)
            {
                List<Parameter> parameterList = tile.paramContainer.ParameterList;                
                 Parameter p = parameterList[0];
                if (p.GetParamType() == eParameterType.Int)
                {
                    int value = p.GetAsInt();
                    switch (p.name)
                    {
                        case "statusEffect":
                            StatusEffectType statusType = (StatusEffectType)value;                            
                            player.AddStatusEffect(new StatusEffect(statusType, tile, player.GetLevel(), false));
                            player.currentStatusEffectTile = tile;
                            break;
                    }
                }
            }            
        }


        public static List<Vector3> GetRandomSpawnPositions(Vector2 worldPos, float radius)
        {
            // The radius becomes a block size by doubling and truncating, so a radius of 1.6 gives
            // a block of 3. Only walkable nodes are kept.
            List<Vector3> touching = MasterGrid.NodePositionsInBlock(worldPos, (int)(radius*2), x => x.walkable);
            return touching;
        }
        /// <summary>
        /// Falls back to the given position unchanged when no walkable node is found. Otherwise it
        /// picks one at random and jitters it with the A* node radius on both axes.
        /// </summary>
        public static Vector3 GetRandomSpawnPosition(Vector2 worldPos, float radius)
        {
            Vector3 result = worldPos;
            List<Vector3> touching = GetRandomSpawnPositions(result, radius);
            if (touching.Count > 0)
            {
                result = touching.RandElement();
                result = result.RandomXYOffset(Game.def.astarSettings.nodeRadius, Game.def.astarSettings.nodeRadius);
            }            
            return result;
        }

        //spawning functions
        public void SpawnAll()
        {         
            // Walks every NodeComponent in the current node's lists, so currentNode must be set.
            // Only inactive components that can spawn and have no pending delay are activated.
            // Optional extra spawnables go to the player's current area, then the component is
            // flagged as spawned and told to spawn.
            currentNode.RunFuncOnLists<NodeComponent>(cmp =>              
            {
                if(cmp.state == NodeComponent.State.Inactive && cmp.CanSpawn() && cmp.NoSpawnDelay(0.0f))
                {                    
                    cmp.state = NodeComponent.State.Active;
                    if(cmp.onActivateSpawnables != null)
                    {                        
                        cmp.onActivateSpawnables.Spawn(cmp.WorldPos, Game.player.currentArea.id);
                    }
                    cmp.spawnedIntoWorldAtSomePoint = true;
                    cmp.Spawn();
                }
            });
        }

        public Vector3 GetExitPointWorldPos(LanePosition lane)
        {
            // Lane points are stored in section-local space and converted with the full transform.
            // Without a transform, the local point is returned.
            Vector3 result = currentPath.GetLaneExit(lane);
            if(transform != null)
            {
                result = transform.TransformPoint(result);
            }

            return result;
        }

        public Vector3 GetEntryPointWorldPos(LanePosition lane)
        {            
            // The result is held as a Vector2, so the z of the transformed point is dropped before
            // it is returned.
            Vector2 result = currentPath.GetLaneEntry(lane);
            if (transform != null)
            {                
                result = transform.TransformPoint(result);
            }
            return result;
        }
        public Vector3 GetEntryPointLocalPos(LanePosition lane)
        {            
            Vector2 result = currentPath.GetLaneEntry(lane);
            Vector3 resultAsVec3 = result;
            return resultAsVec3;
        }


        public float LengthOfCenterLanePath()
        {            
            MapLane centerLane = currentPath.GetLane(LanePosition.CenterLane);
            return centerLane.spline.totalDist;
        }

        //Position evaluation
        public Vector3 PosOnPathFromWorldPos(Vector3 worldPos, LanePosition lane, out float finalProgress)
        {
            Vector3 result = worldPos;
            finalProgress = 0.0f;
            if (transform != null)
            {                
                Vector3 localPos = transform.InverseTransformPoint(worldPos);
                result = currentPath.GetLaneSpline(lane).LocalPosFromY(localPos, out finalProgress);
                result = transform.TransformPoint(result);
            }            
            return result;
        }

        //total dist
        public float DistOnPathFromWorldPos(Vector3 worldPos, LanePosition lane)
        {         
            float progress;
            PosOnPathFromWorldPos(worldPos, lane, out progress);
            float totalDist;
            currentPath.GetLaneSpline(lane).EvaluateDistFromProgress(progress, out totalDist);

            return totalDist;
        }


        public Vector3 WorldPositionRelativeExitPoint(LanePosition lane)
        {            
            Vector3 worldPos = GetExitPointWorldPos(lane);
            // Subtracts the full bounds extents, which also shifts z, from the world exit point.
            Vector3 offsetWorldPos = worldPos - TilemapWorldBounds.extents;            
            return offsetWorldPos;
        }
        public Vector3 WorldPositionRelativeEntryPoint(LanePosition lane)
        {
            Vector3 localPos = GetEntryPointLocalPos(lane);                        
            // Adds the local entry point to the world bounds minimum and skips the transform.
            // Entry (2,1) with minimum (10,0) gives (12,1).
            Vector3 offsetWorldPos = this.TilemapWorldBounds.min + localPos;
            
            return offsetWorldPos;
        }

        public Bezier2DSpline AddLane(Vector2 entry, Vector2 exit)
        {
            return new Bezier2DSpline(entry, exit);
        }
        public MapLane NewMapLane(Vector3 entryPos, Vector3 exitPos)
        {
            // Vector3 positions are narrowed to the Vector2 parameters here, dropping z for the
            // spline, while the lane itself receives the full vectors.
            Bezier2DSpline spline = AddLane(entryPos, exitPos);
            MapLane mapLane = new MapLane(entryPos, exitPos, spline);

            return mapLane;
        }

        public int SplitPathCount
        {
            get
            {
                return paths.Count;
            }
        }

        

        //pathing

        public void SetCurrentPath(MapPathType pathType)
        {
            MapPath path = GetFirstPathOfType(pathType);
            if (path != null)
            {
                currentPath = path;
                currentPathIndex = path.pathIndex;
            }

        }
        /// <summary>
        /// Reports success whenever GetFirstPathOfType returns a path. Because of the paths[0]
        /// fallback, that is true for any non-empty list, even when the type is absent.
        /// </summary>
        public bool TrySwitchPathByType(MapPathType pathType)
        {
            bool succeeded = false;
            MapPath path = GetFirstPathOfType(pathType);
            if (path != null)
            {
                SetCurrentPath(pathType);
                succeeded = true;
            }            

            return succeeded;
        }
                
        //adding editing paths        
        public void AddPath()
        {
            // pathIndex is the count before adding, so each new path's index equals its position
            // in the list.
            paths.Add(new MapPath() { pathIndex = paths.Count });
        }
        public void RemoveLastPath()
        {
            // Throws when the list is empty. After removing, the type array is rebuilt so it stays
            // parallel to paths.
            paths.RemoveAt(paths.Count - 1);
            totalPathTypes = new MapPathType[paths.Count];
            for (int i = 0; i < totalPathTypes.Length; i++)
            {
                totalPathTypes[i] = paths[i].type;
            }
        }

        public bool HasPathOfType(MapPathType pathType)
        {
            bool result = false;
            for(int i = 0; i < paths.Count; i++)
            {
                if(paths[i].type == pathType)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Out-of-range indices append a new path instead of returning null. Asking for index 5
        /// with two paths adds a path with pathIndex 2 and returns it.
        /// </summary>
        public MapPath GetPathOfIndex(int index)
        {
            MapPath result = null;            
            if (paths.Count > 0 && index >= 0 && index <= paths.Count - 1)
            {
                result = paths[index];
            }
            else
            {
                result = new MapPath() { pathIndex = paths.Count };
                paths.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Starts from paths[0] as a default and overwrites it on each type match, so among several
        /// matches the later path in the list is returned. An empty list returns null.
        /// </summary>
        public MapPath GetFirstPathOfType(MapPathType type)
        {
            MapPath result = null;
            if(paths.Count > 0)
            {
                result = paths[0];
            }            
            for(int i = 0; i < paths.Count; i++)
            {
                MapPath p = paths[i];
                if(p.type == type)
                {
                    result = p;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns Vector2.zero when there is no path or no transform. That value cannot be told
        /// apart from a real exit at the world origin.
        /// </summary>
        public Vector2 GetFirstPathAndExitWorldPos(MapPathType type, LanePosition lane)
        {
            Vector2 exitResult = Vector2.zero;
            MapPath path = GetFirstPathOfType(type);
            if(path != null && transform != null)
            {
                exitResult = transform.TransformPoint(path.GetLaneExit(lane));
            }
            return exitResult;
        }
        public Vector2 GetFirstPathAndEntryWorldPos(MapPathType type, LanePosition lane)
        {
            Vector2 entryResult = Vector2.zero;
            MapPath path = GetFirstPathOfType(type);
            if (path != null && transform != null)
            {
                entryResult = transform.TransformPoint(path.GetLaneEntry(lane));                
            }            
            return entryResult;
        }
        //aster pathfinding creation
        public void BuildPathFindingGrid()
        {
            // The grid covers the world bounds size but starts at transform.position rather than
            // the bounds minimum.
            ASTARSettings an = Game.Def.astarSettings;            
            gridWorldSize = new Vector2(TilemapWorldBounds.size.x, TilemapWorldBounds.size.y);

            string nameOfPath = "[MapSection] ==> " + transform.name + " BuildPathFindGrid: ";

            using (Bench.Begin(nameOfPath, true))
            {
                
                // Sizes are rounded to whole nodes. Bounds 20×12 with a node diameter of 0.5 give
                // a 40×24 grid, which is 960 nodes as reported by MaxSize.
                gridSizeX = Mathf.RoundToInt(gridWorldSize.x / an.nodeDiameter);
                gridSizeY = Mathf.RoundToInt(gridWorldSize.y / an.nodeDiameter);
                grid = new Node[gridSizeX, gridSizeY];
                var touching = Game.genericCollisions;
                for (int i = 0; i < gridSizeX; i++)
                {
                    for (int j = 0; j < gridSizeY; j++)
                    {
                        Vector3 worldPoint = transform.position + Vector3.right * (i * an.nodeDiameter + an.nodeRadius) + Vector3.up * (j * an.nodeDiameter + an.nodeRadius);
                        Vector3 worldPointAugmented = new Vector3(worldPoint.x, worldPoint.y, worldPoint.z);

                        // A node is walkable only if a circle of node radius plus padding touches
                        // nothing on the unwalkable mask. The shared Game.genericCollisions buffer
                        // avoids allocation, and only whether the count is zero matters.
                        int count = Physics2D.OverlapCircleNonAlloc(worldPointAugmented, an.nodeRadius + an.nodePadding, touching, an.unwalkableMask);
                        grid[i, j] = new Node(count == 0, worldPoint, i, j);
                    }
                }
            }
        }

        public int MaxSize
        {
            get
            {
                return gridSizeX * gridSizeY;
            }
        }

        //world pos from node X and Y
        public Vector3 GetNodeWorldPos(Node node)
        {
            // Rebuilds the node centre from its grid indices using MasterGrid.AStarNodeRadius as
            // the half-cell offset. It returns Vector3.zero without a transform.
            ASTARSettings an = Game.Def.astarSettings;            
            if(transform != null)
            {
                return transform.position + Vector3.right * (node.gridX * an.nodeDiameter + MasterGrid.AStarNodeRadius) + Vector3.up * (node.gridY * an.nodeDiameter + MasterGrid.AStarNodeRadius);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Requires BuildPathFindingGrid to have run. The offset from the section origin is divided
        /// by the node diameter and truncated, then clamped. With origin (10,0), diameter 0.5 and
        /// point (13.2,-1), x = 6 and y = -2, which clamps to 0. Points outside the grid therefore
        /// map to edge nodes.
        /// </summary>
        public Node NodeFromWorldPoint(Vector3 worldPos)
        {
            if (transform != null)
            {
                ASTARSettings an = Game.Def.astarSettings;
                int x = (int)((worldPos.x - transform.position.x) / an.nodeDiameter);
                int y = (int)((worldPos.y - transform.position.y) / an.nodeDiameter);

                x = Mathf.Clamp(x, 0, gridSizeX - 1);
                y = Mathf.Clamp(y, 0, gridSizeY - 1);
                return grid[x, y];
            }
            return grid[0,0];    
        }
        public void NodesFromWorldPoint(Vector3 worldPosCenter, Vector2 boxSize, List<Node> touchingNodes)
        {
            ASTARSettings an = Game.Def.astarSettings;
            if(touchingNodes == null)
            {
                touchingNodes = new List<Node>();
            }
            // Doubling makes the sample count even on both axes. A box 2 wide with diameter 1
            // gives 4 samples spaced 0.25 apart.
            int gridsizeX = Mathf.Max(1, Mathf.RoundToInt(boxSize.x / an.nodeDiameter)) * 2;
            int gridsizeY = Mathf.Max(1, Mathf.RoundToInt(boxSize.y / an.nodeDiameter)) * 2;                                              

            float stepX = boxSize.x / gridsizeX / 2.0f;
            float stepY = boxSize.y / gridsizeY / 2.0f;

            // For that example, the first sample sits at centre − 0.375, and the rest fall at
            // −0.125, 0.125 and 0.375 from the centre.
            float cachedX = (gridsizeX % 2 == 0) ? (worldPosCenter.x - ((int)(gridsizeX / 2) * stepX)) + stepX / 2.0f : worldPosCenter.x - ((int)(gridsizeX / 2) * stepX);
            float stepX_editable = cachedX;


            float cachedY = (gridsizeY % 2 == 0) ? (worldPosCenter.y - ((int)(gridsizeY / 2) * stepY)) + stepY / 2.0f : worldPosCenter.y - ((int)(gridsizeY / 2) * stepY);
            // Each sample maps to a node the same way as NodeFromWorldPoint, with clamping, so one
            // node can be appended several times. Nothing is removed, so results add to whatever
            // the list already holds.
            for (int i = 0; i < gridsizeY; i++)
            {
                for (int j = 0; j < gridsizeX; j++)
                {
                    int x = (int)((stepX_editable - transform.position.x) / an.nodeDiameter);
                    int y = (int)((cachedY - transform.position.y) / an.nodeDiameter);                    
                    x = Mathf.Clamp(x, 0, gridSizeX - 1);
                    y = Mathf.Clamp(y, 0, gridSizeY - 1);
                    stepX_editable += stepX;

                    touchingNodes.Add(grid[x, y]);
                }
                stepX_editable = cachedX;
                cachedY += stepY;
            }           

        }    
    }

    [System.Serializable]
    public class AreaSignDef {
        public AreaSignType type;

        public Vector2 positionOffset;
        public float stepOnRadius = 0.5f;
        public bool clickable;

        [Header("Visual")]
        public float sortOrderOffset;
        public Sprite normalPalette;
        public int palleteVariation;
        public TinyAnimationClip activeClip;
    }

    [CreateAssetMenu(fileName = "AreaSignDefs", menuName = "DQ2/Defs/AreaSignDefs")]
    public class AreaSignDefs : ScriptableObject {
        /// <summary>
        /// Static lookup shared by every instance, filled by OnEnable from the data array.
        /// </summary>
        public static Dictionary<AreaSignType, AreaSignDef> defs;

        public AreaSign areaSignPrefab;
        public float signStoppingDistance = 0.0f;
        public AreaSignDef[] data;

        /// <summary>
        /// Rebuilds the lookup from the game's definition asset when it is null or empty. An
        /// unknown type returns null.
        /// </summary>
        public static AreaSignDef GetDef(AreaSignType type)
        {
            if(defs.IsNullOrEmpty())
            {
                Game.Def.areaSignDefs.OnEnable();
            }
            AreaSignDef def = null;
            defs.TryGetValue(type, out def);
            return def;
        }

        /// <summary>
        /// When types repeat, the first entry is kept and later ones are skipped. An empty or
        /// missing data array leaves any earlier dictionary in place.
        /// </summary>
        void OnEnable()
        {
            if (data != null && data.Length > 0)
            {
                defs = new Dictionary<AreaSignType, AreaSignDef>(new AreaSignTypeComparer());
                for (int i = 0; i < data.Length; i++)
                {
                    AreaSignDef def = data[i];
                    AreaSignDef existingDef;
                    if (!defs.TryGetValue(def.type, out existingDef))
                    {
                        defs.Add(def.type, def);
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class LootItemChance : System.ICloneable
    {
        public bool useSpecificItem = false;
        public LootItemSpecificType specificType;
        public int specificCount;
        public int specificId;
        public LootItemTypes type;
        public int weight;
        public int count = 1;
        public LootItemChance()
        {

        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. All fields here are values or enums, so the copy
        /// is independent.
        /// </summary>
        public LootItemChance CloneIt()
        {
            return this.Clone() as LootItemChance;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class SpawnableBattleEffect : System.ICloneable
    {
        public BattleEffectType type;
        public bool playerLevel;
        public int level;        
        public Vector2 positionOffset;
        public SpawnableBattleEffect()
        {
            
        }

        /// <summary>
        /// Shallow copy; the Vector2 offset is a struct and is copied by value.
        /// </summary>
        public SpawnableBattleEffect CloneIt()
        {
            return this.Clone() as SpawnableBattleEffect;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class SpawnableGenEffect : System.ICloneable
    {
        public GenEffectType type;        
        public Vector2 positionOffset;
        public SpawnableGenEffect()
        {

        }

        /// <summary>
        /// Shallow copy; both fields are value types.
        /// </summary>
        public SpawnableGenEffect CloneIt()
        {
            return this.Clone() as SpawnableGenEffect;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class SpawnableObstacle : System.ICloneable
    {
        public ObstacleType type;
        public Vector2 positionOffset;

        public SpawnableObstacle()
        {

        }

        /// <summary>
        /// Creates one obstacle per entry, each at the spawn position plus that entry's offset.
        /// </summary>
        public static void SpawnInObstacles(List<SpawnableObstacle> list, Vector2 spawnPos)
        {
            list.RunFuncOnAll(x => {
                Game.CreateObstacle(spawnPos.AddXY(x.positionOffset.x, x.positionOffset.y), x.type);
            });
        }

        /// <summary>
        /// Shallow copy; the type and offset are copied by value.
        /// </summary>
        public SpawnableObstacle CloneIt()
        {
            return this.Clone() as SpawnableObstacle;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class SpawnableStatusEffect : System.ICloneable
    {
        public StatusEffectType type = StatusEffectType.None;
        public bool usePlayerLevel;
        public int level;
        public int duration;
        public bool infiniteDuration;
        public SpawnableStatusEffect()
        {

        }

        /// <summary>
        /// Does nothing for the None type. The level comes from the player or the stored value. A
        /// cooldown is set only for a positive duration, and the infinite flag is copied onto the
        /// effect before it is added.
        /// </summary>
        public void ApplyToPlayer(Player player, object source)
        {
            if(type != StatusEffectType.None)
            {
                StatusEffect newStatusEffect = new StatusEffect(type, source, usePlayerLevel ? player.GetLevel() : level, false);
                if(duration > 0)
                {
                    newStatusEffect.SetCooldown(duration);
                }

                newStatusEffect.indefiniteDuration = infiniteDuration;

                player.AddStatusEffect(newStatusEffect);
            }            
        }

        /// <summary>
        /// Shallow copy of the effect settings, so editing the copy leaves the original unchanged.
        /// </summary>
        public SpawnableStatusEffect CloneIt()
        {
            return this.Clone() as SpawnableStatusEffect;
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

}
