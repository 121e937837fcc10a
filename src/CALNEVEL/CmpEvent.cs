/*
 * Shows a one-off event popup (icon, title, body text) that fades in, stays for a set time, fades
 * out and then calls back the content's completion handler. Spawn makes or reuses an instance and
 * wires its child widgets. Show fills in the widgets, plays a sound and effects that depend on the
 * animation type, then starts ShowCR to run the timed sequence.
 */
using CALNEVEL;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL {
    public class CmpEvent : TinyCmp {
        static GameObject	prefab;
		public  TinyUIAnim	icon;
		public  UISprite	bodyBg;
		public  UILabel		title;
		public  UILabel		body;
		public  UIWidget	main;

        const string        CMP_NAME            = "CmpEvent";

		const	int			SECRET_FIREWORK_COUNT = 6;

		public	System.Action	finishedCallback;

        public static CmpEvent Spawn(Transform parent) {
			var cmp = UIComponents.ObjFromPrefab<CmpEvent>(ref prefab, CMP_NAME, parent) as CmpEvent;
            cmp.transform.name = CMP_NAME;
			// Child references are looked up only when not already set. An instance that already
			// has them, such as one reused after Despawn, skips the Find calls.
			if (cmp.bodyBg == null) {
				cmp.main	= cmp.transform.GetComponent<UIWidget>();
				cmp.bodyBg	= cmp.transform.Find("bodyBg").GetComponent<UISprite>();
				cmp.icon	= cmp.transform.Find("topContainer").Find("icon").GetComponent<TinyUIAnim>();
				cmp.title	= cmp.transform.Find("topContainer").Find("title").GetComponent<UILabel>();
				cmp.body	= cmp.transform.Find("body").GetComponent<UILabel>();
			}
			
			return cmp;
        }
		
		public void Show(CmpEventContent content) {
			// Stored in a field and read only when ShowCR ends, so a second Show on the same
			// instance before then replaces the first handler.
			finishedCallback = content.OnDoneShowingEvent;
			// Starts fully transparent so the fade in ShowCR begins from nothing.
			main.alpha			= 0;

			if (content.animType == UIAnimationType.NONE)
				icon.sprite.alpha	= 0;
			else {
				icon.AnimationType	= content.animType;
				icon.sprite.alpha	= 1;
			}

			// play sound :)
			switch (content.animType)
			{
				case UIAnimationType.MonsterMasteryScore:
					Audio.PlaySound(SoundFXType.UiMasteryCompleted, 0, 0, 0);
					break;
				case UIAnimationType.SecretAchievement:
					Audio.PlaySound(SoundFXType.UiSecretAchievementCompleted, 0, 0, 0);
					break;
				case UIAnimationType.PlayerPerkIcon:
					Audio.PlaySound(SoundFXType.UiPerkUnlocked, 0, 0, 0);
					break;
				case UIAnimationType.WeaponPerkIcon:
				case UIAnimationType.ArmorPerkIcon:
				case UIAnimationType.AccessoryPerkIcon:
				case UIAnimationType.HelmetPerkIcon:
					Audio.PlaySound(SoundFXType.UiPerkUnlocked, 0, 0, 0);
					break;
				case UIAnimationType.Achievement:
					Audio.PlaySound(SoundFXType.UiAchievementCompleted, 0, 0, 0);
					break;
			}
			
			title.text			= content.title;
			body.text			= content.body;
			bodyBg.alpha		= content.bodyTransparency;
			
			if (content.animType == UIAnimationType.SecretAchievement)
				Game.LaunchFireworks(SECRET_FIREWORK_COUNT);

			if (Game.player != null) {
				Game.player.PlayCheerAnimation();
			}
			
			
			Game.StartCR(ShowCR(content.showTime));
		}
		
		/// <summary>
		/// The fade-in runs in parallel, while this coroutine waits on the body background growing
		/// from 4 to 14 units high over 0.3s with an overshoot curve. It then waits showTime with
		/// Game.NotPaused as the condition, fades out over 0.5s, and only then invokes the stored
		/// handler.
		/// </summary>
		public System.Collections.IEnumerator ShowCR(float showTime) {
			
			Game.StartCR(Coroutines.Fade(main, 0f, 1f, 0.2f));
			yield return Coroutines.SizeChange(bodyBg, new Vector2(bodyBg.localSize.x, 4), new Vector2(bodyBg.localSize.x, 14), 0.3f, Game.Def.curves.hugeOverShoot);
			
			yield return new WaitUntil(showTime, Game.NotPaused);
			
			yield return Coroutines.Fade(main, 1f, 0f, 0.5f);
			
			if (finishedCallback != null) {
				finishedCallback();
			}
		}
		
		 public override void Destroy() {
            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
