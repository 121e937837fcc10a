/*
 * Runs one helper's trip: it walks from a home point to a target, throws an item at the current
 * boss, then walks back and removes itself. Init must run first; it stores the data, the boss and
 * both points, and it spawns the helper effect. SequenceCR then drives the trip. Tick must run
 * every frame, which TickList does, so that a click or a projectile hit during the walk can set
 * the interupted flag that SequenceCR checks. Kill sets dead, and UpdateAliveList uses that flag
 * to prune finished helpers from a list.
 */
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using CALNEVEL;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
    public class BossHelper
    {
        public BossHelperData currentData;

        public GenEffect helper;
        public GenEffect spawnedItem;

        public BossHandler currentBoss;

        public Vector3 homePos;
        public Vector3 target;
        public bool walkingLeft;

        public bool dead;
        public bool interupted;

        public void Init(BossHelperData data, Vector3 from, Vector3 to)
        {
            this.currentData = data;

            this.currentBoss = Game.currentBoss;

            this.homePos = from;
            this.target = to;

            dead = false;
            interupted = false;

            this.helper = Game.CreateGenEffect(from, GenEffectType.GoblinHelper);
            this.helper.Sprite_TinyAnimator.ClearClips();
            this.helper.Sprite_TinyAnimator.AddClipsIfNotNull(BossHelperData.anims, data.walkWithItem, data.toss, data.walkEmpty);

            // The helper faces left when the target lies left of home, and the item and the return
            // walk use this facing too.
            this.walkingLeft = to.x < from.x;

            PlayAnimation("walk", walkingLeft);
        }

        private float GetDistanceBasedWalkTime(Vector2 from, Vector2 to)
        {
            // The walk time grows in a straight line with distance. For example, moveSpeed 0.5
            // over 4 units gives a move lasting 2.
            return currentData.moveSpeed * Vector2.Distance(from, to);
        }

        public IEnumerator SequenceCR()
        {
            float walkTime = GetDistanceBasedWalkTime(helper.transform.Pos2(), target);
            // The last lambda hands Move a live reading of interupted, which Tick can set during
            // the walk.
            yield return Coroutines.Move(helper.transform, homePos, target, walkTime, Game.Def.curves.fastToSlow, false, 0f, null, () => interupted, true);

            if (interupted == false)
            {
                bool onThrowPathFinished = false;
                // This runs on the toss clip's action frame. It clears itself at the end, so one
                // toss spawns only one item.
                helper.onActionTinyAnimationClip = () =>
                {
                    Vector3 start = helper.transform.position.AddOffset(currentData.itemSpawnOffset);
                    Vector2 end = currentBoss.transform.position.AddOffset(currentData.itemLandOffset);
                    // Bombs ignore itemLandOffset and land half a unit above the boss's position.
                    if (currentData.item == GenEffectType.Bomb)
                    {
                        end = currentBoss.transform.position.ModY(.5f);
                    }
                    // Raising the midpoint by 2 units makes the Bezier control point give the
                    // throw an upward arc.
                    Vector2 controlPoint = start.MidPoint(end).ModY(2);
                    CreateSpawnedItem(start, end, controlPoint);
                    spawnedItem.bezierPathFollow.onBezierPathFinished = () =>
                    {
                        // Setting this flag releases the wait loop below, so the return walk
                        // starts only after the item has landed.
                        onThrowPathFinished = true;
                        // Get rid of food items.
                        if (currentData.item == GenEffectType.Grapes || currentData.item == GenEffectType.Ham)
                        {
                            spawnedItem.Kill();

                            if (currentBoss is GoblinQueenBoss)
                            {
                                GoblinQueenBoss queen = currentBoss as GoblinQueenBoss;
                                queen.EatFood();
                            }
                        }
                        else if (currentData.item == GenEffectType.Bomb)
                        {
                            if (currentBoss is GoblinQueenBoss)
                            {
                                GoblinQueenBoss queen = currentBoss as GoblinQueenBoss;
                                queen.BumpBomb(spawnedItem);
                            }
                        }
                        // Clearing the reference means the final Kill won't destroy an item that
                        // has landed, such as a bomb passed to the queen.
                        spawnedItem = null;
                    };
                    helper.onActionTinyAnimationClip = null;
                };
                PlayAnimation("toss", walkingLeft);

                // This polls once per frame until the thrown item finishes its path.
                while (!onThrowPathFinished)
                {
                    yield return null;
                }
            }
            else // IF interrupted
            {
                // An interrupted helper drops its item near its own position instead of throwing
                // it at the boss.
                Vector3 groundPos = helper.transform.position.ModY(1.5f);
                Vector2 toss = groundPos.RandX(2);
                Vector2 controlPoint = groundPos.MidPoint(toss).ModY(1);
                CreateSpawnedItem(groundPos, toss, controlPoint);

                // Only a bomb gets a landing handler here; it explodes and damages monsters within
                // a fixed 2-unit radius using the boss's damage data. Any other item stays in
                // spawnedItem, so the Kill at the end of the sequence destroys it.
                if (currentData.item == GenEffectType.Bomb)
                {
                    spawnedItem.bezierPathFollow.onBezierPathFinished = () =>
                    {
                        EffectManager.PlayEffect(EffectType.BombExplosion, spawnedItem.transform.position);
                        DamageData damageData = Game.currentBoss.GetDamageData();
                        damageData.minimumRadius = 2f;
                        damageData.maximumRadius = 2f;
                        Game.DamageMonstersInRadius(spawnedItem.transform.position, damageData);
                        spawnedItem.Kill();
                        spawnedItem = null;
                    };
                }
            }

            PlayAnimation("walkEmpty", !walkingLeft);
            // The return walk is 1.5 times quicker. For example, a distance that took 3 on the way
            // out takes 2 on the way back.
            float newWalkTime = GetDistanceBasedWalkTime(helper.transform.Pos2(), homePos) / 1.5f;
            yield return Coroutines.Move(helper.transform, helper.transform.position, homePos, newWalkTime, Game.Def.curves.fastToSlow);
            Kill();
            yield break;
        }

        private void CreateSpawnedItem(Vector3 start, Vector3 end, Vector3 cp)
        {
            spawnedItem = Game.CreateGenEffect(start, currentData.item);
            // The item is flipped the same way as the helper, so it faces the direction of the
            // throw.
            spawnedItem.Sprite_TinyAnimator.flipX = walkingLeft;
            spawnedItem.Sprite_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(DQ2SortingLayers.Default);
            spawnedItem.bezierPathFollow.SetFollowBezier(
                    new BezierPathData
                    {
                        transform = spawnedItem.GenEffect_T,
                        startPosition = spawnedItem.GenEffect_T.position.Pos2(),
                        curve = Game.Def.curves.bezierThrow,
                        controlPoint = cp,
                        endPosition = end,
                        speed = Game.Def.trunkDefs.trunkOrbSpeed,
                    }
                );
        }

        public static bool UpdateAliveList(List<BossHelper> aliveList)
        {
            bool hasActive = false;

            // The loop runs backwards, so RemoveAt never shifts an element that hasn't been
            // visited yet.
            for (int i = aliveList.Count - 1; i > -1; i--)
            {
                BossHelper help = aliveList[i];
                if (help.dead)
                {
                    aliveList.RemoveAt(i);
                }
                else
                {
                    hasActive = true;
                }
            }
            // This is true when at least one helper is still alive after dead ones are pruned; an
            // empty list gives false.
            return hasActive;
        }

        public static void TickList(List<BossHelper> helperList)
        {
            // Tick Helpers
            for (int i = helperList.Count - 1; i > -1; i--)
            {
                BossHelper help = helperList[i];
                help.Tick();
                // A helper is killed and removed once the boss is gone or has no HP left, once its
                // effect is dead, or once its sprite leaves the camera view.
                if (
                    Game.currentBoss == null ||
                    Game.currentBoss.monster.CurHP <= 0 ||
                    help.helper.dead ||
                    help.helper.Sprite_SpriteRenderer.WithinCamBounds() == false)
                {
                    help.Kill();
                    helperList.RemoveAt(i);
                }
            }
        }

        public void Tick()
        {
            // Interruption is checked only while the outbound "walk" clip plays, so clicks or hits
            // during the toss or the return do nothing.
            if (helper.Sprite_TinyAnimator.CurrentAnimationKey == "walk")
            {
                // If clicked on or projectile hit, cancel action.
                if (PlayerClickedCheck() || OnProjectileHit())
                {
                    if (!interupted)
                    {
                        interupted = true;
                    }
                }
            }
        }

        public void Kill()
        {
            helper.Kill();
            if (spawnedItem != null)
            {
                spawnedItem.Kill();
            }
            dead = true;
        }

        private void PlayAnimation(string animName, bool flipX)
        {
            if (!helper.Sprite_TinyAnimator.PlayAnimationName(animName, out var _, flipOnX: flipX))
            {
            }
        }

        public bool OnProjectileHit()
        {
            var hits = Game.ActivePlayerProjectilesHit(helper.transform.position.AddOffset(currentData.colliderOffset), currentData.colliderRadius);
            return hits.Count > 0;
        }

        public bool PlayerClickedCheck()
        {
            // Clicks and projectiles are tested against the same circle: the helper position plus
            // colliderOffset, with radius colliderRadius.
            return Game.ClickingWithinRadius(helper.transform.position.AddOffset(currentData.colliderOffset), currentData.colliderRadius);
        }
    }
}
