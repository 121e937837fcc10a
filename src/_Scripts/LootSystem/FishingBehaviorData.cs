/*
 * Holds tuning values and assets for the fishing minigame as a Unity asset, along with two small
 * serializable helpers. FishAnimations groups one fish size's coast, wander and fight clips and
 * registers them on a TinyAnimator under fixed string keys. FishCurve pairs an integer id with an
 * AnimationCurve. FishingBehaviorData exposes prefabs, clips, colors, timings and thresholds as
 * Inspector-edited fields, and maps each FishSize to a length and an animation set. Its
 * GetFishCurveById builds an id lookup from fishCurves on first use and reuses it on every later
 * call.
 */
namespace CALNEVEL {
	using System.Collections.Generic;
	using UnityEngine;
	using PRIDALIN;
	using PRIDALIN.DQ2;

	[System.Serializable]
	public class FishAnimations
	{
		/// <summary>
		/// These are the keys passed to AddClip, so any code that plays these animations by name
		/// must use the same strings.
		/// </summary>
		public const string ANIM_COAST = "coast";
		public const string ANIM_WANDER = "wander";
		public const string ANIM_FIGHT = "fight";

		public TinyAnimationClip coasting;
		public TinyAnimationClip wander;
		public TinyAnimationClip fighting;

		/// <summary>
		/// Registers each of the three clips under its ANIM_ key. The animator passed in must not
		/// be null.
		/// </summary>
		public void AssignAnimations( TinyAnimator animator )
		{
			animator.AddClip( ANIM_COAST, coasting );
			animator.AddClip( ANIM_WANDER, wander );
			animator.AddClip( ANIM_FIGHT, fighting );
		}
	}

	[System.Serializable]
	public class FishCurve
	{
		/// <summary>
		/// The lookup key for GetFishCurveById. It must be unique across fishCurves, or building
		/// the lookup throws.
		/// </summary>
		public int id;
		public AnimationCurve curve;
	}

	/// <summary>
	/// The CreateAssetMenu attribute adds an Assets menu entry that creates this asset. Its public
	/// fields are serialized and edited in the Inspector, so the defaults below apply only to newly
	/// created assets.
	/// </summary>
	[CreateAssetMenu( fileName = "FishingBehaviorData", menuName = "DQ2/Defs/FishingBehaviorData")]
	public class FishingBehaviorData : ScriptableObject
	{
		public Fish fishPrefab;
		public Bobber bobberPrefab;
		public CastIndicator castIndicatorPrefab;
		public FishingRod fishingRodPrefab;
		/// <summary>
		/// The source for the id lookup. Because the lookup is built only once, edits made to this
		/// array after the first GetFishCurveById call are not seen.
		/// </summary>
		public FishCurve[] fishCurves;

		/// <summary>
		/// There is one animation set per FishSize, chosen by GetFishAnimation.
		/// </summary>
		public FishAnimations tinyFishShadow;
		public FishAnimations smallFishShadow;
		public FishAnimations mediumFishShadow;
		public FishAnimations largeFishShadow;

		public TinyAnimationClip fishGodStartSummon;
		public TinyAnimationClip fishGodLaugh;
		public TinyAnimationClip fishGodIdle;
		public TinyAnimationClip fishGodEnd;
		public TinySprite.HighlightArgs fishGodHighlight;

		public TinyAnimationClip fallingFishLarge;
		public TinyAnimationClip fallingFishMedium;
		public TinyAnimationClip fallingFishSmall;
		public TinyAnimationClip fallingFishSplashLarge;
		public TinyAnimationClip fallingFishSplashMedium;
		public TinyAnimationClip fallingFishSplashSmall;
		public Sprite[] fishFallingShadows;

		public ParticleTrail rippleData;
		public ParticleTrail fishCatchSparkles;

		public float fishFallTime = 1.0f;
		public float fishFallYOffset = 10.0f;

		public float fishSummonInterval = 0.33f;

