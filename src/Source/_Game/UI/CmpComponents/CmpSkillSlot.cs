/*
 * Shows one skill in a pooled skill-tree slot: icon, level label, lock, new badge and glows, plus
 * upgrade and maxed-out animations. Spawn caches child components by child name on first use,
 * re-anchors all widgets, clears the defs and hides the upgrade animation. SetContent stores a
 * tree node, skill definition and class instance and calls Refresh, which derives every visual
 * from SkillInst, looked up on the class instance. ExecuteUpgradeEffect shows the upgrade
 * animation; its finish callback, wired in Spawn, runs UpgradeAnimFinished, which refreshes with a
 * label flash and plays the maxed celebration when Maxed holds.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL {
	public class CmpSkillSlot : TinyCmp {

		public static GameObject prefab;
		public const string cmpName = "CmpSkillSlot";

		#region Caches
		public UISprite icon;
		public UISprite selectedFrame;
		public UISprite bg;
		public UISprite levelBG;
		public UISprite skillLock;
		public TinyUIAnim upgradeAnim;
		public UILabel skillLevelVal;
		public TinyLabel skillLevelTinyLabel;
		public TinyButton button;
		public UISprite newIcon;
		public Transform max_T;
		public UISprite max_sprite;
		public Transform max_star_T;
		public UISprite max_star_sprite;
		public Transform super_Glow_T;
		public Transform abili_Glow_T;
		public UISprite bgFlash;
		/// <summary>
		/// Collected once from all children so each reuse can re-anchor them.
		/// </summary>
		private UIWidget[] widgets;
		#endregion

		[System.NonSerialized]
		public VisualSkillNodeDef editorVisualSkillNode = null;
		public SkillTreeNodeDef treeNodeDef;
		public SkillDef skillDef;
		public CharacterClassInst classInst;
		/// <summary>
		/// UpdateLine only redraws when both line and to are set.
		/// </summary>
		public CmpLine line;
		public Transform to;
		public int selectionIndex;
		public int index;

		private const float MAXED_YOFFSET_START = -7.5f;
		private const float MAXED_YOFFSET_END = 10.5f;

		private const float MAX_STAR_BULGE_SCALE = 1.2f;
		private const float MAX_STAR_BULGE_DELAY = 0.95f;
		private const float MAX_STAR_BULGE_DURATION = 0.15f;

		private const float MAX_STAR_FADE_DELAY = 1.1f;
		private const float MAX_STAR_FADE_DURATION = 0.22f;

		private const float MAX_FADE_DELAY = 0.5f;
		private const float MAX_FADE_DURATION = 0.33f;

		private const float MAXED_ANIM_DURATION = 1.32f;

		private const float MAX_MOVE_DURATION = 0.7f;

		public static CmpSkillSlot Spawn(Transform parent, Vector2 pos) {
			var cmp = UIComponents.ObjFromPrefab<CmpSkillSlot>(ref prefab, cmpName, parent) as CmpSkillSlot;
			if (cmp != null) {
				// A null icon marks a slot not yet set up; a child missing under one of these
				// names makes the lookup fail.
				if (cmp.icon == null) {
					cmp.transform.name = cmpName;
					cmp.bg = cmp.transform.GetComponent<UISprite>();
					cmp.button = cmp.transform.GetComponent<TinyButton>();
					cmp.icon = cmp.transform.Find("icon").GetComponent<UISprite>();
					cmp.selectedFrame = cmp.transform.Find("selectedFrame").GetComponent<UISprite>();
					cmp.skillLock = cmp.transform.Find("lock").GetComponent<UISprite>();
					cmp.skillLevelVal = cmp.transform.Find("levelVal").GetComponent<UILabel>();
					cmp.levelBG = cmp.skillLevelVal.transform.Find("levelBG").GetComponent<UISprite>();
					cmp.skillLevelTinyLabel = cmp.skillLevelVal.transform.GetComponent<TinyLabel>();
					cmp.upgradeAnim = cmp.transform.Find("upgradeAnim").GetComponent<TinyUIAnim>();
					// Wired once per object; cmp is the same object on later reuses.
					cmp.upgradeAnim.onAnimationFinished = () => {
						cmp.UpgradeAnimFinished();
					};
					cmp.newIcon = cmp.transform.Find("new_Icon").GetComponent<UISprite>();
					cmp.max_T = cmp.transform.Find("maxed");
					cmp.max_star_T = cmp.transform.Find("maxedStarFlash");
					cmp.max_sprite = cmp.max_T.GetComponent<UISprite>();
					cmp.max_star_sprite = cmp.max_star_T.GetComponent<UISprite>();
					cmp.abili_Glow_T = cmp.transform.Find("abilityUnderlayGlow");
					cmp.super_Glow_T = cmp.transform.Find("superUnderlayGlow");
					cmp.bgFlash = cmp.transform.Find("bgFlash").GetComponent<UISprite>();
					cmp.widgets = cmp.GetComponentsInChildren<UIWidget>();
				}

				cmp.widgets.RunFuncOnAll((widget) => {
					widget.ParentHasChanged();
				});

				// Defs are cleared here; SetSelected(false) below does not read SkillInst, so it
				// works with them null.
				cmp.treeNodeDef = null;
				cmp.skillDef = null;
				cmp.transform.localPosition = pos;
				cmp.upgradeAnim.gameObject.SetActive(false);
				cmp.SetSelected(false);
			}
			return cmp;
		}

		public void UpdateLine() {
			// Local positions are passed as they are, so the slot, target and line are expected to
			// share a parent space.
			if (line != null && to != null) {
				line.SetPositionAndAngle(transform.localPosition, to.localPosition);
			}
		}

		public override void Destroy() {
			base.Destroy();
			ObjectPooling.Despawn(this, cmpName);
		}

		public void SetSelected(bool active) {
			selectedFrame.gameObject.SetActive(active);

			// Selecting a slot clears its new flag and asks the game screen to recheck
			// notifications.
			if (active && SkillInst != null) {
				SkillInst.isNew = false;
				ScreenGame.instance.CheckForNewNotifications();
			}

			//No need to check if its new, since a selected slot will always be not new
			newIcon.gameObject.SetActive(false);
		}

		public void SetContent(SkillTreeNodeDef treeNodeDef, SkillDef skillDef, CharacterClassInst classInst) {
			this.treeNodeDef = treeNodeDef;
			this.skillDef = skillDef;
			this.classInst = classInst;

			Refresh();
		}

		public void QuickFlash() {
			Game.StartCR(Coroutines.Fade(bgFlash, 0f, 0.8f, 0.3f, Game.def.curves.flashCurve));
		}

		//Set to true in UpgradeAnimFinished to flash the level label when you upgrade
		public void Refresh(bool flashLevelLabel = false) {
			// Locked means the class has no instance for this skill. With MaxLevel 5: level 3
			// shows "3" on skill_cost_frame; level 5 is maximized, with empty text, the star
			// frame, a gold slot and rainbow label. MaxLevel 1 never shows level text.
			var skillInstance = SkillInst;
			var locked = skillInstance == null;
			var levelTextVisible = !locked && skillInstance.level >= 1 && treeNodeDef.MaxLevel != 1;
			bool maximized = !locked && skillInstance.level >= treeNodeDef.MaxLevel;

			abili_Glow_T.SetActive(false);
			super_Glow_T.SetActive(false);

			skillLock.gameObject.SetActive(locked);
			skillLevelVal.gameObject.SetActive(levelTextVisible);
			levelBG.gameObject.SetActive(levelTextVisible);
			if (levelTextVisible) {
				levelBG.spriteName = maximized ? "skill_star_max" : "skill_cost_frame";
				if (flashLevelLabel) {
					Coroutines.FlashNPopText(skillLevelTinyLabel, 0.2f, 0.1f);
				}
			}
			// A maximized slot shows the star sprite instead of a number.
			skillLevelVal.text = locked || maximized ? string.Empty : "" + skillInstance.level;
			icon.spriteName = skillDef.Sprite;
			icon.color = locked ? Colors.DISABLED_COLOR : Colors.NORMAL_COLOR;
			bg.color = locked ? Colors.DISABLED_COLOR : Colors.NORMAL_COLOR;

			// Glows appear only for locked or new skills; a granted ability takes precedence,
			// otherwise the first UnlockedSuper attribute turns on the super glow.
			if (locked || skillInstance.isNew) {
				if (treeNodeDef.grantAbilityDefId >= 0) {
					var abilityDef = DefManager.GetAbilityDef(treeNodeDef.grantAbilityDefId);
					
					abili_Glow_T.SetActive(true);
				} else {
					if (skillDef.attributes.Length > 0) {
						for (int i = 0; i < skillDef.attributes.Length; i++) {
							if (skillDef.attributes[i].attribute == Attrib.UnlockedSuper) {
								super_Glow_T.SetActive(true);
								break;
							}
						}
					}
				}
			}
			
			skillLevelTinyLabel.Color = maximized ? UILabelColorType.rainbowOutlined2 : UILabelColorType.white1;
			skillLevelTinyLabel.Stroke = maximized ? UILabelStrokeType.rainbowOutlined2 : UILabelStrokeType.white1;

			bg.spriteName = maximized ? "slot_skill_gold" : "slot_skill";
			// SetSelected hides this badge again, so a selected slot shows it only until its next
			// Refresh.
			newIcon.gameObject.SetActive(skillInstance != null && skillInstance.isNew);
		}

		public void ExecuteUpgradeEffect() {
			upgradeAnim.gameObject.SetActive(true);
		}

		public void UpgradeAnimFinished() {
			Refresh(true);

			//Specific maxed celebration
			if (Maxed) {
				// With the delays and durations passed, the maxed sprite fades from 0.5 to 0.83
				// seconds, the star bulges from 0.95 to 1.1 and fades from 1.1 to 1.32, which is
				// when both are hidden.
				max_star_T.SetActive(true);
				max_T.SetActive(true);

				//Blurb for maxing out
				Audio.PlaySound(SoundFXType.MinigameBonus);

				Game.StartCR(Coroutines.Move(max_T, Vector3.up * MAXED_YOFFSET_START, Vector3.up * MAXED_YOFFSET_END, MAX_MOVE_DURATION));
				Game.StartCR(Coroutines.Fade(max_sprite, 1f, 0f, MAX_FADE_DURATION, null, MAX_FADE_DELAY));
				Game.StartCR(Coroutines.Bulge(max_star_T, Vector3.one * MAX_STAR_BULGE_SCALE, MAX_STAR_BULGE_DURATION, null, null, MAX_STAR_BULGE_DELAY));
				Game.StartCR(Coroutines.Fade(max_star_sprite, 1f, 0f, MAX_STAR_FADE_DURATION, null, MAX_STAR_FADE_DELAY));

				Game.DelayedFunction(() => {
					max_star_T.SetActive(false);
					max_T.SetActive(false);
				}, MAXED_ANIM_DURATION);
			}
		}

		public bool Maxed {
			get {
				var skillInstance = SkillInst;
				// No instance counts as level 0, so a node with MaxLevel 0 reads as maxed even
				// while locked.
				var skillLevel = skillInstance != null ? skillInstance.level : 0;
				return treeNodeDef.MaxLevel <= skillLevel;
			}
		}

		public SkillInst SkillInst {
			// Looked up on every access from skillDef's id, so classInst and skillDef must already
			// be set.
			get { return classInst.GetSkillInstance((Skill)skillDef.id); }
		}
	}
}
