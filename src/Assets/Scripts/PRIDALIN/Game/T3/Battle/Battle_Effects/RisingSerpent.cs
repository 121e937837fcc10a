/*
 * Sends up to two underground serpents from beside the player toward the closest on-screen
 * monsters, each ending in a burst that damages monsters around its target. The constructor picks
 * the targets and starts SerpentStrikeCR. That coroutine launches one MovingUndergroundSnakeCR per
 * target and marks the effect dead after the cast time, while the serpents keep running on their
 * own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class RisingSerpent : BattleEffect
    {
        public RisingSerpent(Player playerSource, int level, Vector3 position, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectEarthSpike)
        {
            var monsters = ActorFactory.GetOnScreenMonstersClosestToPlayer(Game.player.transform.position);
            // The closest monster gets the left-side serpent with screen shake and the second
            // closest gets the right-side one; with no monsters the effect dies at once.
            if (monsters.Count > 1)
                Game.StartCR(SerpentStrikeCR(Game.Def.battleEffectDefs.risingSerpentData, monsters[0].Key, monsters[1].Key));
            else if (monsters.Count > 0)
                Game.StartCR(SerpentStrikeCR(Game.Def.battleEffectDefs.risingSerpentData, monsters[0].Key));
            else
                dead = true;
        }

        IEnumerator SerpentStrikeCR(RisingSerpentData data, Monster monster1 = null, Monster monster2 = null)
        {
            var spawnPosRight = Game.player.transform.position.AddOffset(data.spikeSpawnPos);
            var spawnPosLeft = Game.player.transform.position.AddOffset(data.spikeSpawnPos.FlipX());
            
            if(monster1 != null)
                Game.StartCR(MovingUndergroundSnakeCR(monster1, data, spawnPosLeft, screenShake: true));

            if(monster2 != null)
                Game.StartCR(MovingUndergroundSnakeCR(monster2, data, spawnPosRight));

            // dead is set once this wait ends, whether or not the serpents have reached their
            // targets.
            yield return new WaitUntil(data.spikeStrikeCastTime, Game.NotPaused);
            dead = true;
        }
        

        IEnumerator MovingUndergroundSnakeCR(Monster monster, RisingSerpentData data, Vector2 startPos, bool screenShake = false)
        {
            var curPos = startPos;
            var lastEffectPos = curPos;
            var lastRockPos = curPos;
            var totalDistance = Vector2.Distance(curPos, monster.Position);
            // The loop ends when the serpent is within 0.01 units of its target point or the
            // monster dies. In the second case the burst still happens at the serpent's last
            // position.
            while(totalDistance > .01f && monster.IsAlive())
            {
                if(Game.NotPaused())
                {
                    // Moves only on unpaused frames, at spikeMoveSpeed units per second, toward
                    // the monster's current position plus gotoOffset, so the serpent follows a
                    // moving target.
                    var moveDistance = Game.dt * data.spikeMoveSpeed;
                    curPos = Vector2.MoveTowards(curPos, monster.Position.AddOffset(data.gotoOffset), moveDistance);
                    totalDistance = Vector2.Distance(curPos, monster.Position.AddOffset(data.gotoOffset));
                    var curEffectDist = Vector2.Distance(curPos, lastEffectPos);
                    var curRockDist = Vector2.Distance(curPos, lastRockPos);
                    // Once the serpent is close enough, the monster is flagged positionContrained;
                    // Burst clears the flag.
                    if(totalDistance < data.constrainMonsterDist)
                    {
                        monster.positionContrained = true;
                    }
                    // Rock effects and pebble and dust effects are spaced by distance travelled,
                    // not by time.
                    if(curRockDist > data.spikeRockDist)
                    {
                        Game.CreateGenEffect(curPos.RandomXYOffset(data.spikeRockSpawnOffset), GenEffectType.UndergroundSnake);
                        lastRockPos = curPos;
                    }
                    if(curEffectDist > data.spikeEffectDist)
                    {
                        Game.CreateRandomPebble(curPos, UnityEngine.Random.Range(1,2));
                        Game.CreateLargeDustParticles(UnityEngine.Random.Range(1,2), curPos, curPos.AddY(-1));
                        if(screenShake){
                            CameraController.TinyScreenShake();
                        }
                        lastEffectPos = curPos;
                    }

                }
                yield return null;
            }
            
            var burstPos = curPos.AddOffset(data.spikeBurstPos);
            Game.CreateGenEffect(burstPos, GenEffectType.SnakeBurstBG);
            yield return new WaitUntil(data.spikeBurstWait, Game.NotPaused);
            var SnakeBurst = Game.CreateGenEffect(burstPos, GenEffectType.SnakeBurstFG);
            
            // Runs after spikeDamageWait: it releases the monster's flag and damages everything
            // within radius 1 of the burst using level-scaled damage.
            void Burst()
            {
                monster.positionContrained = false; 
                Game.DamageMonstersInRadius(burstPos, data.spikeDamage.GetGrowthClone(level), 1);
            }
            
            Game.DelayedFunction(Burst, data.spikeDamageWait);
        }
    }
}
