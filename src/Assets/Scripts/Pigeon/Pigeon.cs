/*
 * Secures the loot collected so far and plays a pigeon leaving with it. Constructing a Pigeon
 * counts every collected entry as secured, sends the gear and chest ids to the server in one sync
 * request, empties the collected list and refreshes the HUD counter. It then starts a coroutine
 * that shows feathers, plays the player's animation, spawns the pigeon at the player's head and
 * flies it off-screen, showing a secured-count label on the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class Pigeon
    {
        public const int ANIM_FRONT = 0;
        public const int ANIM_SIDE = 1;

        /// <summary>
        /// Null until the fly coroutine creates it.
        /// </summary>
        public GenEffect visual;
        public Pigeon()
        {
            List<long> gear = new List<long>();
            List<long> chest = new List<long>();
            List<ILootDrop> allLoot = new List<ILootDrop>();

            GameStats gameStats = Game.currentStats;
            int count = 0;
            for (int i = 0; i < gameStats.collectedLoot.Count; i++)
            {
                ILootDrop lootDrop = gameStats.collectedLoot[i];
                allLoot.Add(lootDrop);
                // Every entry counts toward numSecuredLoot and the label, whatever its type. Only
                // GearInstance and ChestInst ids are sent to the server.
                gameStats.numSecuredLoot += 1;
                count++;
                if (lootDrop is GearInstance)
                {
                    GearInstance g = lootDrop as GearInstance;
                    gear.Add(g.id);
                }
                else if (lootDrop is ChestInst)
                {
                    ChestInst c = lootDrop as ChestInst;
                    chest.Add(c.id);
                }
            }

            // Clearing after the loop means a later call finds nothing left to secure.
            gameStats.collectedLoot.Clear();

            ScreenHUD.instance.RefreshLootCounter();

            // When no entry is gear or a chest, the loot is still counted but no request is sent.
            if (gear.Count > 0 || chest.Count > 0)
            {
                var request = new OutpostSyncRequest()
                {
                    function = "BattleService.OutpostSyncRequest",
                    securedGearIds = gear.ToArray(),
                    securedChestIds = chest.ToArray()
                };

                ServerManager.SendRequest(request, Game.player.OnOutpostSyncResponse, null);
            }

            Game.StartCR(PigeonFlyCR(count));
        }

        public IEnumerator PigeonFlyCR(int totalSecured)
        {
            GenEffect feathers = Game.CreateGenEffect(Game.player.HeadPos, GenEffectType.PigeonFeathers);
            // The feathers are parented to the player at head height, so they stay with the
            // player.
            feathers.SetParentAndOffset(Game.player.transform, Game.player.HeadPos);

            yield return new WaitUntil(0.5f, Game.NotPaused);

            Game.player.PlayAnimation("field_medic", false);

            visual = Game.CreateGenEffect(Game.player.HeadPos, GenEffectType.Pigeon);
            visual.SetParentAndOffset(Game.player.transform, Game.player.HeadPos.AddY(0.3f));
            visual.AddRandomClips();
            visual.PlayClipIndex(ANIM_FRONT);

            yield return new WaitUntil(0.5f, Game.NotPaused);

            Bounds camBounds = CameraController.worldBounds;

            // Determine Fly Direction and Start Point.
            bool runLeft = visual.GenEffect_T.position.x < camBounds.center.x;

            // Half of the half-height, so targets fall in the middle half of the view. With a
            // centre y of 0 and extents.y of 5, y ranges from -2.5 to 2.5.
            float quarterHeight = camBounds.extents.y / 2;
            float minY = camBounds.center.y - quarterHeight;
            float maxY = camBounds.center.y + quarterHeight;

            float runPastOffset = 2f;
            // The target sits 2 units past the camera edge, so the sprite leaves the view
            // completely before it is removed.
            float x = runLeft ? camBounds.min.x - runPastOffset : camBounds.max.x + runPastOffset;

            // The last argument is true when flying right.
            visual.PlayClipIndex(ANIM_SIDE, -1, null, !runLeft);

            // Start Point.
            visual.followTransform = null;
            Vector2 gotoPos = new Vector2(x, Random.Range(minY, maxY));
            Vector2 dir = (gotoPos - visual.GenEffect_T.position.Vec2()).normalized;
            // Travels in a straight line toward the target at pigeonMoveSpeed.
            visual.SetMoveDirection(dir, Game.def.pigeonMoveSpeed);

            float showSavedCountTime = 0.5f;

            // The bounds were captured once, so the loop ends when the sprite leaves the view as
            // it was at takeoff.
            while (camBounds.Intersects(visual.Sprite_SpriteRenderer.bounds))
            {
                // The label appears when Game.DecrementTimer reports the 0.5 s timer done, and
                // only if something was secured.
                if (Game.DecrementTimer(ref showSavedCountTime, Game.dt) && totalSecured > 0)
                {
                    string text = LocalizationManager.GetText("ui_trunk_secured_total").Replace("{VALUE}", totalSecured.ToString());

                    Game.CreateUpFadeLabel(visual.GenEffect_T.position, text, UIInGameLabelType.Block);
                }

                yield return null;
            }

            // Removed once off-screen.
            visual.Kill();
        }
    }
}