		[Tooltip( "The height that the bobber will switch to medium shadow, lower will use large" )]
		public float bobberMidHeight;
		[Tooltip( "The height that the bobber will switch to small shadow." )]
		public float bobberMaxHeight;
		[Tooltip( "The minimum amount the bobber will arc when cast" )]
		public float bobberArcMinY;
		[Tooltip( "How tall the arc should be on the return pull in" )]
		public float bobberPullInPeakY;
		[Tooltip( "How to apply the bobber arc (likely a literal arc)" )]
		public AnimationCurve bobberArcCurve;

		[Header( "Camera Shaking" )]
		public float nibbleShakeAmnt;
		public float nibbleShakeTime;
		public float biteShakeAmnt;
		public float biteShakeTime;
		public float fightShakeAmnt;
		public float fightShakeTime;

		[Tooltip( "How close the fish has to be to the lure in order to be intrigued by it" )]
		public float bobberIntrigueRadius;
		[Tooltip( "How far away from the center of the fishes vision the bobber can be to still count as inview" )]
		public float bobberAngleThreshold;
		[Tooltip( "If the bobber lands within this radius of a unsubmerged fish it will move somewhere else" ) ]
		public float bobberLandStartleRadius;

		[Header( "Rod Durability" )]
		[Tooltip( "The amount durability decreases when the players line snaps")]
		public float lineBreakDurabilityPenalty;

		/// <summary>
		/// Unity's Color takes channels from 0 to 1, so byte values are divided by 255; for
		/// example, 61/255 is about 0.24. Each tick color defaults to the same value as its bar
		/// color.
		/// </summary>
		public Color durabilityColor = new Color( 61.0f / 255.0f, 111.0f / 255.0f, 194.0f / 255.0f );
		public Color durabilityTickColor = new Color( 61.0f / 255.0f, 111.0f / 255.0f, 194.0f / 255.0f );
		public Color fishHPColor = new Color( 192.0f / 255.0f, 61.0f / 255.0f, 61.0f / 255.0f );
		public Color fishHPTickColor = new Color( 192.0f / 255.0f, 61.0f / 255.0f, 61.0f / 255.0f );

		/// <summary>
		/// Color.white is (1,1,1,1) and Color.red is (1,0,0,1).
		/// </summary>
		public Color tensionOkay = Color.white;

		public Color tensionCritical = Color.red;

		/// <summary>
		/// Red and green are 0.66, and blue is 204/255, about 0.8.
		/// </summary>
		public Color fishGodDarken = new Color( 0.66f, 0.66f, 204.0f / 255.0f );

		public float waveCurrentMultiplier = 3.0f;

		public float distanceLabelAlpha = 0.5f;

		public float quitDelay = 1.0f;

		/// <summary>
		/// The defaults shrink with fish size, from 0.28 down to 0.07. GetRealLength returns one of
		/// these four values for each FishSize.
		/// </summary>
		public float largeFishRealLength = 0.28f;
		public float mediumFishRealLength = 0.23f;
		public float smallFishRealLength = 0.13f;
		public float tinyFishRealLength = 0.07f;

		public float fishHpBarOffset = 1.2f;
		/// <summary>
		/// By default the right threshold sits 10 above the left one.
		/// </summary>
		public float leftAngleThreshold = 85.0f;
		public float rightAngleThreshold = 95.0f;
		public float fadeBackFromFightDuration = 3.0f;

		public float tapToCastPrompt = 3.0f;

		public float brokeLineDelayedRodRepair = 1.0f;

		public float fishEffortSpeed = 1.6f;
		public float minimumWanderAnimSpeed = 0.66f;
		public float fightingAnimSpeed = 1.0f;
		public float hookedNotFightingAnimSpeed = 0.8f;

		public float trollingBobberRippleDistance = 0.2f;

		public float fishStartleHealthHit = 0.1f;

		public int fishFighterCount = 3;

		/// <summary>
		/// Each low and high pair below marks the two ends of a range, and every default keeps low
		/// below high.
		/// </summary>
		[Tooltip( "Min pitch of the tension sound loop" )]
		public float lowTensionPitch = 0.8f;
		[Tooltip( "Max pitch of the tension sound loop" )]
		public float highTensionPitch = 1.6f;

