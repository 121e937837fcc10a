/*
 * Builds and drives one object placed in a cutscene. Spawn creates the GameObject, or a display
 * player for the Dash type, then sets up its renderers from the definition type. It also groups
 * all keyframes by act and records when each act's frames finish. ActChange must run before Tick,
 * because it selects the act's frame list and snaps to the first blocking frame. Tick then fires
 * due keyframes, advances trails and refreshes sort order, while ForceEndAct skips to each kind's
 * final state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALNEVEL.Utils;
using GameObjects = CALNEVEL.Utils.GameObjects;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class CutSceneObject : MonoBehaviour
    {
        /// <summary>
        /// Shared with every keyframe through PerformAction and ForceEnd, so keyframes act on these
        /// cached parts, not on this component.
        /// </summary>
        public CutSceneComponentCache cache = new CutSceneComponentCache();
        /// <summary>
        /// Counted down by Tick and ForceEndAct. When the timer runs out the GameObject is switched
        /// off, unless indefiniteActivation is set.
        /// </summary>
        public float deactivateTime;
        public bool indefiniteActivation;
        /// <summary>
        /// Per act, the end time of the frame that finishes last, filled once in
        /// InitializeKeyFrames.
        /// </summary>
        public Dictionary<int, float> actWrapUpTime = new Dictionary<int, float>();

        /// <summary>
        /// Keyframes grouped by act number. Each list is sorted by start time once setup ends.
        /// </summary>
        private Dictionary<int, List<CutSceneKeyFrame>> _actKeyFrames;
        private int _curAct = -1;
        /// <summary>
        /// Index of the next unfired frame in _curActFrames, reset to 0 on every act change.
        /// </summary>
        private int _curKeyFrame;
        private List<CutSceneKeyFrame> _curActFrames;
        private bool _useGameSortOrder;
        private bool _usePlayerSortOrder;

        /// <summary>
        /// Types whose single SpriteRenderer is depth-sorted each tick.
        /// </summary>
        private static CutSceneObjectType _usesGameSortOrder = CutSceneObjectType.Prop | CutSceneObjectType.NPC | CutSceneObjectType.Monster;

        /// <summary>
        /// Dash reuses a cloned display player, and every other type gets a fresh empty GameObject.
        /// Both get the same "cutscene_&lt;name&gt;_&lt;id&gt;" naming.
        /// </summary>
        public static CutSceneObject Spawn(CutSceneObjectDef definition)
        {
            CutSceneObject instance = null;
            if (definition.type != CutSceneObjectType.Dash)
            {
                var gameObject = new GameObject("cutscene_" + definition.inSceneName + "_" + definition.id.ToString());
                instance = gameObject.AddComponent<CutSceneObject>();
            }
            else
            {
                var displayPlayer = GameObject.Instantiate(Game.Def.displayPlayer) as DisplayPlayer;
                instance = displayPlayer.AddComponent<CutSceneObject>();
                instance.cache.displayPlayer = displayPlayer;
                instance.cache.displayPlayer.transform.name = "cutscene_" + definition.inSceneName + "_" + definition.id.ToString();
                // Init runs before DecorateObject, which looks up the player's body, armor and
                // other child parts by name.
                instance.cache.displayPlayer.Init();
            }

            // Decoration must come first, because trail emitters created during keyframe setup are
            // added to the cache filled here.
            instance.DecorateObject(definition);

            instance.InitializeKeyFrames(definition);
            // A spawned object starts switched off.
            instance.SetActive(false);

            return instance;
        }

        /// <summary>
        /// Example: with levelIsOffset, player level 10 and monsterLevel 2 give 12. A loopCount of
        /// 1 with an increment of 5 then raises it to 17.
        /// </summary>
        public Monster ConvertToActorMonster()
        {
            int level = cache.cutsceneObjectDef.levelIsOffset ? Game.player.GetLevel() + cache.cutsceneObjectDef.monsterLevel : cache.cutsceneObjectDef.monsterLevel;
            level += Game.currentStats.loopCount * Game.Def.loopMonsterLevelIncrement;

            // With spawnUsingOrigin, the monster def's origin offset is added to this object's
            // position.
            var position = cache.cutsceneObjectDef.spawnUsingOrigin ? cache.transform.position + (Vector3)cache.monsterDef.offsets.originOffset : cache.transform.position;

            Monster monster = Game.SpawnEnemy(cache.monsterDef, position, level, Game.player.currentArea.id, null, true, false);

            monster.disableRewards = !cache.cutsceneObjectDef.enableRewards;

            return monster;
        }

        private void DecorateObject(CutSceneObjectDef definition)
        {
            cache.transform = base.transform;
            cache.gameobject = cache.transform.gameObject;
            cache.cutsceneObjectDef = definition;
            cache.cutsceneObject = this;

            // True when every flag of the type lies within Prop, NPC or Monster, so Camera, UIProp
            // and Dash take other sorting paths.
            _useGameSortOrder = (definition.type & _usesGameSortOrder) == definition.type;

            // Distinguish / separate the logic necessary for each type of object we're placing into the cutscene.
            switch (definition.type)
            {
                case CutSceneObjectType.Dash:
                    CacheDisplayPlayerParts();
                    break;
                case CutSceneObjectType.Camera:
                    // Camera gets no renderer, only a parent. It is neither depth-sorted nor
                    // animated here.
                    cache.transform.parent = CutScene.cutSceneWorldContainer;
                    break;
                case CutSceneObjectType.NPC:
                    // NPCs and props use a palette material only when their def has a palette
                    // sprite. In both branches a tinyAnimator exists for the clip setup that
                    // follows.
                    cache.npcDef = Game.Def.cutSceneData.GetNPCDef(definition.character);
                    if (cache.npcDef.paletteSprite != null)
                    {
                        AddPalettizedSprite();
                        cache.paletteRenderer.paletteSprite = cache.npcDef.paletteSprite;
                        cache.paletteRenderer.variation = cache.npcDef.paletteVariation;
                        cache.paletteRenderer.ApplyAllMaterialProperties();
                    }
                    else
                    {
                        AddSpriteRenderer();
                    }

                    cache.npcDef.SetTinyAnimatorClips(cache.tinyAnimator);

                    cache.transform.parent = CutScene.cutSceneWorldContainer;
                    break;
                case CutSceneObjectType.Monster:
                    // Monsters always use the palettized path, so their def must supply a
                    // paletteSprite.
                    cache.monsterDef = Game.Def.MonsterDefs.GetDefOfId(definition.monsterId);

                    AddPalettizedSprite();
                    cache.paletteRenderer.paletteSprite = cache.monsterDef.paletteSprite;
                    cache.paletteRenderer.variation = cache.monsterDef.paletteVariation;
                    cache.paletteRenderer.ApplyAllMaterialProperties();
                    MonsterAnimations animations = cache.monsterDef.GetAnims();
                    animations.SetMonsterAnimationClips(cache.tinyAnimator);

                    cache.transform.parent = CutScene.cutSceneWorldContainer;
                    break;
                case CutSceneObjectType.Prop:
                    cache.propDef = Game.Def.cutSceneData.GetPropDef(definition.propDefId);

                    if (cache.propDef.paletteSprite != null)
                    {
                        AddPalettizedSprite();
                        cache.paletteRenderer.paletteSprite = cache.propDef.paletteSprite;
                        cache.paletteRenderer.variation = cache.propDef.paletteVariation;
                        cache.paletteRenderer.ApplyAllMaterialProperties();
                    }
                    else
                    {
                        AddSpriteRenderer();
                    }

                    // Only props get a ground shadow here.
                    AddShadow(cache.propDef.shadow);

                    cache.propDef.SetTinyAnimatorClips(cache.tinyAnimator);
                    cache.transform.parent = CutScene.cutSceneWorldContainer;
                    break;
                case CutSceneObjectType.UIProp:
                    cache.uiPropDef = Game.Def.cutSceneData.GetUIPropDef(definition.uiPropDefId);

                    AddUISprite();

                    // UI props are parented under the cutscene panel and moved to the UI root's
                    // layer, so the UI camera draws them instead of the world.
                    cache.transform.parent = CutScene.cutScenePanel_T;
                    cache.transform.localScale = Vector3.one;

                    cache.gameobject.layer = UI.uiRoot.gameObject.layer;
                    cache.uiSprite.gameObject.layer = UI.uiRoot.gameObject.layer;
                    break;
            }

            // This assignment expects a SpriteRenderer from AddSpriteRenderer, which the NPC,
            // Monster and Prop branches always create.
            if (_useGameSortOrder)
            {
                cache.renderer.sortingLayerName = Game.GetSortingLayerName(cache.cutsceneObjectDef.sortingLayer);
            }
        }

        private void CacheDisplayPlayerParts()
        {
            // Expects children named exactly Body, Shadow, Armor, Helmet and Weapon on the display
            // player.
            cache.body_T = cache.transform.Find("Body");
            cache.disShadow_T = cache.transform.Find("Shadow");
            cache.armor_T = cache.transform.Find("Armor");
            cache.helmet_T = cache.transform.Find("Helmet");
            cache.weapon_T = cache.transform.Find("Weapon");

            cache.body_SpriteRenderer = cache.displayPlayer.Body_SpriteRenderer;
            cache.disShadow_SpriteRenderer = cache.displayPlayer.Shadow_SpriteRenderer;
            cache.armor_SpriteRenderer = cache.displayPlayer.Armor_SpriteRenderer;
            cache.helmet_SpriteRenderer = cache.displayPlayer.Helmet_SpriteRenderer;
            cache.weapon_SpriteRenderer = cache.displayPlayer.Weapon_SpriteRenderer;

            // All five parts move to layer 0.
            cache.body_T.gameObject.layer = 0;
            cache.disShadow_T.gameObject.layer = 0;
            cache.armor_T.gameObject.layer = 0;
            cache.helmet_T.gameObject.layer = 0;
            cache.weapon_T.gameObject.layer = 0;

            cache.body_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(cache.cutsceneObjectDef.sortingLayer);
            // The shadow alone goes on the Shadows sorting layer. The other parts use the def's
            // layer.
            cache.disShadow_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(DQ2SortingLayers.Shadows);

            cache.armor_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(cache.cutsceneObjectDef.sortingLayer);
            cache.helmet_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(cache.cutsceneObjectDef.sortingLayer);
            cache.weapon_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(cache.cutsceneObjectDef.sortingLayer);

            // Makes Tick sort the four body parts separately instead of using the single-renderer
            // path.
            _usePlayerSortOrder = true;
            cache.transform.parent = CutScene.cutSceneWorldContainer;
            cache.displayPlayer.SetDisplayData(PlayerManager.displayData, "Idle", 1f, false, true);
        }

        private void AddUISprite()
        {
            bool addLegacy = false;
            bool addUIAnimator = false;

            // An animator component is added only for the kinds of UI animation the prop's def
            // lists: legacy, newer, or both.
            cache.spriteTransform = GameObjects.Create("UISprite", base.transform);
            cache.uiSprite = cache.spriteTransform.AddComponent<UISprite>();
            cache.uiWidget = cache.spriteTransform.GetComponent<UIWidget>();

            if (cache.uiPropDef.animations.Length > 0.0f)
            {
                for (int i = 0; i < cache.uiPropDef.animations.Length; i++)
                {
                    if (cache.uiPropDef.animations[i].uiAnimator == UIAnimator.Legacy)
                    {
                        addLegacy = true;
                    }
                    else
                    {
                        addUIAnimator = true;
                    }
                }

                if (addUIAnimator)
                {
                    cache.uiTinyAnimator = cache.spriteTransform.AddComponent<UITinyAnimator>();
                }

                if (addLegacy)
                {
                    cache.legacyUIAnimator = cache.spriteTransform.AddComponent<TinyUIAnim>();
                }

                // The animations are assigned only to the newer UITinyAnimator.
                cache.uiPropDef.SetAnimations(cache.uiTinyAnimator);
            }

            cache.uiSprite.atlas = cache.uiPropDef.atlas;
            cache.uiSprite.spriteName = cache.uiPropDef.initialSprite;

            cache.uiWidget.width = cache.uiPropDef.width;
            cache.uiWidget.height = cache.uiPropDef.height;

            // For UI props, the def's sortOrder becomes widget depth rather than a sprite sorting
            // order.
            cache.uiWidget.depth = cache.cutsceneObjectDef.sortOrder;
        }

        private void AddShadow(ActorShadowType size)
        {
            if (size == ActorShadowType.None)
            {
                return;
            }

            // The shadow is placed at the object's origin, under this transform.
            cache.shadowTransform = ActorShadows.GetShadow(size, Vector3.zero, cache.transform).transform;
        }

        private void AddSpriteRenderer()
        {
            // The renderer lives on a child named "Sprite", so tinting or flipping it leaves the
            // root transform alone.
            cache.spriteTransform = GameObjects.Create("Sprite", base.transform);

            cache.renderer = cache.spriteTransform.AddComponent<SpriteRenderer>();
            cache.tinyAnimator = cache.spriteTransform.AddComponent<TinyAnimator>();
        }

        private void AddPalettizedSprite()
        {
            AddSpriteRenderer();

            cache.paletteRenderer = cache.renderer.gameObject.AddComponent<PaletteRenderer>();
            // Shares one cached palettized material. Per-object palette data comes from the
            // PaletteRenderer.
            cache.renderer.sharedMaterial = MaterialCache.PaletizedMaterial;
        }

        /// <summary>
        /// Blocking frames are grouped and sorted per act before the other kinds are appended. In
        /// each act list they therefore come first, in time order, until the final re-sort.
        /// </summary>
        private void InitializeKeyFrames(CutSceneObjectDef definition)
        {
            _actKeyFrames = new Dictionary<int, List<CutSceneKeyFrame>>();

            var blockingKeyFrames = new Dictionary<int, List<BlockingFrame>>();

            for (int i = 0; i < definition.blocking.Count; i++)
            {
                int layer = definition.blocking[i].act;
                List<BlockingFrame> frames;
                if (blockingKeyFrames.TryGetValue(layer, out frames))
                {
                    frames.Add(definition.blocking[i]);
                }
                else
                {
                    frames = new List<BlockingFrame>();
                    frames.Add(definition.blocking[i]);
                    blockingKeyFrames.Add(layer, frames);
                }
            }

            for (int i = 0; i < blockingKeyFrames.Count; i++)
            {
                blockingKeyFrames.ElementAt(i).Value.Sort(CutScene.SortKeyFrames);
            }

            for (int i = 0; i < blockingKeyFrames.Count; i++)
            {
                for (int j = 0; j < blockingKeyFrames.ElementAt(i).Value.Count; j++)
                {
                    AddKeyFrameToAct(blockingKeyFrames.ElementAt(i).Value[j]);
                }
            }

            // These kinds are appended in definition order. Their position is fixed by the sort at
            // the end.
            AddKeyFramesToAct(definition.activations);
            AddKeyFramesToAct(definition.animations);
            AddKeyFramesToAct(definition.fades);
            AddKeyFramesToAct(definition.shakes);
            AddKeyFramesToAct(definition.tints);

            // Each trail gets its own inactive emitter under this object. trailId records the
            // emitter's index in cache.trailEmitters for the keyframe to use.
            for (int i = 0; i < definition.trails.Count; i++)
            {
                var trailObject = new GameObject("trailEmitter" + i, typeof(TrailEmitter));
                var emitter = trailObject.GetComponent<TrailEmitter>();
                emitter.Init(definition.trails[i].trailData, CutScene.cutScenePanel_T);
                emitter.transform.parent = base.transform;
                emitter.gameObject.SetActive(false);
                definition.trails[i].trailId = i;
                AddKeyFrameToAct(definition.trails[i]);
                cache.trailEmitters.Add(emitter);
            }

            // Sorted by ending first so the frame placed last supplies the act's wrap-up time. For
            // example, frames ending at 2.0 and 3.5 give 3.5 under ascending order. The list is
            // then sorted again by start, which Tick relies on.
            for (int i = 0; i < _actKeyFrames.Count; i++)
            {
                var kvp = _actKeyFrames.ElementAt(i);
                kvp.Value.Sort(CutScene.SortKeyFramesEnding);
                actWrapUpTime.Add(kvp.Key, kvp.Value.LastElement().EndTime());
                kvp.Value.Sort(CutScene.SortKeyFrames);
            }
        }

        private void AddKeyFramesToAct<T>(List<T> keyFrames) where T : CutSceneKeyFrame
        {
            for (int i = 0; i < keyFrames.Count; i++)
            {
                AddKeyFrameToAct(keyFrames[i]);
            }
        }

        /// <summary>
        /// Creates the act's list the first time an act number is seen.
        /// </summary>
        private void AddKeyFrameToAct(CutSceneKeyFrame keyFrame)
        {
            int act = keyFrame.act;
            List<CutSceneKeyFrame> keyFrames;
            if (_actKeyFrames.TryGetValue(act, out keyFrames))
            {
                keyFrames.Add(keyFrame);
            }
            else
            {
                keyFrames = new List<CutSceneKeyFrame>();
                keyFrames.Add(keyFrame);
                _actKeyFrames.Add(act, keyFrames);
            }
        }

        /// <summary>
        /// Expects ActChange to have run, since _curActFrames is only set there.
        /// </summary>
        public void Tick(float dt)
        {
            if (!indefiniteActivation && Game.DecrementTimer(ref deactivateTime, dt))
            {
                cache.gameobject.SetActive(false);
            }

            // At most one due keyframe fires per call. If two frames share a time stamp, the
            // second fires on the next tick.
            if (_curKeyFrame < _curActFrames.Count && _curActFrames[_curKeyFrame].timeStamp <= CutScene.actRunningTime)
            {
                _curActFrames[_curKeyFrame].PerformAction(cache);
                _curKeyFrame++;
            }

            // Only active emitters advance, so a trail keyframe switching an emitter on starts it
            // moving.
            for (int i = 0; i < cache.trailEmitters.Count; i++)
            {
                if (cache.trailEmitters[i].isActiveAndEnabled)
                {
                    cache.trailEmitters[i].Tick(dt);
                }
            }

            if (_useGameSortOrder)
            {
                cache.renderer.sortingOrder = Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
            }
            else if (_usePlayerSortOrder)
            {
                // With a base order of 100, this gives body 101, armor 102, helmet 103 and weapon
                // 98, so the weapon draws behind the body.
                cache.body_SpriteRenderer.sortingOrder = 1 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.armor_SpriteRenderer.sortingOrder = 2 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.helmet_SpriteRenderer.sortingOrder = 3 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.weapon_SpriteRenderer.sortingOrder = -2 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
            }
        }

        /// <summary>
        /// Called with the act's remaining time. It spends the deactivation timer, stops every
        /// trail, then applies the final state of each frame kind still pending.
        /// </summary>
        public void ForceEndAct(float timeRemaining)
        {
            if (!indefiniteActivation && Game.DecrementTimer(ref deactivateTime, timeRemaining))
            {
                cache.gameobject.SetActive(false);
            }

            for (int i = 0; i < cache.trailEmitters.Count; i++)
            {
                cache.trailEmitters[i].SetActive(false);
            }

            if (_useGameSortOrder)
            {
                cache.renderer.sortingOrder = Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
            }
            else if (_usePlayerSortOrder)
            {
                cache.body_SpriteRenderer.sortingOrder = 1 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.armor_SpriteRenderer.sortingOrder = 2 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.helmet_SpriteRenderer.sortingOrder = 3 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
                cache.weapon_SpriteRenderer.sortingOrder = -2 + Game.GetSortOrderDepending(cache.transform, cache.cutsceneObjectDef.sortOrderYOffset);
            }

            FadeFrame fadeFrame = null;
            BlockingFrame blockingFrame = null;
            TintFrame tintFrame = null;
            AnimationFrame animationFrame = null;

            // Later frames overwrite earlier ones. Of the unfired frames, only the last of each
            // kind is ended, and frames already fired are not revisited.
            for (int i = _curKeyFrame; i < _curActFrames.Count; i++)
            {
                var keyFrame = _curActFrames[i];
                
                switch (keyFrame.KeyFrameType)
                {
                    case CutsceneKeyFrameType.Animation:
                        animationFrame = keyFrame as AnimationFrame;
                        break;
                    case CutsceneKeyFrameType.Blocking:
                        blockingFrame = keyFrame as BlockingFrame;
                        break;
                    case CutsceneKeyFrameType.ColorTint:
                        tintFrame = keyFrame as TintFrame;
                        break;
                    case CutsceneKeyFrameType.Fade:
                        fadeFrame = keyFrame as FadeFrame;
                        break;
                }
            }

            // ForceEnd runs in this order: fade, blocking, tint, animation. Kinds with no pending
            // frame stay null and are skipped.
            List <CutSceneKeyFrame> endingKeyFrames = new List<CutSceneKeyFrame>() { fadeFrame, blockingFrame, tintFrame, animationFrame };

            for (int i = 0; i < endingKeyFrames.Count; i++)
            {
                var keyFrame = endingKeyFrames[i];
                if (keyFrame != null)
                {
                    endingKeyFrames[i].ForceEnd(cache);
                }
            }
        }

        /// <summary>
        /// An act with no frames gets an empty list, so Tick fires nothing for it.
        /// </summary>
        public void ActChange(int actId)
        {
            _curAct = actId;
            _curKeyFrame = 0;

            if (!_actKeyFrames.TryGetValue(_curAct, out _curActFrames))
            {
                _curActFrames = new List<CutSceneKeyFrame>();
            }

            // Snaps to the endpoint of the earliest blocking frame in the act. This sets the
            // starting position before any frame plays.
            for (int i = 0; i < _curActFrames.Count; i++)
            {
                var keyFrame = _curActFrames[i];
                if (keyFrame.KeyFrameType == CutsceneKeyFrameType.Blocking)
                {
                    cache.transform.localPosition = (_curActFrames[i] as BlockingFrame).endPoint;
                    break;
                }
            }

            // A zero-length tick fires any frame already due and refreshes sort order right away.
            Tick(0.0f);
        }
    }

    /// <summary>
    /// Filled by DecorateObject for the object's type. Fields for other types stay unset, so
    /// keyframes must match the object type they target.
    /// </summary>
    public class CutSceneComponentCache
    {
        public Transform transform;

        public SpriteRenderer renderer;
        public PaletteRenderer paletteRenderer;
        public UISprite uiSprite;
        public UIWidget uiWidget;

        public TinyAnimator tinyAnimator;
        public UITinyAnimator uiTinyAnimator;
        public TinyUIAnim legacyUIAnimator;

        public GameObject gameobject;

        public SpriteRenderer shadowRender;
        public Transform shadowTransform;

        public Transform spriteTransform;

        public PropDef propDef;
        public UIPropDef uiPropDef;
        public MonsterDef monsterDef;
        public NPCDef npcDef;

        public CutSceneObjectDef cutsceneObjectDef;
        public CutSceneObject cutsceneObject;

        public List<TrailEmitter> trailEmitters = new List<TrailEmitter>();

        public SpriteRenderer body_SpriteRenderer;
        public SpriteRenderer disShadow_SpriteRenderer;
        public SpriteRenderer armor_SpriteRenderer;
        public SpriteRenderer helmet_SpriteRenderer;
        public SpriteRenderer weapon_SpriteRenderer;

        public Transform body_T;
        public Transform disShadow_T;
        public Transform armor_T;
        public Transform helmet_T;
        public Transform weapon_T;

        public DisplayPlayer displayPlayer;

        /// <summary>
        /// Start values recording the most recent tint and flash colours applied to the object.
        /// </summary>
        public Color lastTintColor = Color.white;
        public Color lastFlashColor = Color.clear;
    }
}
