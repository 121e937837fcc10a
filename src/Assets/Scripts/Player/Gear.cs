using UnityEngine;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public class Gear : MonoBehaviour
	{
		public Player Player;

		[System.NonSerialized]
		public TinyAnimator tinyAnimator;
		[System.NonSerialized]
		public PaletteRenderer paletteRenderer;

		private GearDef _gearDef;
		private bool _animationsAdded;

		public GearDef GearDef
		{
			get { return _gearDef; }
		}

		public void Init()
		{
			tinyAnimator = GetComponent<TinyAnimator>();
			paletteRenderer = GetComponent<PaletteRenderer>();
			paletteRenderer.Init();
			if (!_animationsAdded)
			{
				_animationsAdded = true;
				TinyAnimator.AppendPlayerAnimations(tinyAnimator, "character");
			}
		}

		public bool IsEmpty()
		{
			return _gearDef == null;
		}

		public void SetGearDef(GearDef gearDef)
		{
			_gearDef = gearDef;
			gameObject.SetActive(gearDef != null);
			if (gearDef != null)
			{
				tinyAnimator.spriteSheet = SpriteSheetCache.GetSpriteSheetForGearDef(gearDef);
				SetVariation(gearDef.paletteVariation);
			}
		}

		public void SetVariation(int variation)
		{
			paletteRenderer.variation = variation;
			paletteRenderer.ApplyVariation();
		}
	}
}