		[Tooltip( "Min pitch of the cast indicator sound loop" )]
		public float lowCastIndicatorPitch = 0.9f;
		[Tooltip( "Max pitch of the cast indicator sound loop" )]
		public float highCastIndicatorPitch = 1.3f;

		[Tooltip( "Max pitch of the cast arc sound loop" )]
		public float lowCastArcPitch = 0.9f;
		[Tooltip( "Max pitch of the cast arc sound loop" )]
		public float highCastArcPitch = 1.3f;
		[Tooltip( "Min volume of the cast arc sound loop" )]
		public float lowCastArcVolume = 0.5f;
		[Tooltip( "Max volume of the cast arc sound loop" )]
		public float highCastArcVolume = 1.0f;

		[Tooltip( "To simulate getting closer to the water, how fast the water sounds increase as Dash walks to the dock" )]
		public float waterVolumeIncreaseRate = 0.33f;

		[Tooltip( "The minimum amount of drooping the fishing line can do" )]
		public float noTensionLineDroopMinimum = 0.5f;
		[Tooltip( "How much the fishing line droops relative to the cast distance" )]
		public float droopToDistanceRatio = 0.05f;

		[Tooltip( "How much the cast distance adds to the arc (will always use above minimum if lower)" )]
		public float bobberDistanceToArcRatio = 0.33f;
		[Tooltip( "How many points to use on the bezier curve for drawing the arc" )]
		public int bobberArcIterations = 10;

		[Tooltip( "The darkness of the bobbers shadow on the water" )]
		public float bobberShadowAlpha = 0.8f;

		public float bobberRippleInterval = 0.33f;

		public float bobberReelInSpeed = 1.66f;

		public float nibbleShakeDelay = 0.1f;

		[Header( "Fish Lure Intrigue" )]

		[Tooltip( "The bonus to intrigue when the fish first notices the lure" )]
		public float noticeLureIntrigueBonus = 0.1f;
		[Tooltip( "The distance a fish hangs back when they have taken interest in the lure" )]
		public float interestedLurkDistance = 1.0f;
		[Tooltip( "The value to compare the fishes curiosity against when they go to finally bite" )]
		public float loseInterestChanceThreshold = 3.0f;
		[Tooltip( "The time period we use to monitor how active the bobber has been" )]
		public float bobberMoveRecordDuration = 5.0f;
		[Tooltip( "The percent threshold for what we consider 'low' activity" )]
		public float lowMovement = 0.2f;
		[Tooltip( "The percent threshold for what we consider 'High' activity (mid is in between)" )]
		public float highMovement = 0.8f;

		public float nibblingLoseInterestTime = 5.0f;
		public float nibbleLoseInterestDistance = 1.0f;

		[Tooltip( "The bonus to intrigue when the lure first enters the water" )]
		public float bobberLandIntrigueBonus = 0.1f;
		[Tooltip( "The length the intrigue bonus lasts after entering the water" )]
		public float bobberLandIntrigueTime = 0.3f;

		[Tooltip( "How much tension is recovered while a fish is not actively fighting" )]
		public float rodRecoveryRate = 0.33f;

		public float castDamage = 0.04f;

		public float rodRepairRefillRate = 0.66f;

		public float rodRepairPitchLow = 0.8f;
		public float rodRepairPitchHigh = 1.2f;

		public float rodDurabilityDepletionRate = 0.2f;
		public float rodDurabilityDepletionPause = 2.0f;

		[Header( "Biting" )]
		[Tooltip( "The amount of bite values that need to occur for the fish to bite" )]
		public float biteThreshold = 0.95f;
		[Tooltip( "The percent of already occured bite value that's added each nibble. This helps to limit the maximum number of nibbles without requiring a hard value" )]
		public float compoundingBiteChance = 0.05f;
		[Tooltip( "The bonus to health depletion the player recieves if they act quickly on a bite" )]
		public float firstBiteBonus = 0.1f;
		[Tooltip( "The minimum distance from the player the fish can move to when they bite" )]
		public float biteDistanceMinimum = 2.66f;
		/// <summary>
		/// The defaults give a reel distance range of 1.5 to 10, so the minimum should stay below
		/// the maximum.
		/// </summary>
		[Tooltip( "The smallest distance the reel can get before pulling a fish in" )]
		public float reelDistanceMinimum = 1.5f;
		[Tooltip( "The furthest distance the reel can get before letting a fish go" )]
		public float reelDistanceMaximum = 10.0f;
		[Tooltip( "Fish fighing rotation bonus" )]
		public float fightRotationBonus = 25.0f;

