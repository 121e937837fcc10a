/*
 * Assembles a layered player sprite (body, shadow, armor, helmet and weapon layers) from
 * components found on this object and drives it as one unit. Awake looks each part up by key and
 * ties the armor and helmet animators to the body animator. Init must then run before Tick,
 * PlayAnimation or ApplyColorOffset, since it builds the _allGear array those calls read. New
 * looks arrive through SetDisplayData or SetDisplayDataAndSetFrame, which set the skin variation
 * and equipment and then start or freeze an animation. Palette animations, highlights and
 * colour-offset flashes fan out from here to each layer's renderer.
 */
using UnityEngine;
using CALNEVEL;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN.DQ2;

namespace CALNEVEL
{

    public class DisplayPlayer : MonoBehaviour
    {

        // its always eaier to have the components themself accessible via a script hook
        [NonSerialized]
        public DisplayPlayer DisplayPlayer_DisplayPlayer;
        [NonSerialized]
        public GearArmor Armor_GearArmor;
        [NonSerialized]
        public GearHelmet Helmet_GearHelmet;
        [NonSerialized]
        public GearWeapon Weapon_GearWeapon;

        [NonSerialized]
        public PaletteRenderer Body_PaletteRenderer;

        [NonSerialized]
        public PaletteRenderer Armor_PaletteRenderer;

        [NonSerialized]
        public PaletteRenderer Helmet_PaletteRenderer;

        [NonSerialized]
        public PaletteRenderer Weapon_PaletteRenderer;

        [NonSerialized]
        public SpriteRenderer Body_SpriteRenderer;

        [NonSerialized]
        public SpriteRenderer Shadow_SpriteRenderer;

        [NonSerialized]
        public SpriteRenderer Armor_SpriteRenderer;

        [NonSerialized]
        public SpriteRenderer Helmet_SpriteRenderer;

        [NonSerialized]
        public SpriteRenderer Weapon_SpriteRenderer;

        [NonSerialized]
        public TinyAnimator Body_TinyAnimator;

        [NonSerialized]
        public TinyAnimator Armor_TinyAnimator;

        [NonSerialized]
        public TinyAnimator Helmet_TinyAnimator;

        [NonSerialized]
        public TinyAnimator Weapon_TinyAnimator;

        public TinySprite tinySpriteBody = new TinySprite();
        public TinySprite tinySpriteArmor = new TinySprite();
        public TinySprite tinySpriteHelmet = new TinySprite();
        public TinySprite tinySpriteWeapon = new TinySprite();

        /// <summary>
        /// Hides the inherited transform property with a plain field that Awake fills, so it stays
        /// null if read before Awake has run.
        /// </summary>
        new public Transform transform;

        /// <summary>
        /// Null until Init fills it through Player.SetGearArray; ApplyColorOffset and the animation
        /// calls read it, so they must not run before Init.
        /// </summary>
        private Gear[] _allGear;
        /// <summary>
        /// Guards the one-time append of player animations, so calling Init again does not add the
        /// character animations to the body animator a second time.
        /// </summary>
        private bool _initialized = false;

        void Awake()
        {
            Dictionary<string, Component> scriptDic;
            // Builds a key-to-component map for this object. Each lookup below uses the Dictionary
            // indexer, so a missing key throws KeyNotFoundException, and 'as' leaves the field
            // null if the stored component has another type.
            InstaFinderUtils.DicAll(this.gameObject, out scriptDic);

            DisplayPlayer_DisplayPlayer = scriptDic["DisplayPlayer_DisplayPlayer"] as DisplayPlayer;
            Armor_GearArmor = scriptDic["Armor_GearArmor"] as GearArmor;
            Helmet_GearHelmet = scriptDic["Helmet_GearHelmet"] as GearHelmet;
            Weapon_GearWeapon = scriptDic["Weapon_GearWeapon"] as GearWeapon;

            Body_PaletteRenderer = scriptDic["Body_PaletteRenderer"] as PaletteRenderer;
            Armor_PaletteRenderer = scriptDic["Armor_PaletteRenderer"] as PaletteRenderer;
            Helmet_PaletteRenderer = scriptDic["Helmet_PaletteRenderer"] as PaletteRenderer;
            Weapon_PaletteRenderer = scriptDic["Weapon_PaletteRenderer"] as PaletteRenderer;
            
            Body_SpriteRenderer = scriptDic["Body_SpriteRenderer"] as SpriteRenderer;
            Shadow_SpriteRenderer = scriptDic["Shadow_SpriteRenderer"] as SpriteRenderer;
            Armor_SpriteRenderer = scriptDic["Armor_SpriteRenderer"] as SpriteRenderer;
            Helmet_SpriteRenderer = scriptDic["Helmet_SpriteRenderer"] as SpriteRenderer;
            Weapon_SpriteRenderer = scriptDic["Weapon_SpriteRenderer"] as SpriteRenderer;

            Body_TinyAnimator = scriptDic["Body_TinyAnimator"] as TinyAnimator;
            Armor_TinyAnimator = scriptDic["Armor_TinyAnimator"] as TinyAnimator;
            Helmet_TinyAnimator = scriptDic["Helmet_TinyAnimator"] as TinyAnimator; 
            Weapon_TinyAnimator = scriptDic["Weapon_TinyAnimator"] as TinyAnimator;

            // Only the armor and helmet animators are synced to the body animator; the weapon
            // animator is not passed here.
            Body_TinyAnimator.AddAnimatorsToSyncWith(
                Armor_TinyAnimator,
                Helmet_TinyAnimator
            );

            transform = GetComponent<Transform>();
        }

