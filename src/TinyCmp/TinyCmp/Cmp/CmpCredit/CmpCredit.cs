using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class CmpCredit : TinyCmp
    {

        #region Variables
        // Static
        private const string CMP_NAME = "CmpCredit";
        private static GameObject prefab = null;

        // Instafind
        [NonSerialized]
        public bool instafound = false;

        [NonSerialized] public TinyLabel PositionLabel_TinyLabel;
        [NonSerialized] public TinyLabel NameLabel_TinyLabel;
        [NonSerialized] public Transform CmpCredit_T;
        [NonSerialized] public Transform PositionLabel_T;
        [NonSerialized] public Transform NameLabel_T;
        [NonSerialized] public Transform Logo_T;
        [NonSerialized] public UILabel PositionLabel_UILabel;
        [NonSerialized] public UILabel NameLabel_UILabel;
        [NonSerialized] public UISprite Logo_UISprite;

        // Instance
        private const float LABEL_HEIGHT = 12f;


        private static float _fadeInTime = 0f;
        private static float _fadeOutTime = 0f;
        private static AnimationCurve _curveIn;
        private static AnimationCurve _curveOut;

        private CreditDef _baseDef;
        private float _runningTime;
        private float _displayTime;
        private bool _fadeOutBegun = false;

        private Vector3 _logoDisplayOffset = new Vector3(35f, 0f, 0f);
        private Vector3 _positionDefaultLocation = new Vector3(0f, -6f, 0f);

        

        #endregion

        # region MonoBehaviour Methods
        private void Instafind()
        {


            Dictionary<string, Component> dic;
            InstaFinderUtils.DicAll(gameObject, out dic);
            instafound = true;

            PositionLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "PositionLabel_TinyLabel", dic);
            NameLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "NameLabel_TinyLabel", dic);
            CmpCredit_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpCredit_T", dic);
            PositionLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "PositionLabel_T", dic);
            NameLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NameLabel_T", dic);
            Logo_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Logo_T", dic);
            PositionLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "PositionLabel_UILabel", dic);
            NameLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "NameLabel_UILabel", dic);
            Logo_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Logo_UISprite", dic);
        }
        #endregion

        #region Public API Methods
        /// <summary>
        /// Spawn factory for this component. Parent is only set at creation.
        /// </summary>
        /// <param name="parent">Transform to parent this component to at creation.</param>
        public static CmpCredit Spawn(Transform parent)
        {
            // Get /////////////////////////////
            CmpCredit result = UIComponents.ObjFromPrefab<CmpCredit>(ref prefab, CMP_NAME, parent) as CmpCredit;
			
            // Initialize ////////////////////////////////
            if (!result.instafound)
            {
                result.Instafind();
            }

            // Go //////////////////////
            return result;
        }

        public static void SetFadeTimes()
        {
            _fadeInTime = Game.Def.creditsData.fadeInTime;
            _fadeOutTime = Game.Def.creditsData.fadeOutTime;
            _curveIn = Game.Def.creditsData.creditsInCurve;
            _curveOut = Game.Def.creditsData.creditsOutCurve;
        }

        public void SetContent(CreditDef def)
        {
            transform.SetActive(false);
            _baseDef = def;

            if (def.isGraphic)
            {
                Logo_T.SetActive(true);
                NameLabel_T.SetActive(false);

                Logo_UISprite.spriteName = def.name;
            }
            else
            {
                Logo_T.SetActive(false);
                NameLabel_T.SetActive(true);

                NameLabel_TinyLabel.SetColorAndStroke(def.nameColorType, def.nameStrokeType);
                NameLabel_UILabel.text = def.name;
            }

            PositionLabel_T.SetActive(true);
            PositionLabel_TinyLabel.SetColorAndStroke(def.positionColorType, def.positionStrokeType);
            PositionLabel_UILabel.text = LocalizationManager.GetText(def.position);

            _runningTime = def.displayTime + _fadeInTime + _fadeOutTime;
        }

        public void ShowCredit(bool right)
        {
            if (_baseDef.isGraphic)
            {
                Game.StartCR(Utils.Coroutines.Fade(Logo_UISprite, 0, 1, _fadeInTime, _curveIn));
                Game.StartCR(Utils.Coroutines.Fade(PositionLabel_UILabel, 0, 1, _fadeInTime, _curveIn));

                Logo_T.localPosition = right ? _logoDisplayOffset : _logoDisplayOffset * -1f;
                UISpriteData d = Logo_UISprite.GetAtlasSprite();
                Logo_UISprite.width = d.width;
                Logo_UISprite.height = d.height;

                PositionLabel_UILabel.alignment = NGUIText.Alignment.Center;
                PositionLabel_T.localPosition = Logo_T.localPosition + new Vector3(0, LABEL_HEIGHT + d.height * 0.5f);
                Logo_T.SetActive(true);
            }
            else
            {
                Game.StartCR(Utils.Coroutines.Fade(PositionLabel_UILabel, 0, 1, _fadeInTime, _curveIn));
                Game.StartCR(Utils.Coroutines.Fade(NameLabel_UILabel, 0, 1, _fadeInTime, _curveIn));

                NameLabel_UILabel.alignment = right ? NGUIText.Alignment.Right : NGUIText.Alignment.Left;
                PositionLabel_UILabel.alignment = NameLabel_UILabel.alignment;

                NameLabel_T.SetActive(true);
                PositionLabel_T.localPosition = _positionDefaultLocation;
            }

            PositionLabel_T.SetActive(true);
            _displayTime = 0;
            _fadeOutBegun = false;
            transform.SetActive(true);
        }

        public bool Tick(float dt)
        {
            _displayTime += dt;
            if(_displayTime >= _runningTime)
            {
                transform.SetActive(false);
                return false;
            }

            if(!_fadeOutBegun && _displayTime >= _fadeInTime + _baseDef.displayTime)
            {
                _fadeOutBegun = true;
                if (_baseDef.isGraphic)
                {
                    Game.StartCR(Utils.Coroutines.Fade(Logo_UISprite, 1, 0, _fadeOutTime, _curveOut));
                }
                else
                {
                    Game.StartCR(Utils.Coroutines.Fade(NameLabel_UILabel, 1, 0, _fadeOutTime, _curveOut));
                }
                Game.StartCR(Utils.Coroutines.Fade(PositionLabel_UILabel, 1, 0, _fadeOutTime, _curveOut));
            }
            return true;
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
