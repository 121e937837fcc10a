using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace CALNEVEL
{
    public class CmpAdditionalSetting : TinyCmp
    {
        #region Variables
        // Static
        private const string CMP_NAME = "CmpAdditionalSetting";
        private static GameObject prefab = null;

            // Instafind
    	[NonSerialized]
    	public bool instafound = false;

	[NonSerialized]public BoxCollider2D ToggleSettingButton_BG_BoxCollider2D;
	[NonSerialized]public TinyButton ToggleSettingButton_BG_TinyButton;
	[NonSerialized]public TinyLabel SettingName_TinyLabel;
	[NonSerialized]public Transform CmpAdditionalSetting_T;
	[NonSerialized]public Transform Backing_T;
	[NonSerialized]public Transform ToggleSettingButton_On_T;
	[NonSerialized]public Transform ToggleSettingButton_BG_T;
	[NonSerialized]public Transform SettingName_T;
	[NonSerialized]public Transform ToggleOff_T;
	[NonSerialized]public Transform ButtonRed_T;
	[NonSerialized]public Transform ButtonGreen_T;
	[NonSerialized]public Transform ToggleOn_T;
	[NonSerialized]public UIDragScrollView ToggleSettingButton_BG_UIDragScrollView;
	[NonSerialized]public UILabel SettingName_UILabel;
	[NonSerialized]public UISprite Backing_UISprite;
	[NonSerialized]public UISprite ToggleSettingButton_On_UISprite;
	[NonSerialized]public UISprite ToggleSettingButton_BG_UISprite;
	[NonSerialized]public UISprite ButtonRed_UISprite;
	[NonSerialized]public UISprite ButtonGreen_UISprite;
	
                  // Instance

        private string _textToken;
        private bool _enabled;
        private bool canPress;
        private Coroutine cr;
        private Action<bool> _onChange;
        #endregion

        # region MonoBehaviour Methods
        private void Instafind()
        {


			Dictionary<string, Component> dic;
			InstaFinderUtils.DicAll(gameObject, out dic);
				instafound = true;

			ToggleSettingButton_BG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "ToggleSettingButton_BG_BoxCollider2D", dic);
			ToggleSettingButton_BG_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ToggleSettingButton_BG_TinyButton", dic);
			SettingName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "SettingName_TinyLabel", dic);
			CmpAdditionalSetting_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpAdditionalSetting_T", dic);
			Backing_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Backing_T", dic);
			ToggleSettingButton_On_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToggleSettingButton_On_T", dic);
			ToggleSettingButton_BG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToggleSettingButton_BG_T", dic);
			SettingName_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SettingName_T", dic);
			ToggleOff_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToggleOff_T", dic);
			ButtonRed_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ButtonRed_T", dic);
			ButtonGreen_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ButtonGreen_T", dic);
			ToggleOn_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ToggleOn_T", dic);
			ToggleSettingButton_BG_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "ToggleSettingButton_BG_UIDragScrollView", dic);
			SettingName_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "SettingName_UILabel", dic);
			Backing_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Backing_UISprite", dic);
			ToggleSettingButton_On_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ToggleSettingButton_On_UISprite", dic);
			ToggleSettingButton_BG_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ToggleSettingButton_BG_UISprite", dic);
			ButtonRed_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ButtonRed_UISprite", dic);
			ButtonGreen_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ButtonGreen_UISprite", dic);
        }
        #endregion

        #region Public API Methods
        /// <summary>
		/// Spawn factory for this component. Parent is only set at creation.
		/// </summary>
		/// <param name="parent">Transform to parent this component to at creation.</param>
		public static CmpAdditionalSetting Spawn(Transform parent)
		{
			// Get /////////////////////////////
			CmpAdditionalSetting result = UIComponents.ObjFromPrefab<CmpAdditionalSetting>(ref prefab, CMP_NAME, parent) as CmpAdditionalSetting;
			
			// Initialize ////////////////////////////////
			if(!result.instafound)
			{
				result.Instafind();
                result.ToggleSettingButton_BG_TinyButton.clickCallback = result.ToggleSetting;
                result.canPress = true;
			}

            // Go //////////////////////
			return result;
		}

        public void SetContent(string textToken, Action<bool> callback, bool enabled)
        {
            _textToken = textToken;
            _enabled = enabled;
            _onChange = callback;
            RefreshText();
            RefreshContent();
        }

        // Refreshers
        private void RefreshText()
        {
            SettingName_UILabel.text = Game.TEXT(_textToken);
        }

        public override void LocalizationChanged(LocalizedLanguage newLanguage)
        {
            base.LocalizationChanged(newLanguage);
            RefreshText();
        }

        public void ToggleSetting()
        {
            _enabled = !_enabled;
            if (_onChange != null) _onChange(_enabled);
            RefreshContent();
        }

        public void RefreshContent()
        {
            if (canPress)
            {
                if (cr != null) Game.StopCR(cr);
                cr = Game.StartCR(ToggleSettingVisual(_enabled));

                float opac = _enabled ? 1 : 0;
                ToggleSettingButton_On_UISprite.alpha = opac;
                }
        }

        public IEnumerator ToggleSettingVisual(bool enabled)
        {
            canPress = false;

            
            Utils.Coroutines.Pop(CmpAdditionalSetting_T);
            if (enabled)
            {
                Audio.PlaySound(SoundFXType.UiClickPositive);
                yield return Utils.Coroutines.Fade(ToggleSettingButton_On_UISprite, 0f, 1f, 0.1f);
            }
            else
            {
                yield return Utils.Coroutines.Fade(ToggleSettingButton_On_UISprite, 1f, 0f, 0.1f);
            }
               



            cr = null;
            canPress = true;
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
