/*
 * Defines serializable request and response payloads for loot-drop server checks, and a
 * MonoBehaviour that animates one dropped pickup in battle and grants it to the player. The
 * droplet is set up by Init from the DropletDef for its loot type. Any re-skin (InitChestDroplet,
 * InitGearDroplet, InitDropletLookFromDefIcon) must come after Init, because Init clears lootDrop
 * and the gear variant reads currentDropletDef. An outside owner calls Tick every frame. Tick
 * either follows a bezier path or simulates bouncing under gravity. When the bounce settles or the
 * icon is clicked, a coroutine flies the droplet to the player, and HandlePlayerGotDroplet applies
 * the reward for its drop type. Die then moves state from Alive through Dying to Dead. Init
 * subscribes TryFlyToPlayer to the player's revive event, and Cleanup removes that subscription.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL;
using CALNEVEL.Utils;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
#region Loot Server Calls

/// <summary>
/// Payload asking about a mystery chest drop of one MysteryChestType; the matching response below
/// carries a success flag and the chest instance.
/// </summary>
[Serializable]
public class CheckForMysteryChestDropRequest : AuthenticatedServerRequest
{
    public MysteryChestType type;
}

[Serializable]
public class CheckForMysteryChestDropResponse : BaseServerResponse
{
    public bool success;
    public MysteryChestInst mysteryChest;
}
#endregion
#region Loot Drops

/// <summary>
/// Gear-drop query keyed by rarity plus two flags that are passed through as they stand; the
/// response pairs the gear with error details for when none comes back.
/// </summary>
[Serializable]
public class CheckForGearDropRequest : AuthenticatedServerRequest
{
    public Rarity rarity;
    public bool ignoreLevelOffset;
    public bool fromLevelUp;
}
[Serializable]
public class CheckForGearDropResponse : BaseServerResponse
{
    public bool success;
    public GearInstance gear;
    public GearGenerationError errorData;
}


/// <summary>
/// Same shape as the gear query with an area id added; the response returns a ChestInst instead of
/// gear.
/// </summary>
[Serializable]
public class CheckForChestDropRequest : AuthenticatedServerRequest
{
    public Rarity rarity;
    public int areaId;
    public bool ignoreLevelOffset;
    public bool fromLevelUp;
}

[Serializable]
public class CheckForChestDropResponse : BaseServerResponse
{
    public bool success;
    public ChestInst chest;
    public GearGenerationError errorData;
}

/// <summary>
/// Query for a specific drop described by type, id and count, together with the player's level,
/// class and area; the response carries those values back alongside an optional gear instance.
/// </summary>
[Serializable]
public class CheckForSpecificDropRequest : AuthenticatedServerRequest
{
    public LootItemSpecificType specificType;
    public int areaId;
    public int playerLevel;
    public CharacterClass classDefId;
    public int specificCount;
    public int specificId;
}

[Serializable]
public class CheckForSpecificDropResponse : BaseServerResponse
{
    public bool success;
    public LootItemSpecificType specificType;
    public int specificCount;
    public int specificId;
    public GearInstance gear;
    public int areaId;
}

/// <summary>
/// Describes the parameters of a gear request that produced no instance, so the failure can be
/// logged or shown.
/// </summary>
[Serializable]
public class GearGenerationError
{
    public bool error;
    public GearType gearType;
    public Rarity rarity;
    public int level;

    /// <summary>
    /// Builds a header line and then one line each for gear type, level and rarity, each ending in
    /// a newline, so the result is four lines of text.
    /// </summary>
    public string GetMessage()
    {
        string message = "No gear instance was returned for the following params:\n";
        message += "Gear Type: " + gearType.ToString() + "\n";
        message += "Level: " + level.ToString() + "\n";
        message += "Gear Rarity: " + rarity.ToString() + "\n";
        return message;
    }
}
#endregion

/// <summary>
/// Query for a random item of a given rarity; the response holds a success flag and the ItemInst.
/// </summary>
[Serializable]
public class CheckForRandomRarityItemDropRequest : AuthenticatedServerRequest
{
    public Rarity rarity;
}

[Serializable]
public class CheckForRandomRarityItemDropResponse : BaseServerResponse
{
    public bool success;
    public ItemInst item;
}
}

namespace CALNEVEL
{
    public class LootDroplet : MonoBehaviour
    {
        /// <summary>
        /// Child component references, filled by name in Awake; NonSerialized, so they are never
        /// stored in the prefab and exist only after Awake has run.
        /// </summary>
        [NonSerialized]
        public LootDroplet Droplet_LootDroplet = default;

        [NonSerialized]
        public PaletteRenderer Icon_PaletteRenderer = default;

        [NonSerialized]
        public SpriteRenderer Icon_SpriteRenderer = default;

        [NonSerialized]
        public SpriteRenderer Shadow_SpriteRenderer = default;

        [NonSerialized]
        public TinyAnimator Icon_TinyAnimator = default;

        [NonSerialized]
        public Transform Droplet_T = default;

        [NonSerialized]
        public Transform Icon_T = default;

        [NonSerialized]
        public Transform Shadow_T = default;


        /// <summary>
        /// The three shadow arrays are read together by index in HandleBounce and must all be the
        /// same length, or no shadow sprite is chosen.
        /// </summary>
        [SerializeField]
        public Sprite[] chestShadowSprites = default;

        [SerializeField]
        public Sprite[] shadowSprites = default;

        /// <summary>
        /// Height thresholds for the shadow: a sprite index applies while the icon's local height
        /// is below that entry.
        /// </summary>
        [SerializeField]
        public float[] shadowDist = default;

        /// <summary>
        /// World-space radius around the icon's position in which a click or tap counts as hitting
        /// the droplet.
        /// </summary>
        [SerializeField]
        public float clickRadius;

        public static readonly LootItemTypes[] pebbles = new LootItemTypes[]
        {
            LootItemTypes.pebble0, LootItemTypes.pebble1, LootItemTypes.pebble2, LootItemTypes.pebble3
        };

        /// <summary>
        /// Used both as the starting speed multiplier when a click launches the flight, and as the
        /// per-frame speed multiplier while the droplet is clicked mid-flight.
        /// </summary>
        private float _speedMult = 1.8f;
        private const string ANIM_CHEST_IDLE = "IDLE";
        private const string ANIM_CHEST_BOUNCE = "BOUNCE";
        private Transform _transform;
        private Vector3 _iconStartPos;
        private Vector2 _dir;
        /// <summary>
        /// True only while the droplet is bouncing or following its path; clearing it makes Tick
        /// stop everything except sorting.
        /// </summary>
        private bool _initialized = false;
        private float _curYVelocity = 0f;
        private float _currentBounceTime = 0f;
        /// <summary>
        /// Countdown from 0.3 seconds, set in Init, so a click in the first frames after spawning
        /// does not collect the droplet.
        /// </summary>
        private float _canClickTime = 0f;
        public DropletDef currentDropletDef;
        /// <summary>
        /// Last frame delta from Tick; FlyToPlayerCR reads it because coroutines get no dt of their
        /// own.
        /// </summary>
        private float _dt;
        private int _bounceCount;
        private int _areaId;
        /// <summary>
        /// Player's velocity captured at Init and added to vertical movement each bounce frame, so
        /// the droplet keeps pace with a moving player.
        /// </summary>
        private float _forwardMomentum = 0f;

        /// <summary>
        /// Moves only forward, Alive to Dying to Dead; Die acts only while Alive, which makes
        /// repeated Die calls harmless.
        /// </summary>
        [NonSerialized]
        public LootDropletState state = LootDropletState.Alive;

        public bool forceShow = false;

        public ILootDrop lootDrop;

        [NonSerialized]
        public bool canBeClicked;

        [NonSerialized]
        public bool fliesToPlayer;

        public BezierPathFollow bezierPathFollow = default;

        public Action OnDeath = default;

        public bool playDeathAnim;

        /// <summary>
        /// Looks up every child component by name from one dictionary built over the hierarchy; a
        /// missing name makes the Dictionary indexer throw KeyNotFoundException. The icon's
        /// starting local position is kept so Init can reset the height from it.
        /// </summary>
        private void Awake()
        {
            InstaFinderUtils.DicAll(gameObject, out Dictionary<string, Component> dic);
            Droplet_LootDroplet = dic["Droplet_LootDroplet"] as LootDroplet;
            Icon_PaletteRenderer = dic["Icon_PaletteRenderer"] as PaletteRenderer;
            Icon_SpriteRenderer = dic["Icon_SpriteRenderer"] as SpriteRenderer;
            Shadow_SpriteRenderer = dic["Shadow_SpriteRenderer"] as SpriteRenderer;
            Icon_TinyAnimator = dic["Icon_TinyAnimator"] as TinyAnimator;
            Droplet_T = dic["Droplet_T"] as Transform;
            Icon_T = dic["Icon_T"] as Transform;
            Shadow_T = dic["Shadow_T"] as Transform;
            _iconStartPos = Icon_T.localPosition;
            // The fly and move code uses _transform, so it moves the Droplet_T root rather than
            // this component's own transform.
            _transform = Droplet_T;
        }

        /// <summary>
        /// Editor shortcut that re-runs Awake and then Init as an HP droplet with area id -1, for
        /// previewing the droplet without a battle.
        /// </summary>
        [ContextMenu("INIT")]
        public void InitFromEditor()
        {
            Awake();
            Init(LootItemTypes.lgDropletHP, -1);
        }

        /// <summary>
        /// Re-skins an initialised droplet as a chest with rarity-based idle and bounce clips. The
        /// clips are added without clearing, so the death clip from Init stays available. The
        /// palette is cleared so the chest art keeps its own colours.
        /// </summary>
        public void InitChestDroplet(ChestInst chest)
        {
            lootDrop = chest;
            TinyAnimationClip anim = chest.ChestDef.rarity.GetChestDropletClip();
            TinyAnimationClip bounceAnim = chest.ChestDef.rarity.GetChestDropletBounceClip();
            Icon_TinyAnimator.AddClip(ANIM_CHEST_IDLE, anim);
            Icon_TinyAnimator.AddClip(ANIM_CHEST_BOUNCE, bounceAnim);
            Icon_PaletteRenderer.SetPalette(null);
            TinyAnimationClip outClip = null;
            Icon_TinyAnimator.PlayAnimationName(ANIM_CHEST_IDLE, out outClip);
        }

        /// <summary>
        /// Replaces all clips with the gear type's idle variation and the def's death clip. The
        /// gear's rarity enum value is used as the palette row, so the order of the Rarity enum
        /// decides the colours.
        /// </summary>
        public void InitGearDroplet(GearInstance gear)
        {
            lootDrop = gear;
            string animName = "loot_" + gear.GearDef.GearTypeString;
            Icon_TinyAnimator.ClearClips();
            TinyAnimationClip idleClip = currentDropletDef.GetIdleClipVariation(animName);
            Icon_TinyAnimator.AddClip(idleClip.Name, idleClip);
            Icon_TinyAnimator.AddClip(currentDropletDef.deathClip.Name, currentDropletDef.deathClip);
            int index = (int)gear.rarity;
            Icon_PaletteRenderer.SetPalette(currentDropletDef.palleteSprite, index);
            TinyAnimationClip outClip = null;
            Icon_TinyAnimator.PlayAnimationName(idleClip.Name, out outClip);
        }

        /// <summary>
        /// Shows the drop's own sprite as a single-frame animation. Clearing the clips also removes
        /// the death clip, so Die falls through to the flicker or to an immediate Dead state.
        /// </summary>
        public void InitDropletLookFromDefIcon(ILootDrop drop)
        {
            // drop should use sprite from def
            lootDrop = drop;
            Icon_TinyAnimator.ClearClips();
            Sprite spriteInst = drop.ExtractSpriteInst();
            var clip = (TinyAnimationClip.MakeOneFrameAnim(spriteInst));
            Icon_TinyAnimator.AddClip(clip.Name, clip);
            Icon_PaletteRenderer.SetPalette(null);
            TinyAnimationClip outClip = null;
            Icon_TinyAnimator.PlayAnimationName(clip.Name, out outClip);
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so with 3 variations the index
        /// is 0, 1 or 2; with none it is 0, which the range check below rejects.
        /// </summary>
        public void PlayRandomIdleClip()
        {
            PlayIdleClipVariantIndex(UnityEngine.Random.Range(0, currentDropletDef.idleClipVariations.Count));
        }

        /// <summary>
        /// An out-of-range index leaves the current clips untouched instead of clearing them.
        /// </summary>
        public void PlayIdleClipVariantIndex(int index)
        {
            if (currentDropletDef.idleClipVariations.IndexInRange(index))
            {
                Icon_TinyAnimator.ClearClips();
                var clip = currentDropletDef.idleClipVariations[index];
                Icon_TinyAnimator.AddClip(clip.Name, clip);
                Icon_TinyAnimator.PlayAnimationName(clip.Name, out clip);
            }
        }

        /// <summary>
        /// Resets every per-drop value so a pooled droplet can be reused; it must run before any
        /// Init*Droplet re-skin. Each call adds one OnRevive subscription and one entry in
        /// Game.currentDroplets, so the owner is expected to pair it with Cleanup.
        /// </summary>
        public void Init(LootItemTypes dropletType, int areaId)
        {
            Game.currentDroplets.Add(this);
            currentDropletDef = DropletDefs.GetDef(dropletType);
            state = LootDropletState.Alive;
            fliesToPlayer = currentDropletDef.fliesToPlayer;
            canBeClicked = currentDropletDef.canBeClicked;
            _initialized = true;
            Icon_SpriteRenderer.color = Color.white;
            _areaId = areaId;

            // A deadFall droplet starts with no sideways motion and gets a random direction at its
            // first ground contact; ricochetBack replaces either choice.
            _dir = currentDropletDef.deadFall ? Vector2.zero : RandomDirection();
            if (currentDropletDef.ricochetBack)
                _dir = RandomRicochet();

            _curYVelocity = currentDropletDef.initialYVelocity;
            Icon_T.localPosition = _iconStartPos.ModY(currentDropletDef.initialYHeight);
            _currentBounceTime = 0f;
            Icon_T.up = Vector2.up;
            _canClickTime = 0.3f;

            lootDrop = null;
            OnDeath = null;
            playDeathAnim = true;

            // Read once here; later changes in the player's speed do not affect the bounce.
            _forwardMomentum = Game.player.finalVelocity;

            // Lets droplets that were waiting when the player died fly over after a revive, since
            // FlyToPlayerCR gives up while the player is dead.
            Game.player.OnRevive += TryFlyToPlayer;

            bezierPathFollow.Reset();
            bezierPathFollow.onBezierPathFinished = null;

            // shadow
            Vector3 shadowPos = Shadow_T.localPosition;
            shadowPos.y = currentDropletDef.shadowYOffset;
            Shadow_T.localPosition = shadowPos;

            // Clips are rebuilt from the def each time so clips from a previous use of a pooled
            // droplet do not linger.
            Icon_TinyAnimator.ClearClips();
            if (currentDropletDef.idleClip != null)
            {
                Icon_TinyAnimator.AddClip(currentDropletDef.idleClip.Name, currentDropletDef.idleClip);
            }

            if (currentDropletDef.deathClip != null)
            {
                Icon_TinyAnimator.AddClip(currentDropletDef.deathClip.Name, currentDropletDef.deathClip);
            }

            Icon_PaletteRenderer.SetPalette(currentDropletDef.palleteSprite, currentDropletDef.palleteVariation);

            if (currentDropletDef.idleClip != null)
            {
                TinyAnimationClip outClip = null;
                Icon_TinyAnimator.PlayAnimationName(currentDropletDef.idleClip.Name, out outClip);
            }

            Icon_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(currentDropletDef.sortingLayer);
            SoundFXType appearSound = currentDropletDef.appearSound;
            // Gear, key item, tool and item drops share one appear sound and chests get their own;
            // every other type uses the def's sound, and gold plays nothing.
            switch (currentDropletDef.currentDropType)
            {
                case LootItemTypes.gearDroplet:
                case LootItemTypes.keyItemDroplet:
                case LootItemTypes.toolDroplet:
                case LootItemTypes.itemDroplet:
                    appearSound = SoundFXType.BattleItemAppeared;
                    break;
                case LootItemTypes.chestDroplet:
                    appearSound = SoundFXType.BattleChestDrop;
                    break;
            }
            if (currentDropletDef.currentDropType != LootItemTypes.goldDroplet)
                Audio.PlaySound(appearSound);
        }

        /// <summary>
        /// Removes the single revive subscription added by Init; without it a reused droplet would
        /// react to revives more than once.
        /// </summary>
        public void Cleanup()
        {
            Game.player.OnRevive -= TryFlyToPlayer;
        }

        /// <summary>
        /// Each axis takes a value from 0.3 to 1, so neither component can be near zero and the
        /// droplet always drifts diagonally after RandFlip.
        /// </summary>
        public Vector2 RandomDirection()
        {
            float x = UnityEngine.Random.Range(0.3f, 1.0f);
            float y = UnityEngine.Random.Range(0.3f, 1.0f);
            return new Vector2(x.RandFlip(), y.RandFlip());
        }

        /// <summary>
        /// Random.Range returns values between its bounds even when they are given in reverse, so y
        /// lies from -1 to -0.3 and is never flipped: the droplet always moves downward while x is
        /// randomised.
        /// </summary>
        public Vector2 RandomRicochet()
        {
            float x = UnityEngine.Random.Range(0.3f, 1.0f);
            float y = UnityEngine.Random.Range(-0.3f, -1.0f);
            return new Vector2(x.RandFlip(), y);
        }

        /// <summary>
        /// Sorting runs before the _initialized check, so droplets that are flying or dying still
        /// sort correctly. While the death clip plays, the icon is forced five orders above the
        /// player so it stays visible during collection.
        /// </summary>
        public void Tick(float dt)
        {
            if (currentDropletDef.deathClip != null && Icon_TinyAnimator.CurrentAnimation == currentDropletDef.deathClip.Name)
            {
                Icon_SpriteRenderer.sortingOrder = Game.player.playerSortOrder + 5;
            }
            else
            {
                Game.SetSortOrderDepending(Icon_SpriteRenderer, Shadow_T, currentDropletDef.sortingOrderOffset);
                Game.SetSortOrderDepending(Shadow_SpriteRenderer, Shadow_T, 0);
            }

            // Stored before the early return because FlyToPlayerCR keeps reading _dt after
            // _initialized has been cleared.
            _dt = dt;

            if (!_initialized)
                return;

            if (canBeClicked)
            {
                _canClickTime -= dt;
                // A successful click ends bouncing and launches the flight at 1.8 times the normal
                // start speed.
                if (_canClickTime <= 0f && ClickedInDroplet())
                {
                    _initialized = false;
                    // Moves the root to the icon's world position and zeroes the icon's offset, so
                    // the flight starts where the icon is drawn rather than at its shadow.
                    Droplet_T.position = Icon_T.position;
                    Icon_T.localPosition = Vector3.zero;
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(FlyToPlayerCR(_speedMult));
                    return;
                }
            }

            // Path droplets advance only while Alive and call Die once the path reports it is no
            // longer being followed; Die ignores later calls.
            if (bezierPathFollow.followsBezierPath)
            {
                if (state == LootDropletState.Alive)
                {
                    bezierPathFollow.FollowBezierPath(dt);
                }
                if (!bezierPathFollow.followingBezierPath)
                {
                    Die();
                }
            }
            else if (!currentDropletDef.doesntBounce)
            {
                HandleBounce(dt);
            }
        }

        /// <summary>
        /// Horizontal drift moves the root, while the bounce height lives in the icon's local y
        /// offset, so the shadow stays on the ground under the icon.
        /// </summary>
        public void HandleBounce(float dt)
        {
            _currentBounceTime += dt;
            float xMove = _dir.x * dt * currentDropletDef.speed;
            float yMove = (_dir.y * dt * currentDropletDef.speed) + (dt * _forwardMomentum);
            Droplet_T.position = new Vector3(Droplet_T.position.x + xMove, Droplet_T.position.y + yMove);

            _curYVelocity += currentDropletDef.gravity * dt;
            Icon_T.localPosition = Icon_T.localPosition.ModY(_curYVelocity);

            float height = Icon_T.localPosition.y;
            // The sprite is cleared first, so above every threshold no shadow is drawn. Otherwise
            // the last index whose threshold is above the height wins: with thresholds 0.5, 1 and
            // 2 and a height of 0.8, indices 1 and 2 match and sprite 2 is shown.
            Shadow_SpriteRenderer.sprite = null;
            int length = shadowDist.Length;
            if (Game.SanityCheck(length == chestShadowSprites.Length && length == shadowSprites.Length))
            {
                for (int i = 0; i < length; i++)
                {
                    if (height < shadowDist[i])
                    {
                        Sprite shadowSprite = (currentDropletDef.currentDropType == LootItemTypes.chestDroplet)
                            ? chestShadowSprites[i]
                            : shadowSprites[i];

                        Shadow_SpriteRenderer.sprite = shadowSprite;
                    }
                }
            }

            // On touching the ground, the icon's height is snapped to 0 and the vertical velocity
            // is reversed and scaled by the restitution coefficient: -0.2 with a coefficient of
            // 0.5 becomes 0.1.
            if (Icon_T.localPosition.y <= 0)
            {
                if (currentDropletDef.deadFall && _dir == Vector2.zero)
                { _dir = RandomDirection(); }
                Icon_T.localPosition = Icon_T.localPosition.SetY(0);
                _curYVelocity = -(_curYVelocity * currentDropletDef.coefficientOfRestitution);

                // Contacts less than 0.1 seconds apart are not counted, so a droplet resting on
                // the ground does not replay the bounce sound. The chest bounce clip plays only
                // for the first two counted bounces.
                if (_currentBounceTime > 0.1f)
                {
                    _bounceCount++;
                    Audio.PlaySound(SoundFXType.BattleDropletBounce);
                    if (_bounceCount < 3 && currentDropletDef.currentDropType == LootItemTypes.chestDroplet)
                    {
                        TinyAnimationClip outClip = null;
                        Icon_TinyAnimator.PlayAnimationName(ANIM_CHEST_BOUNCE, out outClip, true);
                    }
                }

                // A hop that lasted longer than finishingBounceTime restarts the timer and keeps
                // bouncing. As restitution shortens the hops, the first landing that comes sooner
                // settles the droplet. For example, with a 0.2 limit a 0.5 second hop continues
                // and a 0.15 second hop ends the bounce.
                if (_currentBounceTime > currentDropletDef.finishingBounceTime)
                {
                    _currentBounceTime = 0f;
                    return;
                }

                // After settling, the droplet either flies to the player or dies; if neither flag
                // is set it stays on the ground until clicked.
                _initialized = false;
                if (fliesToPlayer)
                {
                    FlyToPlayer();
                }
                else if (currentDropletDef.diesAfterBouncing)
                {
                    Die();
                }
            }
        }

        /// <summary>
        /// Revive handler: only droplets whose def allows flying react to it.
        /// </summary>
        public void TryFlyToPlayer()
        {
            if (fliesToPlayer)
                FlyToPlayer();
        }

        /// <summary>
        /// StartCoroutine fails on an inactive object, so the flight is only started while the
        /// droplet is active in the hierarchy.
        /// </summary>
        public void FlyToPlayer()
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine(FlyToPlayerCR());
        }

        /// <summary>
        /// Each frame while the game is Playing, the droplet speeds up and moves toward the
        /// player's centre. Paused or other states simply wait a frame. If the player dies the loop
        /// exits without collecting or dying, leaving the droplet for TryFlyToPlayer on revive.
        /// </summary>
        private IEnumerator FlyToPlayerCR(float startSpeedMult = 1f)
        {
            float curflyspeed = currentDropletDef.gotoPlayerSpeed * startSpeedMult;
            bool collected = false;
            while (true)
            {
                if (Game.state == GameState.Playing)
                {
                    if (!Game.player.IsAlive())
                        break;
                    // Speed grows by _dt times twice the def speed times the player's velocity, so
                    // a standing player gives no extra acceleration.
                    curflyspeed += _dt * (currentDropletDef.speed * 2f) * Game.player.finalVelocity;
                    Vector2 dir = (Game.player.transform.position - _transform.position).normalized;
                    if (currentDropletDef.rotates)
                        Icon_T.up = dir;
                    // Measured before this frame's move, so collection is decided from the
                    // previous position against the 0.1 threshold.
                    var distToPlayer = _transform.position.SqrDistanceToV3(Game.player.CenterPos);
                    _transform.position = Vector3.MoveTowards(_transform.position, Game.player.CenterPos, _dt * curflyspeed);
                    if (ClickedInDroplet())
                    {
                        // Multiplies by 1.8 on every frame the click is held, so holding over the
                        // droplet compounds its speed quickly.
                        curflyspeed *= _speedMult;
                    }
                    if (distToPlayer < 0.1f)
                    {
                        HandlePlayerGotDroplet(Game.player);
                        collected = true;
                        break;
                    }
                }
                yield return null;
            }
            if (collected)
            {
                // Drops with customDeathTime are left for other code to kill; key items, tools and
                // fish call Die at the end of ShowItemRetrievedCR.
                if (!currentDropletDef.customDeathTime)
                {
                    Die();
                }
            }
        }

        /// <summary>
        /// Keeps a gold or gem pickup just below the player's centre until its death animation or
        /// flicker marks it Dead.
        /// </summary>
        private IEnumerator StickWithPlayer()
        {
            while (state != LootDropletState.Dead)
            {
                transform.position = Game.player.CenterPos + Vector2.down * 0.3f;
                yield return null;
            }
        }

        /// <summary>
        /// Dying is entered at once, and OnDeath fires immediately rather than when the state
        /// reaches Dead. Dead is set by the flicker's completion callback, by the death clip's
        /// onFinished, or at once when neither applies.
        /// </summary>
        public void Die()
        {
            if (state != LootDropletState.Alive)
                return;
            state = LootDropletState.Dying;

            if (playDeathAnim && currentDropletDef.deathClip != null && Icon_TinyAnimator.PlayAnimationName(currentDropletDef.deathClip.Name, out TinyAnimationClip outClip, false))
            {
                // If a flicker starts, its callback sets Dead, so the animator's onFinished is not
                // used and the death clip can play alongside the fade.
                if (!TryAlphaFlickerOut())
                {
                    Icon_TinyAnimator.onFinished = () =>
                    {
                        state = LootDropletState.Dead;
                        Icon_TinyAnimator.onFinished = null;
                    };
                }
            }
            else if (!TryAlphaFlickerOut())
            {
                state = LootDropletState.Dead;
            }
            OnDeath?.Invoke();
        }

        /// <summary>
        /// Returns true only when the def asks for a flicker and the object is active. The flicker
        /// fades the icon alpha from 1 to 0 using the shared timing and curve, then marks the
        /// droplet Dead.
        /// </summary>
        private bool TryAlphaFlickerOut()
        {
            if (currentDropletDef.deathAlphaFlicker && gameObject.activeInHierarchy)
            {
                            StartCoroutine(
                                Coroutines.RetroAlphaFlicker(
                                    Icon_SpriteRenderer,
                                    1f,
                                    0f,
                                    Game.def.dropletDefs.deathFlickerTime,
                                    Game.def.dropletDefs.deathFlickerTotalTime,
                                    Game.def.curves.alphaFlickerCurve,
                                    () => { state = LootDropletState.Dead; }, 0f
                                ));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Should only be called on a CurrentGear
        /// </summary>
        public static bool TryToAutoEquipGear(GearInstance gearInst)
        {
            // Initialize runs before any gear def data is read. The return value tells the caller
            // whether the gear was already added to the player's inventory through equipping.
            gearInst.Initialize();

            CharacterClassInst characterClassInst = PlayerManager.CurrentClassInst;
            bool addedGearInstance = false;
            // Auto-equip needs the setting enabled, gear that is saved to inventory, and a class
            // able to wear this subtype; otherwise nothing is added and false is returned.
            if (!Game.gameSettings.disableAutoEquip &&
                gearInst.savedToInventory &&
                characterClassInst.CanEquipGearSubtype(gearInst.GearDef.subtype))
            {
                // Accessories fill the first empty of two accessory slots, where -1 marks an empty
                // slot. With both slots full nothing is equipped, even if the new accessory is
                // better.
                if ((gearInst.GearDef.type == GearType.Accessory))
                {
                    //check that their are empty accessory slots
                    EquipSlot[] accessorySlots = PlayerManager.CurrentClassInst.GetEquipSlotsOfType(EquipSlotType.Accessory);


                    if (accessorySlots[0].instanceId == -1)
                    {
                        PlayerManager.AddGearInstance(gearInst);
                        gearInst.Equip(characterClassInst, EquipSlotType.Accessory, 0);
                        addedGearInstance = true;

                    }
                    else if (accessorySlots[1].instanceId == -1)
                    {
                        PlayerManager.AddGearInstance(gearInst);
                        gearInst.Equip(characterClassInst, EquipSlotType.Accessory, 1);
                        addedGearInstance = true;
                    }
                }
                else if (PlayerManager.EquippableGearBetterThanEquipped(gearInst, PlayerManager.CurrentClassInst))
                {
                    EquipSlotType slotType = EquipSlotType.None;
                    bool flashArmor = false;
                    bool flashHelmet = false;
                    switch (gearInst.GearDef.type)
                    {
                        case GearType.Armor:
                            slotType = EquipSlotType.Armor;
                            flashArmor = true;
                            break;
                        case GearType.Helmet:
                            slotType = EquipSlotType.Helmet;
                            flashHelmet = true;
                            break;
                        case GearType.Weapon:
                            slotType = EquipSlotType.Weapon;
                            break;
                    }
                    PlayerManager.AddGearInstance(gearInst);
                    gearInst.Equip(characterClassInst, slotType, 0);
                    addedGearInstance = true;
                    // Flashes the newly equipped armor, or the helmet when helmets are visible;
                    // weapons get no flash.
                    if (flashArmor)
                    {
                        Coroutines.FlashRenderer(Game.player.Armor_PaletteRenderer, Color.clear, Color.white, 0.3f, Game.def.curves.smoothParabola);
                    }
                    else if (flashHelmet && !Game.gameSettings.hideHelmet)
                    {
                        Coroutines.FlashRenderer(Game.player.Helmet_PaletteRenderer, Color.clear, Color.white, 0.3f, Game.def.curves.smoothParabola);
                    }
                }
                if (addedGearInstance)
                {
                    Game.player.RefreshEquipment();
                }
            }
            return addedGearInstance;
        }

        /// <summary>
        /// Applies the reward for the drop type, then plays the sound, switches to the death
        /// palette and records the loot. The fish and tutorial gear cases return early and skip
        /// everything after the switch.
        /// </summary>
        public void HandlePlayerGotDroplet(Player player)
        {
            SoundFXType sound = SoundFXType.BattleDropletCollected;
            switch (currentDropletDef.currentDropType)
            {
                case LootItemTypes.goldDroplet:
                    sound = SoundFXType.BattleCoinCollect;
                    break;
                case LootItemTypes.gearDroplet:
                    sound = SoundFXType.BattleItemCollected;
                    GearInstance gearInst = this.lootDrop as GearInstance;
                    bool addedGearInstance = TryToAutoEquipGear(gearInst);
                    // Gear is added to the inventory here only when auto-equip did not already add
                    // it, so it is added once either way.
                    if (gearInst.savedToInventory && !addedGearInstance)
                    {
                        PlayerManager.AddGearInstance(gearInst);
                    }
                    break;
                case LootItemTypes.chestDroplet:
                    sound = SoundFXType.BattleChestCollect;
                    break;
                case LootItemTypes.keyItemDroplet:
                    sound = SoundFXType.BattleItemCollected;
                    var inst = this.lootDrop as KeyItemInst;
                    PlayerManager.keyItems.AddKeyItemToPlayer(inst);

                    // The key item popup is queued after the retrieve sequence. forceShow queues
                    // it with UISubType.None instead of ScreenGame.
                    Game.StartCR(ShowItemRetrievedCR(
                        () => // to go inside screen game
                        {
                            UI.QueueNewThingPopup(new PopupNewThingRequest(inst.Def), forceShow ? UISubType.None : UISubType.ScreenGame);
                        }));

                    break;
                case LootItemTypes.toolDroplet:
                    sound = SoundFXType.BattleItemCollected;

                    var toolInst = this.lootDrop as ToolInst;
                    MetricManager.Submit(MetricType.ToolFound, "ToolId", toolInst.toolDefId);
                    // A non-negative index triggers creating the battle tool and revealing the
                    // whole battle HUD, including the tool container.
                    int toolIndex = PlayerManager.AddToolInstance(toolInst);
                    if (toolIndex >= 0)
                    {
                        Game.player.CreateBattleTool();
                        ScreenHUD.instance.InitToolButton();
                        ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons |
                            ScreenHUD.HUDElementType.ItemButtons |
                            ScreenHUD.HUDElementType.HpContainer |
                            ScreenHUD.HUDElementType.ApContainer |
                            ScreenHUD.HUDElementType.SuperContainer |
                            ScreenHUD.HUDElementType.ToolContainer |
                            ScreenHUD.HUDElementType.MainTopElements |
                            ScreenHUD.HUDElementType.MainTimeContainer |
                            ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                            ScreenHUD.HUDElementType.CollectablesContainer
                            );
                    }

                    Game.StartCR(ShowItemRetrievedCR(
                        () => // to go inside screen game
                        {
                            UI.QueueNewThingPopup(new PopupNewThingRequest(toolInst.ToolDef), UISubType.ScreenGame);
                        }));
                    break;
                case LootItemTypes.itemDroplet:
                    sound = SoundFXType.BattleItemCollected;

                    var itemInst = this.lootDrop as ItemInst;
                    // A non-negative slot index is treated as a newly filled item slot, which gets
                    // a fresh battle item and button. Otherwise the existing button for this item
                    // is refreshed.
                    int slotIndex = PlayerManager.AddItems(itemInst);
                    itemInst.RefreshEquipCount(PlayerManager.CurrentClassInst);

                    if (slotIndex >= 0)
                    {
                        PlayerManager.CreateBattleItem(slotIndex);


                        ScreenHUD.instance.ResetItemButton(slotIndex);

                        ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.AbilityButtons |
                            ScreenHUD.HUDElementType.ItemButtons |
                            ScreenHUD.HUDElementType.HpContainer |
                            ScreenHUD.HUDElementType.ApContainer |
                            ScreenHUD.HUDElementType.SuperContainer |
                            ScreenHUD.HUDElementType.ToolContainer |
                            ScreenHUD.HUDElementType.MainTopElements |
                            ScreenHUD.HUDElementType.MainTimeContainer |
                            ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                            ScreenHUD.HUDElementType.CollectablesContainer
                            );
                    }
                    else
                    {
                        ScreenHUD.instance.UpdateItemButton(itemInst);
                    }

                    break;
                // Fish skip the sound, the death palette, the loot record and the rewards below;
                // the caught-fish popup appears one second after the retrieve sequence ends.
                case LootItemTypes.fishDroplet:
                    Fish fish = lootDrop as Fish;

                    Game.StartCR(ShowItemRetrievedCR(
                        () => // to go inside screen game
                        {
                            Game.DelayedFunction(() =>
                            {
                                UI.ShowCaughtAFishPopup(fish.basedFish);
                            }, 1f);

                        }));
                    return;
                case LootItemTypes.TutorialGearDroplet:
                    sound = SoundFXType.BattleItemCollected;
                    Audio.PlaySound(sound);
                    return;
                default:
                    sound = SoundFXType.BattleDropletCollected;
                    break;
            }
            Audio.PlaySound(sound);
            SetDeathPalette();
            // Every lootDrop except key items is recorded through Game.AddLootDrop, which also
            // triggers the player's cheer.
            if (lootDrop != null && !(lootDrop is KeyItemInst))
            {
                Game.AddLootDrop(lootDrop);
                player.PlayCheerAnimation();
            }

            // A dead player receives no heal, AP, XP, super, gold or gems, although items and gear
            // have already been granted above.
            if (!player.IsAlive())
                return;

            // Defs that name an attribute restore HP or AP, scaled by the player's bonus
            // attribute, or grant XP when the amount is positive. Defs without one fall through to
            // super, gold and gem values.
            if (currentDropletDef.attribToHeal != Attrib.None)
            {
                switch (currentDropletDef.attribToHeal)
                {
                    case Attrib.CurrentHealth:
                        player.HealHP(GetDropletAmount(player, Attrib.HPDropletValueIncrease));

                        break;

                    case Attrib.CurrentAP:
                        player.ModifyAP(GetDropletAmount(player, Attrib.APDropletValueIncrease));

                        break;
                    case Attrib.XPRate:
                        float xpAmount = currentDropletDef.attribHealAmount;
                        if (xpAmount > 0f)
                        {
                            PlayerManager.AddXp(xpAmount, transform.position, _areaId);
                        }
                        break;
                }
            }
            else
            {
                if (currentDropletDef.currentDropType == LootItemTypes.smDropletSuper
                    || currentDropletDef.currentDropType == LootItemTypes.lgDropletSuper)
                {
                    player.ModSuper(currentDropletDef.attribHealAmount);
                }

                if (currentDropletDef.goldValue > 0)
                {
                    PlayerManager.ModifyGold(currentDropletDef.goldValue);

                    // Gold and gem pickups stay glued to the player until their death finishes, so
                    // the fade plays at the player's position.
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(StickWithPlayer());
                }

                if (currentDropletDef.gemValue > 0)
                {
                    PlayerManager.ModifyGems(currentDropletDef.gemValue);
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(StickWithPlayer());
                }
            }
        }

        public void SetDeathPalette()
        {
            Icon_PaletteRenderer.SetPalette(currentDropletDef.deathPaletteSprite, currentDropletDef.deathPaletteVariation);
        }

        /// <summary>
        /// Plays a pause-and-show sequence. The game is paused, the droplet rises above the
        /// player's head, a star burst plays, and the player's cheer clips run. Because the game is
        /// paused, the body animator and the effect are ticked by hand inside each wait.
        /// </summary>
        public IEnumerator ShowItemRetrievedCR(
            Action onFinished,
            bool resumeAfterFinished = true)
        {
            CmpTopInfo.itemRetrieveInProcess = true;
            Game.player.PlayAnimation("item_cheer_start");

            // The pause also holds any FlyToPlayerCR loops, which only advance while the game is
            // Playing.
            Game.SetGameState(GameState.Paused);
            Icon_SpriteRenderer.sortingLayerName =
                Game.GetSortingLayerName(DQ2SortingLayers.TilemapOver);
            float moveUpTime = 0.5f;
            float waitTime = Game.player.Body_TinyAnimator.CurrentClipTotalTime;
            GenEffect shineEffect = null;
            // The target sits above the head by half the sprite's height, so the icon's bottom
            // edge rests at head level.
            Game.StartCR(Coroutines.Move(Droplet_T, Droplet_T.position,
                Game.player.HeadPos.AddY(Icon_SpriteRenderer.sprite.bounds.extents.y), moveUpTime,
            onStarted: () =>
            {
                Bounds bounds = Droplet_LootDroplet.Icon_SpriteRenderer.bounds;

                shineEffect = Game.CreateGenEffect(bounds.center, GenEffectType.StarBurst, attachedTrans: null);
            }));
            Audio.PlaySound(SoundFXType.BattleSecretFound, 0f, 0f, 0.25f);
            yield return new WaitAndDo(waitTime, onTick: (dt) =>
            {
                Game.player.Body_TinyAnimator.Tick(dt);
                if (shineEffect != null && !shineEffect.dead)
                {
                    shineEffect.Sprite_TinyAnimator.Tick(Game.dt);
                    shineEffect.Tick(Game.dt);
                    if (shineEffect.dead)
                        GenEffect.IfNotNullKill(ref shineEffect);
                }
            }
                );

            Game.player.PlayAnimation("item_cheer_end");

            waitTime = Game.player.Body_TinyAnimator.CurrentClipTotalTime;

            yield return new WaitAndDo(waitTime, onTick: (dt) =>
            {
                Game.player.Body_TinyAnimator.Tick(dt);
            });

            // Kills the shine in case it is still alive after both waits.
            GenEffect.IfNotNullKill(ref shineEffect);

            CmpTopInfo.itemRetrieveInProcess = false;
            Game.player.PlayAnimation("Run");

            // The callback runs before Die and before the game resumes, so queued popups are set
            // up while the game is still paused.
            onFinished?.Invoke();
            Die();

            // Passing false leaves the game paused for the caller to resume.
            if (resumeAfterFinished)
            {
                Game.SetGameState(GameState.Playing);
            }
        }

        /// <summary>
        /// The bonus attribute is a percentage added to 100%: a base amount of 10 with an attribute
        /// value of 25 gives 10 × 1.25 = 12.5.
        /// </summary>
        private float GetDropletAmount(Player player, Attrib amountIncreaseAttribute)
        {
            float baseAmount = currentDropletDef.attribHealAmount;
            float amountIncrease = player.GetAttributeValue(amountIncreaseAttribute);
            float finalAmount = baseAmount * (1f + (amountIncrease / 100f));
            return finalAmount;
        }

        /// <summary>
        /// True when Game.ClickingWithinRadius reports a click within clickRadius of the icon's
        /// world position, which includes its bounce height.
        /// </summary>
        private bool ClickedInDroplet()
        {
            return Game.ClickingWithinRadius(Icon_T.position, clickRadius);
        }
    }
}
