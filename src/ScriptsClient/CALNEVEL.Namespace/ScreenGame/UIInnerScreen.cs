using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Base of the inner screens of ScreenGame (loaded from Resources/UI/InnerScreens/&lt;InnerScreenType&gt;),
	/// which ScreenGame creates once, ticks, initializes when shown and asks for new notifications.
	/// </summary>
	public class UIInnerScreen : MonoBehaviour
	{
		[NonSerialized] public int index;
		[NonSerialized] public bool initialized;
		[NonSerialized] public Transform cachedTransform;
		[NonSerialized] public UIWidget main;

		void CacheComponents()
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
				main = GetComponent<UIWidget>();
			}
		}

		public virtual void Init()
		{
			CacheComponents();
			SetAlpha(1f);
		}

		public virtual void Tick(float dt)
		{
			CacheComponents();
		}

		public virtual bool CheckForNewNotifications()
		{
			return false;
		}

		public virtual void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			TinyLabel[] labels = GetComponentsInChildren<TinyLabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].LocalizationChanged();
			}
		}

		public void SetAlpha(float alpha)
		{
			CacheComponents();
			main.alpha = alpha;
		}
	}
}