        public void Init()
        {
            Body_SpriteRenderer.sharedMaterial = MaterialCache.PaletizedMaterial;

            Body_PaletteRenderer.paletteSprite = Game.def.paletteRefs.GetPlayerPalette();
            Body_PaletteRenderer.Init();

            if(!_initialized)
            {
                _initialized = true;
                TinyAnimator.AppendPlayerAnimations(Body_TinyAnimator, "character");
            }

            Armor_GearArmor.Init();
            Helmet_GearHelmet.Init();
            Weapon_GearWeapon.Init();
            // Runs after the three gear Init calls, so the array is built from initialised gear;
            // _allGear is replaced on every Init.
            Player.SetGearArray(Game.player, Armor_GearArmor, Helmet_GearHelmet, Weapon_GearWeapon, out _allGear);

            Body_TinyAnimator.spriteSheet = SpriteSheetCache.GetCharacterSpriteSheet();

            // Each TinySprite wraps one SpriteRenderer. Tick and PlayHighlight act only on these
            // four, so the shadow renderer gets neither.
            tinySpriteBody.Init(Body_SpriteRenderer);
            tinySpriteArmor.Init(Armor_SpriteRenderer);
            tinySpriteHelmet.Init(Helmet_SpriteRenderer);
            tinySpriteWeapon.Init(Weapon_SpriteRenderer);
        }

        /// <summary>
        /// Pushes the current state of the four TinySprite wrappers to their renderers. The class
        /// has no Update method, so whoever owns it has to call this each frame.
        /// </summary>
        public void Tick()
        {
            tinySpriteBody.Apply();
            tinySpriteArmor.Apply();
            tinySpriteHelmet.Apply();
            tinySpriteWeapon.Apply();
        }

        public void PlayHighlight(TinySprite.HighlightArgs args)
        {
            tinySpriteBody.Highlight(args);
            tinySpriteArmor.Highlight(args);
            tinySpriteHelmet.Highlight(args);
            tinySpriteWeapon.Highlight(args);
        }

        /// <summary>
        /// Passes _allGear and the body animator to Player.PlayAnimation, so it must not be called
        /// before Init has built the array.
        /// </summary>
        public void PlayAnimation(string animationName, float speedMultiplier = 1, bool ignoreAlt = false)
        {
            Player.PlayAnimation(_allGear, Body_TinyAnimator, animationName, true, speedMultiplier, ignoreAlt);
        }

        /// <summary>
        /// Plays the player animation using theiyr current display data
        /// </summary>
        /// <param name="animationName">Name of the animation.</param>
        /// <param name="speedMultiplier">Speed multiplier.</param>
        /// <param name="ignoreAlt">If set to <c>true</c> ignore alt.</param>
        public void SetDisplayData(PlayerDisplayData displayData, string animationName, float speedMultiplier = 1, bool ignoreAlt = false, bool stopPaletteAnim=true)
        {
            // A zero offset clears any tint left on the body and gear by FlashPlayer or an earlier
            // ApplyColorOffset before the new look is applied.
            ApplyColorOffset(new Vector4(0f, 0f, 0f, 0f));

            // With stopPaletteAnim false, palette animations already running on the four renderers
            // keep playing across the change.
            if(stopPaletteAnim)
                StopPaletteAnim();

            // The skin colour id selects the body palette variation, and
            // ApplyAllMaterialProperties pushes it to the material straight away.
            Body_PaletteRenderer.variation = displayData.skinColorId;
            Body_PaletteRenderer.ApplyAllMaterialProperties();

            Player.UpdateEquipment(displayData, Armor_GearArmor, Helmet_GearHelmet, Weapon_GearWeapon);
            PlayAnimation(animationName, speedMultiplier, ignoreAlt);
        }

        /// <summary>
        /// Does the same look update as SetDisplayData but holds frameIndex at speed 1. It leaves
        /// colour offsets and running palette animations untouched.
        /// </summary>
        public void SetDisplayDataAndSetFrame(PlayerDisplayData displayData, string animationName, int frameIndex)
        {
            Body_PaletteRenderer.variation = displayData.skinColorId;
            Body_PaletteRenderer.ApplyAllMaterialProperties();
			
            Player.UpdateEquipment(displayData, Armor_GearArmor, Helmet_GearHelmet, Weapon_GearWeapon);
            Player.SetAnimationFrame(_allGear, Body_TinyAnimator, animationName, frameIndex, true, 1f);

        }