		[Header( "Fish Behavior" )]
		public float fishAcceleration;
		public float fishTopSpeed;
		public float fishDrag;

		[Tooltip( "The speed a fish backs away from the lure while nibbling")]
		public float backAwaySpeedFactor = -1.0f;
		[Tooltip( "The basic speed adjustment" )]
		public float baseSpeedFactor = 1.0f;
		[Tooltip( "The speed factor for when the fish is moving in to nibble the bait" )]
		public float nibblingSpeedFactor = 2.0f;
		[Tooltip( "The speed factor for when the fish is being pulled in" )]
		public float reelInSpeedFactor = 0.1f;

		public float fishRotationalAcceleration;
		public float fishRotationTopSpeed;
		public float fishRotationDrag;
		public float fishFightRotationDrag;

		[Tooltip( "How often while fighting the fish changes its fighting direction (purely visual)" )]
		public float fightingPointChangeInterval = 1.2f;
		public float goalPointDistanceThreshold;

		[Tooltip( "How much the flow of the waters current effects the fish")]
		public float fishCurrentReduction = 0.25f;

		public float submergeFadeTime;
		public float submergeFadeAlpha;
		public float fishingCameraYOffset;

		[Header( "Casting" )]
		[Tooltip( "The distance that the lure can possibly be flung" )]
		public float maxCastDistance;
		[Tooltip( "The max distance that the player can slide their thumb away from dash while casting" )]
		public float maxCastSlideRadius;

		/// <summary>
		/// Unity does not serialize private Dictionary fields, so this starts null on each loaded
		/// asset and GetFishCurveById fills it on demand.
		/// </summary>
		private Dictionary<int, FishCurve> _fishCurveLookup;

		[Tooltip( "How quickly the bobber flies to its destination while being cast" )]
		public float castSpeed;
		public AnimationCurve castCurve;

		public FishCurve GetFishCurveById( int id )
		{
			// Built only on the first call. Dictionary.Add throws if two FishCurve entries share
			// an id, and fishCurves must already be assigned.
			if( _fishCurveLookup == null )
			{
				_fishCurveLookup = new Dictionary<int, FishCurve>();
				for(int i = 0; i < fishCurves.Length; ++i )
				{
					_fishCurveLookup.Add( fishCurves[i].id, fishCurves[i] );
				}
			}

			FishCurve curve = null;
			// TryGetValue leaves curve null when the id is missing, so an unknown id returns null
			// instead of throwing.
			_fishCurveLookup.TryGetValue( id, out curve );

			return curve;
		}

		/// <summary>
		/// Picks the length field that matches the size. For example, FishSize.Small gives
		/// smallFishRealLength, 0.13 by default. Any value other than the four sizes handled
		/// returns 0.
		/// </summary>
		public float GetRealLength( FishSize fs ) 
		{
			switch( fs )
			{
				case FishSize.Large:
					return largeFishRealLength;
				case FishSize.Medium:
					return mediumFishRealLength;
				case FishSize.Small:
					return smallFishRealLength;
				case FishSize.Tiny:
					return tinyFishRealLength;
				default:
					return 0.0f;
			}
		}

		/// <summary>
		/// Maps each size to its shadow animation set. Any other value returns null, so callers
		/// need a null check before calling AssignAnimations on the result.
		/// </summary>
		public FishAnimations GetFishAnimation( FishSize fs )
		{
			switch( fs )
			{
				case FishSize.Large:
					return largeFishShadow;
				case FishSize.Medium:
					return mediumFishShadow;
				case FishSize.Small:
					return smallFishShadow;
				case FishSize.Tiny:
					return tinyFishShadow;
				default:
					return null;
			}
		}
	}
}
