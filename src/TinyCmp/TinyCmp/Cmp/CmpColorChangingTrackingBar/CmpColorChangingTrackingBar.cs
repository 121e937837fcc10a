using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class CmpColorChangingTrackingBar : TinyCmp
    {
        #region Variables
        // Static
        private const string CMP_NAME = "CmpColorChangingTrackingBar";
        private static GameObject prefab = null;

            // Instafind
    	[NonSerialized]
    	public bool instafound = false;

	[NonSerialized]public Transform CmpColorChangingTrackingBar_T;
	[NonSerialized]public Transform TrackingBarContainer_T;
	[NonSerialized]public Transform TrackingBar_T;
	[NonSerialized]public Transform Icon_T;
	[NonSerialized]public UISlider TrackingBarContainer_UISlider;
	[NonSerialized]public UISprite TrackingBarContainer_UISprite;
	[NonSerialized]public UISprite TrackingBar_UISprite;
	[NonSerialized]public UISprite Icon_UISprite;
	
                  // Instance
        
            private Color _lowColor;
            private Color _highColor;
        #endregion

        # region MonoBehaviour Methods
        private void Instafind()
        {


			Dictionary<string, Component> dic;
			InstaFinderUtils.DicAll(gameObject, out dic);
				instafound = true;

			CmpColorChangingTrackingBar_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpColorChangingTrackingBar_T", dic);
			TrackingBarContainer_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TrackingBarContainer_T", dic);
			TrackingBar_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TrackingBar_T", dic);
			Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Icon_T", dic);
			TrackingBarContainer_UISlider = InstaFinderUtils.SetField<UISlider>(CMP_NAME, "TrackingBarContainer_UISlider", dic);
			TrackingBarContainer_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TrackingBarContainer_UISprite", dic);
			TrackingBar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TrackingBar_UISprite", dic);
			Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
        }
        #endregion

        #region Public API Methods
        /// <summary>
		/// Spawn factory for this component. Parent is only set at creation.
		/// </summary>
		/// <param name="parent">Transform to parent this component to at creation.</param>
		public static CmpColorChangingTrackingBar Spawn(Transform parent)
		{
			// Get /////////////////////////////
			CmpColorChangingTrackingBar result = UIComponents.ObjFromPrefab<CmpColorChangingTrackingBar>(ref prefab, CMP_NAME, parent) as CmpColorChangingTrackingBar;
			
			// Initialize ////////////////////////////////
			if(!result.instafound)
			{
				result.Instafind();
			}

			// Go //////////////////////
			return result;
		}

        public void SetContent(Color lowColor, Color highColor)
        {
            _lowColor = lowColor;
            _highColor = highColor;
            TrackingBar_UISprite.color = lowColor;
        }

        public void SetPercent(float percent)
        {
            percent = Mathf.Clamp01(percent);
            TrackingBar_UISprite.fillAmount = percent;
            TrackingBar_UISprite.color = Color.Lerp(_lowColor, _highColor, percent);
        }


        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);

        }
        #endregion

        #region Private Methods
        #endregion
    }
}
