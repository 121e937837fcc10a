using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A screen change behind a cover: the cover of a TransitionDef (UI.GetTransition) grows from a point or slides in,
	/// onCovered runs (e.g. shows the next screen), and once isDone says the change is done the cover goes away.
	/// Prefab Resources/UI/Components/CmpTransition: a UISprite (white square) on the root.
	/// </summary>
	public static class CmpTransition
	{
		public const string CMP_NAME = "CmpTransition";
		public const int DEPTH = 5000;

		static GameObject prefab;

		public static void Spawn(int transitionIndex, Vector2 worldPos, Action onCovered, Func<bool> isDone)
		{
			TransitionDef def = UI.GetTransition(transitionIndex);
			GameObject go = UIComponents.ObjFromPrefab(ref prefab, CMP_NAME, UI.main_T);
			UISprite cover = go.GetComponent<UISprite>();
			cover.depth = DEPTH;
			cover.color = def.color;
			Game.StartCR(RunCR(def, go, cover, worldPos, onCovered, isDone));
		}

		static IEnumerator RunCR(TransitionDef def, GameObject go, UISprite cover, Vector2 worldPos, Action onCovered, Func<bool> isDone)
		{
			Transform t = go.transform;
			Vector2 size = UI.cachedSize;
			float side = Mathf.Max(size.x, size.y);
			bool diamond = def.type == UITransType.CenterDiamond || def.type == UITransType.CustomDiamond;
			t.localRotation = Quaternion.Euler(0f, 0f, diamond ? 45f : 0f);
			cover.SetDimensions((int)side * 2, (int)side * 2);
			Vector3 covered = Vector3.zero;
			Vector3 uncovered = OffScreen(def.type, size);
			bool grows = uncovered == Vector3.zero;
			if (grows)
			{
				t.position = def.type == UITransType.CustomDiamond ? (Vector3)worldPos : UI.main_T.position;
				covered = t.localPosition;
			}
			else
			{
				t.localScale = Vector3.one;
				t.localPosition = uncovered;
			}
			yield return Animate(t, def, grows, uncovered, covered, 0f, 1f, def.coverTime);
			if (onCovered != null)
			{
				onCovered();
			}
			while (isDone != null && !isDone())
			{
				yield return null;
			}
			yield return Animate(t, def, grows, covered, uncovered, 1f, 0f, def.uncoverTime);
			ObjectPooling.Despawn(go, CMP_NAME);
		}

		// where a sliding cover waits before it comes in (zero for the covers that grow from a point)
		static Vector3 OffScreen(UITransType type, Vector2 size)
		{
			switch (type)
			{
				case UITransType.TopDown:
					return new Vector3(0f, size.y * 2f, 0f);
				case UITransType.LeftBlock:
					return new Vector3(-size.x * 2f, 0f, 0f);
				case UITransType.TopLeft:
					return new Vector3(-size.x * 2f, size.y * 2f, 0f);
			}
			return Vector3.zero;
		}

		static IEnumerator Animate(Transform t, TransitionDef def, bool grows, Vector3 fromPos, Vector3 toPos, float fromScale, float toScale, float time)
		{
			for (float elapsed = 0f; elapsed < time; elapsed += Time.unscaledDeltaTime)
			{
				float k = elapsed / time;
				k = def.curve != null ? def.curve.Evaluate(k) : k;
				if (grows)
				{
					t.localScale = Vector3.one * Mathf.Lerp(fromScale, toScale, k);
				}
				else
				{
					t.localPosition = Vector3.Lerp(fromPos, toPos, k);
				}
				yield return null;
			}
			if (grows)
			{
				t.localScale = Vector3.one * toScale;
			}
			else
			{
				t.localScale = Vector3.one;
				t.localPosition = toPos;
			}
		}
	}
}
