using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Base of every screen, sub screen and popup that UI loads from a prefab and drives:
	/// SetContent(request) then Init() starts the transition in, Close() starts the transition out,
	/// and once the screen is NotActive UI turns it off and forgets it.
	/// </summary>
	public class UIBase : MonoBehaviour
	{
		public enum State
		{
			NotActive,
			TransIn,
			Active,
			TransOut,
			Stable = Active
		}

		public static float windowTransSpeed = 0.3f;
		public const float DIM_ALPHA = 0.75f;

		public UIPosition transInPos = UIPosition.None;
		public UIPosition transOutPos = UIPosition.None;
		public AnimationCurve transOutCurve;

		[NonSerialized] public UIType type;
		[NonSerialized] public UISubType subType;
		[NonSerialized] public State state = State.NotActive;
		[NonSerialized] public bool hasFocus;
		[NonSerialized] public UIPanel panel;
		[NonSerialized] public Transform cachedTransform;
		[NonSerialized] public float eventBodyTransparency = 1f;
		[NonSerialized] public Vector2 dimentions;

		Queue<CmpEventContent> _queuedEvents = new Queue<CmpEventContent>();
		CmpEvent _shownEvent;
		Dictionary<UIRect, Vector2> _originalAnchors = new Dictionary<UIRect, Vector2>();

		// fills the public component fields named like the finder's keys ("Object_Type", "Object_T") from this screen's objects
		protected void InstaFindFields()
		{
			Dictionary<string, Component> found;
			InstaFinderUtils.DicAll(gameObject, out found);
			FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			for (int i = 0; i < fields.Length; i++)
			{
				Component component;
				if (typeof(Component).IsAssignableFrom(fields[i].FieldType) && found.TryGetValue(fields[i].Name, out component)
					&& fields[i].FieldType.IsInstanceOfType(component))
				{
					fields[i].SetValue(this, component);
				}
			}
		}

		void CacheComponents()
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
				panel = GetComponent<UIPanel>();
			}
		}

		public virtual void SetContent(UIRequest request)
		{
			CacheComponents();
		}

		public virtual void Preload()
		{
			CacheComponents();
			panel.alpha = 0f;
		}

		public virtual void Init()
		{
			CacheComponents();
			panel.alpha = 1f;
			state = State.TransIn;
			StartCoroutine(TransitionInCR());
		}

		IEnumerator TransitionInCR()
		{
			OpenSound();
			yield return StartCoroutine(TransInCR());
			if (state == State.TransIn)
			{
				state = State.Active;
			}
		}

		public virtual void Close()
		{
			if (state == State.TransOut || state == State.NotActive)
			{
				return;
			}
			hasFocus = false;
			state = State.TransOut;
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(TransitionOutCR());
			}
			else
			{
				Closed();
			}
		}

		// a screen closes behind a transition (its TransOutCR shows the screen before it); a sub screen or popup just closes
		public void FancyClose()
		{
			if (type != UIType.Screen || UI.previousScreen == null || UI.previousScreen == this)
			{
				Close();
				return;
			}
			CmpTransition.Spawn(0, UI.MousePosWorld, Close, () => state == State.NotActive);
		}

		// done a frame later at the soonest, as UI still holds the closing screen when it shows the next one
		IEnumerator TransitionOutCR()
		{
			CloseSound();
			yield return null;
			yield return StartCoroutine(TransOutCR());
			Closed();
		}

		void Closed()
		{
			ClearEvents();
			Cleanup();
			state = State.NotActive;
			// a screen the next one took over from without UI closing it turns itself off
			if (UI.activeScreen != this && UI.activeSubscreen != this && UI.activePopup != this)
			{
				gameObject.SetActive(false);
			}
		}

		public virtual IEnumerator TransInCR()
		{
			if (transInPos != UIPosition.None)
			{
				yield return MoveInCR(cachedTransform);
			}
		}

		public virtual IEnumerator TransOutCR()
		{
			if (transOutPos != UIPosition.None)
			{
				yield return MoveOutCR(cachedTransform);
			}
		}

		public virtual void Cleanup()
		{
			_queuedEvents.Clear();
		}

		public virtual void Tick(float dt)
		{
			if (_shownEvent == null && _queuedEvents.Count > 0 && state == State.Active)
			{
				ShowEvent(_queuedEvents.Dequeue());
			}
		}

		public virtual void SetFocus(bool focus)
		{
			hasFocus = focus && state == State.Active;
		}

		public virtual bool SceneCanBeClicked()
		{
			return true;
		}

		public virtual void OpenSound()
		{
			if (transInPos != UIPosition.None)
			{
				Audio.PlaySound(SoundFXType.UiSwipeHorizontal);
			}
		}

		public virtual void CloseSound()
		{
			if (transOutPos != UIPosition.None)
			{
				Audio.PlaySound(SoundFXType.UiSwipeHorizontal);
			}
		}

		public virtual void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			TinyLabel[] labels = GetComponentsInChildren<TinyLabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].LocalizationChanged();
			}
		}

		// child panels render in the same layer as the screen's own panel
		public virtual void SetAlternateSortOrder()
		{
			UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
			for (int i = 0; i < panels.Length; i++)
			{
				if (panels[i] != panel)
				{
					panels[i].sortingOrder = panel.sortingOrder;
				}
			}
		}

		public virtual void SetTopAndBottomAnchors()
		{
			CacheComponents();
			panel.UpdateAnchors();
		}

		// moves a widget's anchors by the offset of the safe area, from its prefab values: a bottom anchored widget up by
		// UI.BOTTOM_BAR_OFFSET, a top anchored one down by UI.TOP_BAR_OFFSET (negative)
		public void OffsetTopAndBottomAnchors(UIRect rect, int offset)
		{
			Vector2 original;
			if (!_originalAnchors.TryGetValue(rect, out original))
			{
				original = new Vector2(rect.bottomAnchor.absolute, rect.topAnchor.absolute);
				_originalAnchors[rect] = original;
			}
			rect.bottomAnchor.absolute = (int)original.x + offset;
			rect.topAnchor.absolute = (int)original.y + offset;
			rect.UpdateAnchors();
		}

		public Vector3 TransInPos()
		{
			return OffScreenPos(transInPos);
		}

		public Vector3 TransOutPos()
		{
			return OffScreenPos(transOutPos);
		}

		static Vector3 OffScreenPos(UIPosition position)
		{
			Vector2 size = UI.cachedSize;
			float x = 0f;
			float y = 0f;
			switch (position)
			{
				case UIPosition.BottomLeft:
				case UIPosition.MidLeft:
				case UIPosition.TopLeft:
					x = -size.x;
					break;
				case UIPosition.BottomRight:
				case UIPosition.MidRight:
				case UIPosition.TopRight:
					x = size.x;
					break;
			}
			switch (position)
			{
				case UIPosition.BottomLeft:
				case UIPosition.BottomCenter:
				case UIPosition.BottomRight:
					y = -size.y;
					break;
				case UIPosition.TopLeft:
				case UIPosition.TopCenter:
				case UIPosition.TopRight:
					y = size.y;
					break;
			}
			return new Vector3(x, y, 0f);
		}

		public IEnumerator MoveInCR(Transform target)
		{
			target.localPosition = TransInPos();
			yield return Coroutines.Move(target, TransInPos(), Vector3.zero, windowTransSpeed, UI.curves.transIn);
		}

		public IEnumerator MoveOutCR(Transform target)
		{
			yield return Coroutines.Move(target, target.localPosition, TransOutPos(), windowTransSpeed, transOutCurve);
		}

		public IEnumerator FadeInDimCR(UISprite dim, float delay = 0f)
		{
			UI.SetMaxDimensions(dim);
			dim.alpha = 0f;
			yield return Coroutines.Fade(dim, 0f, DIM_ALPHA, windowTransSpeed, null, delay);
		}

		public IEnumerator FadeOutDimCR(UISprite dim, float delay = 0f)
		{
			yield return Coroutines.Fade(dim, dim.alpha, 0f, windowTransSpeed, null, delay);
		}

		public void QueueEvent(string title, string body, UIAnimationType animType = UIAnimationType.NONE, float showTime = 3f, Action onDoneShowingEvent = null)
		{
			QueueEvent(new CmpEventContent
			{
				title = title,
				body = body,
				animType = animType,
				showTime = showTime,
				OnDoneShowingEvent = onDoneShowingEvent
			});
		}

		public void QueueEvent(CmpEventContent content)
		{
			_queuedEvents.Enqueue(content);
		}

		void ShowEvent(CmpEventContent content)
		{
			CacheComponents();
			Action onDone = content.OnDoneShowingEvent;
			content.bodyTransparency = eventBodyTransparency;
			content.OnDoneShowingEvent = () =>
			{
				ClearEvents();
				if (onDone != null)
				{
					onDone();
				}
			};
			_shownEvent = CmpEvent.Spawn(cachedTransform);
			_shownEvent.Show(content);
		}

		void ClearEvents()
		{
			if (_shownEvent != null)
			{
				_shownEvent.Destroy();
				_shownEvent = null;
			}
		}
	}
}
