using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class CmpDialogButton : TinyCmp
    {
        #region Variables
        // Static
        private const string CMP_NAME = "CmpDialogButton";
        private static GameObject prefab = null;

            // Instafind
    	[NonSerialized]
    	public bool instafound = false;

	[NonSerialized]public BoxCollider2D CmpDialogButton_BoxCollider2D;
	[NonSerialized]public TinyButton CmpDialogButton_TinyButton;
	[NonSerialized]public TinyLabel ButtonLabel_TinyLabel;
	[NonSerialized]public Transform CmpDialogButton_T;
	[NonSerialized]public Transform ButtonLabel_T;
	[NonSerialized]public UILabel ButtonLabel_UILabel;
	[NonSerialized]public UISprite CmpDialogButton_UISprite;
	
                  // Instance
        #endregion

        # region MonoBehaviour Methods
        private void Instafind()
        {


			Dictionary<string, Component> dic;
			InstaFinderUtils.DicAll(gameObject, out dic);
				instafound = true;

			CmpDialogButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "CmpDialogButton_BoxCollider2D", dic);
			CmpDialogButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "CmpDialogButton_TinyButton", dic);
			ButtonLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ButtonLabel_TinyLabel", dic);
			CmpDialogButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpDialogButton_T", dic);
			ButtonLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ButtonLabel_T", dic);
			ButtonLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ButtonLabel_UILabel", dic);
			CmpDialogButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CmpDialogButton_UISprite", dic);
        }
        #endregion

        #region Public API Methods
        /// <summary>
		/// Spawn factory for this component. Parent is only set at creation.
		/// </summary>
		/// <param name="parent">Transform to parent this component to at creation.</param>
		public static CmpDialogButton Spawn(Transform parent)
		{
			// Get /////////////////////////////
			CmpDialogButton result = UIComponents.ObjFromPrefab<CmpDialogButton>(ref prefab, CMP_NAME, parent) as CmpDialogButton;
			
			// Initialize ////////////////////////////////
			if(!result.instafound)
			{
				result.Instafind();
			}

			// Go //////////////////////
			return result;
		}

        public void SetContent(ChoiceButtonColor buttonColor, string localizationToken, int choiceId)
        {
            ButtonLabel_TinyLabel.Token = localizationToken;
            CmpDialogButton_TinyButton.clickCallback = () => { PopupDialog.Instance.ChoiceMade(choiceId);  };
            switch (buttonColor)
            {
                case ChoiceButtonColor.Blue:
                    CmpDialogButton_UISprite.spriteName = "button_small_blue";
                    ButtonLabel_TinyLabel.Stroke = UILabelStrokeType.Blue;
                    break;
                case ChoiceButtonColor.LightBlue:
                    CmpDialogButton_UISprite.spriteName = "button_small_lightblue";
                    ButtonLabel_TinyLabel.Stroke = UILabelStrokeType.Blue;
                    break;
                case ChoiceButtonColor.Green:
                    CmpDialogButton_UISprite.spriteName = "button_small_green";
                    ButtonLabel_TinyLabel.Stroke = UILabelStrokeType.DarkGreen;
                    break;
                case ChoiceButtonColor.Red:
                    CmpDialogButton_UISprite.spriteName = "button_small_red";
                    ButtonLabel_TinyLabel.Stroke = UILabelStrokeType.Red;
                    break;
                case ChoiceButtonColor.Yellow:
                    CmpDialogButton_UISprite.spriteName = "button_small_yellow";
                    ButtonLabel_TinyLabel.Stroke = UILabelStrokeType.Brown;
                    break;


            }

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
