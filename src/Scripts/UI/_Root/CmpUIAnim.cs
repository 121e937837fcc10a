using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// One-shot UI effects: a UITinyAnimClip played once at a position, star bursts, confetti and coins shot from a
	/// point, and a collected mystery chest flying up. Pooled instances of the prefab Resources/UI/Components/CmpUIAnim
	/// (a UISprite and a UITinyAnimator on the root).
	/// </summary>
	public static class CmpUIAnim
	{
		public const string CMP_NAME = "CmpUIAnim";
		public const string STAR_BURST_CLIP = TinyUIAnim.clipsPath + "ui_upgrade_icon_burst";
		public const float SHOOT_TIME = 0.8f;
		public const float GRAVITY = 600f;
		public const float CHEST_FLY_TIME = 1f;
		public const float CHEST_FLY_HEIGHT = 60f;

		static GameObject prefab;

		static GameObject SpawnObject(Transform parent, Vector3 worldPos, int depth, float scale)
		{
			GameObject go = UIComponents.ObjFromPrefab(ref prefab, CMP_NAME, parent);
			go.transform.position = worldPos;
			go.transform.localScale = Vector3.one * scale;
			UISprite sprite = go.GetComponent<UISprite>();
			sprite.depth = depth;
			sprite.alpha = 1f;
			return go;
		}

		static void Despawn(GameObject go)
		{
			if (go != null)
			{
				ObjectPooling.Despawn(go, CMP_NAME);
			}
		}

		// plays the clip once at the position, then the effect goes away
		public static void Spawn(Transform parent, Vector3 worldPos, UITinyAnimClip clip, int depth, float speed = 1f, float scale = 1f)
		{
			if (clip == null)
			{
				return;
			}
			GameObject go = SpawnObject(parent, worldPos, depth, scale);
			UITinyAnimator animator = go.GetComponent<UITinyAnimator>();
			animator.onFinished = null;
			animator.ClearClips();
			animator.PlayOneShotAnim(clip, speed, () =>
			{
				animator.Stop();
				Despawn(go);
			});
		}

		public static void ShowStarBurst(Vector3 worldPos, Transform parent)
		{
			Spawn(parent, worldPos, Game.LoadRes<UITinyAnimClip>(STAR_BURST_CLIP), 1000);
		}

		public static void ShootConfettiBall(Vector2 worldPos)
		{
			Shoot(worldPos, UIAnimationType.Fireworks, new Vector2(Random.Range(-40f, 40f), Random.Range(300f, 420f)));
		}

		public static void ShootCoin(Vector2 worldPos)
		{
			Shoot(worldPos, UIAnimationType.Coin, new Vector2(Random.Range(-80f, 80f), Random.Range(200f, 320f)));
		}

		// throws an animated particle up from the point (velocity in UI pixels a second), falling back under gravity
		static void Shoot(Vector2 worldPos, UIAnimationType type, Vector2 velocity)
		{
			CmpParticle particle = CmpParticle.Spawn(UI.labelOverlay.cachedTransform, 1000);
			particle.transform.position = worldPos;
			particle.uiAnim.onAnimationFinished = null;
			particle.PlayAnimation(type);
			Game.StartCR(ShootCR(particle, velocity));
		}

		static IEnumerator ShootCR(CmpParticle particle, Vector2 velocity)
		{
			Vector3 start = particle.transform.localPosition;
			for (float t = 0f; t < SHOOT_TIME; t += Time.unscaledDeltaTime)
			{
				particle.transform.localPosition = start + new Vector3(velocity.x * t, velocity.y * t - 0.5f * GRAVITY * t * t, 0f);
				particle.sprite.alpha = 1f - t / SHOOT_TIME;
				yield return null;
			}
			particle.sprite.alpha = 1f;
			particle.Destroy();
		}

		// the icon of a mystery chest just found pops up at the (world) position and floats up, fading
		public static void SpawnMysteryChest(ICollectable chest, Vector3 worldPos)
		{
			GameObject go = SpawnObject(UI.labelOverlay.cachedTransform, UI.WorldToUI(worldPos), 1000, 1f);
			go.GetComponent<UITinyAnimator>().Stop();
			UISprite sprite = go.GetComponent<UISprite>();
			sprite.atlas = chest.GetIconAtlas();
			sprite.spriteName = chest.GetIconName();
			sprite.MakePixelPerfect();
			go.transform.Pop(0.1f, 0.1f);
			Game.StartCR(FlyUpCR(go, sprite));
		}

		static IEnumerator FlyUpCR(GameObject go, UISprite sprite)
		{
			Vector3 start = go.transform.localPosition;
			for (float t = 0f; t < CHEST_FLY_TIME; t += Time.unscaledDeltaTime)
			{
				float k = t / CHEST_FLY_TIME;
				go.transform.localPosition = start + new Vector3(0f, CHEST_FLY_HEIGHT * k, 0f);
				sprite.alpha = 1f - k * k;
				yield return null;
			}
			Despawn(go);
		}
	}
}