        /// <summary>
        /// These are the weapon-only overloads. An int argument selects the play-count version and
        /// a float the play-time version, so PlayWeaponPaletteAnim(data, 2) and
        /// PlayWeaponPaletteAnim(data, 2f) reach different renderer calls.
        /// </summary>
        public void PlayWeaponPaletteAnim(AnimPaletteData data, int playCount)
        {
            Weapon_PaletteRenderer.PlayPaletteAnim(data, playCount);
        }

        public void PlayWeaponPaletteAnim(AnimPaletteData data, float playTime)
        {
            Weapon_PaletteRenderer.PlayPaletteAnim(data, playTime);
        }

        public void PlayWeaponPaletteAnim(AnimPaletteData data)
        {
            Weapon_PaletteRenderer.PlayPaletteAnim(data);
        }

        /// <summary>
        /// The armor group covers the body, armor and helmet renderers, meaning every layer except
        /// the weapon.
        /// </summary>
        public void PlayArmorPaletteAnim(AnimPaletteData data, int playCount)
        {
            Body_PaletteRenderer.PlayPaletteAnim(data, playCount);
            Armor_PaletteRenderer.PlayPaletteAnim(data, playCount);
            Helmet_PaletteRenderer.PlayPaletteAnim(data, playCount);
        }

        public void PlayArmorPaletteAnim(AnimPaletteData data, float playTime)
        {
            Body_PaletteRenderer.PlayPaletteAnim(data, playTime);
            Armor_PaletteRenderer.PlayPaletteAnim(data, playTime);
            Helmet_PaletteRenderer.PlayPaletteAnim(data, playTime);
        }

        public void PlayArmorPaletteAnim(AnimPaletteData data)
        {
            Body_PaletteRenderer.PlayPaletteAnim(data);
            Armor_PaletteRenderer.PlayPaletteAnim(data);
            Helmet_PaletteRenderer.PlayPaletteAnim(data);
        }

        /// <summary>
        /// Starts the armor group and then the weapon, so all four palette renderers receive the
        /// same data.
        /// </summary>
        public void PlayFullPaletteAnim(AnimPaletteData data, int playCount)
        {
            PlayArmorPaletteAnim(data, playCount);
            PlayWeaponPaletteAnim(data, playCount);
        }

        public void PlayFullPaletteAnim(AnimPaletteData data, float playTime)
        {
            PlayArmorPaletteAnim(data, playTime);
            PlayWeaponPaletteAnim(data, playTime);
        }

        public void PlayFullPaletteAnim(AnimPaletteData data)
        {
            PlayArmorPaletteAnim(data);
            PlayWeaponPaletteAnim(data);
        }

        /// <summary>
        /// Stops all four palette renderers, including the weapon one that the armor overloads
        /// never start.
        /// </summary>
        public void StopPaletteAnim()
        {
            Body_PaletteRenderer.StopPaletteAnim();
            Armor_PaletteRenderer.StopPaletteAnim();
            Helmet_PaletteRenderer.StopPaletteAnim();
            Weapon_PaletteRenderer.StopPaletteAnim();
        }

        public Coroutine FlashPlayer(Color from, Color to, float time, AnimationCurve curve = null)
        {
            return StartCoroutine(FlashPlayerCR(from, to, time, curve));
        }

        /// <summary>
        /// With time 0.5 and Game.dt 0.1, amount runs 0.2, 0.4 and so on up to 1.0, one step per
        /// frame, and the last step applies 'to'. Float sums may need one extra frame, and Clamp01
        /// caps any overshoot. If time is 0 or less the loop never runs and nothing is applied. A
        /// null or keyless curve falls back to linear, and curve values outside 0..1 extrapolate
        /// because LerpUnclamped is used.
        /// </summary>
        private IEnumerator FlashPlayerCR(Color from, Color to, float time, AnimationCurve curve = null)
        {
            var t = 0f;
            while (t < time)
            {
                t += Game.dt;
                var amount = (t / time);
                amount = Mathf.Clamp01(amount);

                var nowCol = Color.LerpUnclamped(from, to, (curve != null && curve.length > 0) ? curve.Evaluate(amount) : amount);
                ApplyColorOffset(new Vector4(nowCol.r, nowCol.g, nowCol.b, nowCol.a));
                yield return null;
            }
        }

        /// <summary>
        /// The body always gets the offset, while gear slots that report IsEmpty are skipped. It
        /// reads _allGear, so Init must have run.
        /// </summary>
        public void ApplyColorOffset(Vector4 offset)
        {
            Body_PaletteRenderer.ApplyColorOffset(offset);
            for (var i = 0; i < _allGear.Length; i++)
            {
                var gear = _allGear[i];
                if (!gear.IsEmpty())
                    gear.paletteRenderer.ApplyColorOffset(offset);
            }
        }
    }
}
