using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The popup showing something new the player got. When it closes, onRequestComplete gets the new thing.
	/// A request queued for a screen waits until that screen is shown.
	/// </summary>
	public class PopupNewThing : UIBase
	{
		public static Action<object> onRequestComplete;

		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		PopupNewThingRequest _request;

		public static void QueueNewThing(PopupNewThingRequest request)
		{
			if (request.queuedFor == UISubType.None || UI.IsScreenActive(request.queuedFor))
			{
				UI.PopupRequests.Enqueue(request);
			}
			else
			{
				Game.StartCR(WaitForScreenCR(request));
			}
		}

		static IEnumerator WaitForScreenCR(PopupNewThingRequest request)
		{
			while (!UI.IsScreenActive(request.queuedFor))
			{
				yield return null;
			}
			UI.PopupRequests.Enqueue(request);
		}

		void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("PopupNewThing", "BGDim_UISprite", d);
			Window_T = InstaFinderUtils.SetField<Transform>("PopupNewThing", "Window_T", d);
			Name_UILabel = InstaFinderUtils.SetField<UILabel>("PopupNewThing", "Name_UILabel", d);
			Icon_UISprite = InstaFinderUtils.SetField<UISprite>("PopupNewThing", "Icon_UISprite", d);
			OkButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupNewThing", "OkButton_TinyButton", d);
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as PopupNewThingRequest;
			if (_request != null)
			{
				Name_UILabel.text = _request.name;
				Icon_UISprite.atlas = _request.iconAtlas;
				Icon_UISprite.spriteName = _request.iconName;
				Icon_UISprite.MakePixelPerfect();
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			object thing = _request != null ? _request.thing : null;
			_request = null;
			if (onRequestComplete != null)
			{
				onRequestComplete(thing);
			}
		}
	}
}
