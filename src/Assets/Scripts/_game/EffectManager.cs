/*
 * Plays prefab-based visual effects and tracks those still running. Prefabs are loaded once per
 * EffectType from the Prefabs/Effects resources folder and cached. Each Play variant wraps one in
 * an Effect with its overlay type and adds it to _playingEffects. Tick advances every effect and
 * ends timed ones whose lifetime has run out, and EffectFinished removes an effect from the list.
 * Initialize must run before any Play call, because the list starts out null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CALNEVEL {
	public class EffectManager {
		/// <summary>
		/// Keyed with EffectTypeComparer; a type that is not cached is loaded under its enum name
		/// and stored on first request.
		/// </summary>
		static Dictionary<EffectType, GameObject> _cachedEffectPrefabs = new Dictionary<EffectType, GameObject>(new EffectTypeComparer());

		static List<Effect> _playingEffects;

		public EffectManager() {}

		/// <summary>
		/// Calling this again cleans up every running effect and empties the list.
		/// </summary>
		public static void Initialize() {
			if (_cachedEffectPrefabs == null) {
				_cachedEffectPrefabs = new Dictionary<EffectType, GameObject>(new EffectTypeComparer());
			}

			if (_playingEffects == null) {
				_playingEffects = new List<Effect>();
			} else {
				for (int i = 0; i < _playingEffects.Count; ++i ) {
					_playingEffects[i].CleanUp();
				}
				_playingEffects.Clear();
			}
		}

		public static GameObject GetEffectPrefab(EffectType effectType) {
			GameObject prefab = null;
			if (!_cachedEffectPrefabs.TryGetValue(effectType, out prefab)) {
				prefab = Game.LoadRes<GameObject>("Prefabs/Effects/" + effectType);
				_cachedEffectPrefabs.Add(effectType, prefab);
			}
			return prefab;
		}

		/// <summary>
		/// Chains the sounds, screen shake, flash layers, droplets and delayed area damage of a
		/// player level-up.
		/// </summary>
		public static void PlayLevelUpEffect(Player player) {
			Audio.PlaySound(SoundFXType.BattlePlayerLevelup);

			CameraController.MediumScreenShake();

			GenEffect bgEffect = Game.CreateGenEffect(player.transform.position, GenEffectType.LevelUpBG);
			GenEffect fgEffect = Game.CreateGenEffect(player.transform.position, GenEffectType.LevelUpFG);

			bgEffect.SetParentAndOffset(player.transform, player.transform.position.ModY(-3f + -0.125f));
			fgEffect.SetParentAndOffset(player.transform, player.transform.position.ModY(-3f + -0.125f));

			Audio.PlaySound(SoundFXType.AbilityAdventurerSuperActivated);

			Game.DelayedFunction(
				delegate {
					Game.CreateDropletBurst(player.CenterPos.AddY(1.5f), 10, LootItemTypes.ember_droplet, 0, .05f, 1f);
				}, .2f  // exactly synchronizes coinbursting with levelup flash sound
			);
			// Two skill star droplets at 0 and 0.1 seconds; each delay is computed when it is
			// scheduled, so the closure never reads the loop variable.
			for (int i = 0; i < 2; ++i) {
				Game.DelayedFunction(delegate {
					Game.CreateDroplet(player.CenterPos, LootItemTypes.skill_star_droplet);
				}, (i * 0.1f)); // stagger the spawn to make it extra satisfying
			}
			// One small gem droplet per onLevelUpGemCount, spaced 0.1 seconds apart and starting
			// at once.
			for (int i = 0; i < DefManager.globalPlayerDataFile.onLevelUpGemCount; ++i) {
				Game.DelayedFunction(delegate {
					Game.CreateDroplet(player.CenterPos, LootItemTypes.smGemDroplet);
				}, (i * 0.1f)); // stagger the spawn to make it extra satisfying
			}

			// Leaves a scorch effect where the background layer is when it is killed.
			bgEffect.onKill = delegate {
				Game.CreateGenEffect(bgEffect.GenEffect_T.position, GenEffectType.LevelUpScorch);
			};

			player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);

			// After 0.8 seconds, deals 20 damage of type Other to monsters within 4 units of the
			// player's position at that moment.
			Game.DelayedFunction(delegate {
				DamageData d = new DamageData();
				d.amount = 20f;
				d.attackType = AttackType.Other;
				d.minimumRadius = 0f;
				d.maximumRadius = 4f;
				Game.DamageMonstersInRadius(player.transform.position, d, 1f, null);
			}, 0.8f);
		}

		public static void PlayFgEffect(EffectType effectType,
											   Vector3 position,
											   Transform parentTransform,
											   bool setWorldPosition = false,
											   Action completeCallback = null,
											   float lifetime = 0f,
											   Actor parent = null,
											   int paletteVariation = 0) {
			_playingEffects.Add(new Effect(GetEffectPrefab(effectType), effectType, position,
				parentTransform, setWorldPosition, completeCallback, lifetime, parent, EffectOverlayType.Fg, paletteVariation));
		}

		public static void PlayBgEffect(EffectType effectType,
											   Vector3 position,
											   Transform parentTransform,
											   bool setWorldPosition = false,
											   Action completeCallback = null,
											   float lifetime = 0f,
											   Actor parent = null,
											   int paletteVariation = 0) {
			_playingEffects.Add(new Effect(GetEffectPrefab(effectType), effectType, position,
				parentTransform, setWorldPosition, completeCallback, lifetime, parent, EffectOverlayType.Bg, paletteVariation));
		}

		/// <summary>
		/// Forces matching effects to end: timed ones finish on the next Tick, and their completion
		/// callback is dropped.
		/// </summary>
		public static void RemoveEffectsOfType(EffectType type) {
			_playingEffects.RunFuncOnAll(delegate (Effect x) {
				if (x.effectType == type) {					
					x.lifetime = 0;
					x.completeCallback = null;
				}
			});
		}

		/// <summary>
		/// Like PlayEffect, but drawn as SwordOverlay and always with palette variation 0.
		/// </summary>
		public static void PlaySwordOverlayEffect(EffectType effectType,
							   Vector3 position,
							   Transform parentTransform,
							   bool setWorldPosition = false,
							   Action completeCallback = null,
							   float lifetime = 0f,
							   Actor parent = null) {
			_playingEffects.Add(new Effect(GetEffectPrefab(effectType), effectType, position,
				parentTransform, setWorldPosition, completeCallback, lifetime, parent, EffectOverlayType.SwordOverlay, 0));
		}

		public static void PlayEffect(EffectType effectType,
							   Vector3 position,
							   Transform parentTransform = null,
							   bool setWorldPosition = false,
							   Action completeCallback = null,
							   float lifetime = 0f,
							   Actor parent = null,
							   int paletteVariation = 0) {
			_playingEffects.Add(new Effect(GetEffectPrefab(effectType), effectType, position,
				parentTransform, setWorldPosition, completeCallback, lifetime, parent, EffectOverlayType.None, paletteVariation));
		}

		/// <summary>
		/// Stepping i back rechecks the same slot. This keeps the loop correct when the finished
		/// effect has left the list through EffectFinished and later entries have shifted down.
		/// </summary>
		public static void Tick(float dt) {
			if (_playingEffects != null) {
				for (int i = 0; i < _playingEffects.Count; ++i) {
					Effect effect = _playingEffects[i];
					effect.Tick(dt);
					if (effect.isTimedEffect && effect.lifetime <= 0f) {
						effect.EffectAnimationDone();
						--i;
					}
				}
			}
		}

		/// <summary>
		/// An effect that is not in the list is ignored.
		/// </summary>
		public static void EffectFinished(Effect effect) {
			int index = _playingEffects.IndexOf(effect);
			if (index != -1) {
				_playingEffects.RemoveAt(index);
			}
		}
	}
}
