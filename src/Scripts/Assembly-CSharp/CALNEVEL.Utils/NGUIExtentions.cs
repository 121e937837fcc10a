using System;
using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	// the game's helpers on NGUI widgets, grids and tweens
	public static class NGUIExtentions
	{
		public static Bounds GetWorldBounds(this UIWidget widget)
		{
			Vector3[] corners = widget.worldCorners;
			Bounds bounds = new Bounds(corners[0], Vector3.zero);
			bounds.Encapsulate(corners[2]);
			return bounds;
		}

		public static IEnumerator Fade(this UIWidget widget, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action onFinished = null)
		{
			return Coroutines.Fade(widget, from, to, time, curve, delay, onFinished);
		}

		// shows a few glints (between minCount and maxCount) at random points of the sprite, one every interval seconds
		public static void Sparkle(this UISprite sprite, int minCount, int maxCount, float interval)
		{
			Game.StartCR(SparkleCR(sprite, UnityEngine.Random.Range(minCount, maxCount + 1), interval));
		}

		static IEnumerator SparkleCR(UISprite sprite, int count, float interval)
		{
			UIAnimationType[] glints = { UIAnimationType.EmberOfLightGlint1, UIAnimationType.EmberOfLightGlint2, UIAnimationType.EmberOfLightGlint3, UIAnimationType.EmberOfLightGlint4 };
			for (int i = 0; i < count && sprite != null; i++)
			{
				Bounds b = sprite.GetWorldBounds();
				Vector3 pos = new Vector3(UnityEngine.Random.Range(b.min.x, b.max.x), UnityEngine.Random.Range(b.min.y, b.max.y), b.center.z);
				UI.ShowAnimationAt(sprite.transform.parent, pos, glints[UnityEngine.Random.Range(0, glints.Length)], sprite.depth + 1);
				yield return new WaitForSeconds(interval);
			}
		}

		// fills the grid with one sprite of the atlas per name (replacing what it held), size by size pixels
		public static void PopulateWithSprites(this UIGrid grid, UIAtlas atlas, string[] spriteNames, int size)
		{
			Transform gridT = grid.transform;
			gridT.DestroyAllChildren();
			UIWidget parentWidget = null;
			for (Transform t = gridT; t != null && parentWidget == null; t = t.parent)
			{
				parentWidget = t.GetComponent<UIWidget>();
			}
			int depth = parentWidget != null ? parentWidget.depth + 1 : 1;
			for (int i = 0; i < spriteNames.Length; i++)
			{
				GameObject go = new GameObject(spriteNames[i]);
				go.layer = grid.gameObject.layer;
				go.transform.SetParent(gridT, false);
				UISprite sprite = go.AddComponent<UISprite>();
				sprite.atlas = atlas;
				sprite.spriteName = spriteNames[i];
				sprite.depth = depth;
				sprite.SetDimensions(size, size);
			}
			grid.Reposition();
		}

		// centers the scroll view on the target at once (an instant spring of a UICenterOnChild on the scroll view)
		public static void InstaCenterOn(this UIScrollView scrollView, Transform target, float springStrength)
		{
			UICenterOnChild center = scrollView.gameObject.GetOrAddComponent<UICenterOnChild>();
			float strength = center.springStrength;
			center.springStrength = springStrength > 0f ? springStrength : ScreenGame.INSTANT_SPRING_STRENGTH;
			center.CenterOn(target);
			center.springStrength = strength;
		}

		// plays the letter tween from its start and waits until it has finished (a tween turns itself off at its end)
		public static IEnumerator RunLetterTweenCR(TweenLetters tween)
		{
			tween.gameObject.SetActive(true);
			tween.ResetToBeginning();
			tween.enabled = true;
			while (tween != null && tween.enabled)
			{
				yield return null;
			}
		}
	}
}
