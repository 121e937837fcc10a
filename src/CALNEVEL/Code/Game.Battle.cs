using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

using Random = UnityEngine.Random;

namespace CALNEVEL
{
	public partial class Game : Singleton<Game>
	{
		#region Constants

		private const float ROCK_FALL_TIME = 0.3f;
		private const float EMBER_MERGE_TIME = 0.5f;
		private const int ROCK_PEBBLE_COUNT = 3;
		private const float FIREWORK_INTERVAL = 0.1f;
		private const float SPLATTER_DEPTH = 1f;

		#endregion

		#region Battle Objects

		public static List<Item> currentRewards = new List<Item>();
		public static List<LootDroplet> currentDroplets = new List<LootDroplet>();
		public static Queue<ILootDrop> pendingLootDrops = new Queue<ILootDrop>();
		public static List<Pickup> currentPickups = new List<Pickup>();
		public static List<CmpHpBar> currentHPBars = new List<CmpHpBar>();
		public static List<CmpEnemyStatusEffectBar> currentEnemyStatusEffectBars = new List<CmpEnemyStatusEffectBar>();

		static List<BattleEffect> _battleEffects = new List<BattleEffect>();
		static List<GenEffect> _currentGenEffects = new List<GenEffect>();
		static List<Obstacle> _currentObstacles = new List<Obstacle>();
		static List<Breakable> _currentBreakables = new List<Breakable>();
		static List<Switch> _currentSwitches = new List<Switch>();
		static List<AreaSign> _currentAreaSigns = new List<AreaSign>();
		static List<WarpPortal> _currentWarpPortals = new List<WarpPortal>();
		static List<GameModeChoiceSign> _currentGameModeChoiceSigns = new List<GameModeChoiceSign>();
		static List<MapTrigger> _currentMapTriggers = new List<MapTrigger>();
		static List<Clickable> _currentClickables = new List<Clickable>();
		static List<ClickWarp> _currentClickWarps = new List<ClickWarp>();
		static List<TutorialAction> _currentTutorialActions = new List<TutorialAction>();
		static List<Trunk> _currentTrunks = new List<Trunk>();
		static List<PaletteRenderer> _paletteAnims = new List<PaletteRenderer>();

		public static List<Monster> ActiveMonsters
		{
			get { return ActorFactory.activeMonsterList; }
		}

		#endregion

		#region Gen Effects

		public static GenEffect CreateGenEffect(Vector3 position, GenEffectType type, int paletteVariation = -1, Transform attachedTrans = null,
			float speedMultiplier = 1f, object source = null, bool flipRot = false, bool flipOnY = false)
		{
			GenEffect effect = ObjectPooling.Spawn(Def.genericEffectDefs.genEffectPrefab, position, Quaternion.identity);
			effect.Init(type, paletteVariation, attachedTrans, speedMultiplier, source, flipRot, flipOnY);
			_currentGenEffects.Add(effect);
			return effect;
		}

		public static List<GenEffect> GetCurrentPropsOfType(GenEffectType type)
		{
			GenEffectDef def = Def.genericEffectDefs.GetDef(type);
			List<GenEffect> props = new List<GenEffect>();
			for (int i = 0; i < _currentGenEffects.Count; i++)
			{
				GenEffect effect = _currentGenEffects[i];
				if (!effect.dead && effect.currentDef == def)
				{
					props.Add(effect);
				}
			}
			return props;
		}

		public static void CreateRandomPebble(Vector3 position, int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				CreateDroplet(position, LootDroplet.pebbles[Random.Range(0, LootDroplet.pebbles.Length)], -1);
			}
		}

		// effects popping up all over a circle for a while, e.g. when a boss blows up
		public static IEnumerator SpawnGeneffectsInRadiusCR(GenEffectType type, Vector3 center, float radius, float duration, float minDelay, float maxDelay, Action onSpawn = null)
		{
			float time = 0f;
			while (time < duration)
			{
				CreateGenEffect(((Vector2)center).RandomCircleOffset(0f, radius), type);
				onSpawn.SafeInvoke();
				float delay = Random.Range(minDelay, maxDelay);
				time += delay;
				yield return new WaitUntil(delay, NotPaused);
			}
		}

		public static void RegisterPaletteAnim(PaletteRenderer paletteRenderer)
		{
			if (!_paletteAnims.Contains(paletteRenderer))
			{
				_paletteAnims.Add(paletteRenderer);
			}
		}

		// a blood splat stuck to the screen for a moment where a monster died
		public static void SpawnScreenSplatter(Vector2 position, ScreenSplatterSettings settings, int index, float radius)
		{
			if (settings.variants.Count == 0)
			{
				return;
			}
			Vector2 pos = position.RandomCircleOffset(0f, radius);
			GameObject splat = new GameObject("ScreenSplatter");
			splat.transform.position = new Vector3(pos.x, pos.y, mainCamera.transform.position.z + SPLATTER_DEPTH);
			splat.transform.SetParent(mainCamera.transform, true);
			SpriteRenderer splatRenderer = splat.AddComponent<SpriteRenderer>();
			splatRenderer.sprite = settings.variants[Mathf.Clamp(index, 0, settings.variants.Count - 1)];
			splatRenderer.sortingLayerName = GetSortingLayerName(DQ2SortingLayers.PropsOverall);
			StartCR(Utils.Coroutines.Fade(splatRenderer, 1f, 0f, settings.fadeOutTime, null, settings.displayTime, () => DestroyIt(splat)));
		}

		public static void LaunchFireworks(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Vector2 pos = new Vector2(Random.Range(UI.MinX(), UI.MaxX()), UI.MinY());
				DelayedFunction(() => CmpUIAnim.ShootConfettiBall(pos), i * FIREWORK_INTERVAL);
			}
		}

		#endregion

		#region Labels

		public static void CreateDamageLabel(Vector3 worldPos, float amount, DamageFontType fontType)
		{
			string text = Mathf.RoundToInt(amount).ToString();
			if (fontType == DamageFontType.HealHP || fontType == DamageFontType.HealAP)
			{
				text = "+" + text;
			}
			CmpDmgNumber.Spawn(ScreenHUD.instance.cachedTransform, worldPos, text, fontType);
		}

		// a short text jumping up over something in the world ("Blocked!", "+5", ...)
		public static FXManager.FXLabel CreateBuffLabel(Vector3 worldPos, string text, UIInGameLabelType labelType)
		{
			GameObject go = Instantiate(UI.labelOverlay.ScreenLabelOverlay_LBL_T.gameObject, UI.labelOverlay.cachedTransform);
			go.SetActive(true);
			UILabel label = go.GetComponent<UILabel>();
			label.text = text;
			label.alpha = 1f;
			go.GetComponent<TinyLabel>().Color = GetLabelColor(labelType);
			go.transform.position = UI.WorldToUI(worldPos);
			StartCR(BuffLabelCR(label));
			return new FXManager.FXLabel(label);
		}

		static IEnumerator BuffLabelCR(UILabel label)
		{
			Transform t = label.transform;
			Vector3 start = t.localPosition;
			float time = 0f;
			while (time < ScreenLabelOverlay.RISE_TIME)
			{
				time += dt;
				float k = Mathf.Clamp01(time / ScreenLabelOverlay.RISE_TIME);
				t.localPosition = start + new Vector3(0f, ScreenLabelOverlay.RISE_HEIGHT * k, 0f);
				label.alpha = 1f - k * k;
				yield return null;
			}
			DestroyIt(label.gameObject);
		}

		public static void CreateUpFadeLabel(Vector3 worldPos, string text, UIInGameLabelType labelType)
		{
			UI.ShowText(text, UI.WorldToUI(worldPos), GetLabelColor(labelType));
		}

		static UILabelColorType GetLabelColor(UIInGameLabelType labelType)
		{
			switch (labelType)
			{
				case UIInGameLabelType.Block:
					return UILabelColorType.Yellow;
				case UIInGameLabelType.BrokeShield:
					return UILabelColorType.Orange;
				case UIInGameLabelType.Missed:
					return UILabelColorType.Gray;
				case UIInGameLabelType.HealHP:
					return UILabelColorType.Green;
				case UIInGameLabelType.HealAP:
					return UILabelColorType.LightBlue;
				default:
					return UILabelColorType.White;
			}
		}

		#endregion

		#region Droplets

		public static LootDroplet CreateDroplet(Vector3 position, LootItemTypes type, int areaId = -1)
		{
			LootDroplet droplet = ObjectPooling.Spawn(Def.dropletDefs.dropletPrefab, position, Quaternion.identity);
			droplet.Init(type, areaId);
			return droplet;
		}

		public static LootDroplet CreateGearDroplet(Vector3 position, GearInstance gear, int areaId)
		{
			LootDroplet droplet = CreateDroplet(position, LootItemTypes.gearDroplet, areaId);
			droplet.InitGearDroplet(gear);
			return droplet;
		}

		public static LootDroplet CreateGenericDroplet(Vector3 position, ILootDrop lootDrop, LootItemTypes type, int areaId, bool forceShow)
		{
			LootDroplet droplet = CreateDroplet(position, type, areaId);
			droplet.InitDropletLookFromDefIcon(lootDrop);
			droplet.forceShow = forceShow;
			return droplet;
		}

		// one droplet of each look the loot type has (debris pieces), scattered within spawnRadius
		public static void CreateDropletsAllVariants(Vector3 position, LootItemTypes type, int areaId = -1, float spawnRadius = 0f, Transform parent = null)
		{
			CreateDropletsVariantRange(position, type, areaId, 0, DropletDefs.GetDef(type).idleClipVariations.Count - 1, spawnRadius, parent);
		}

		public static void CreateDropletsAllVariants(Vector3 position, LootItemTypes type, int areaId, float spawnRadius, Utils.Predicate<Droplet> filter)
		{
			int count = DropletDefs.GetDef(type).idleClipVariations.Count;
			for (int i = 0; i < count; i++)
			{
				if (filter == null || filter(new Droplet { type = type, variation = i }))
				{
					CreateDropletVariant(position, type, areaId, i, spawnRadius, null);
				}
			}
		}

		public static void CreateDropletsVariantRange(Vector3 position, LootItemTypes type, int areaId, int firstVariant, int lastVariant, float spawnRadius = 0f, Transform parent = null)
		{
			for (int i = firstVariant; i <= lastVariant; i++)
			{
				CreateDropletVariant(position, type, areaId, i, spawnRadius, parent);
			}
		}

		static LootDroplet CreateDropletVariant(Vector3 position, LootItemTypes type, int areaId, int variant, float spawnRadius, Transform parent)
		{
			LootDroplet droplet = CreateDroplet(((Vector2)position).RandomCircleOffset(0f, spawnRadius), type, areaId);
			droplet.PlayIdleClipVariantIndex(variant);
			if (parent != null)
			{
				droplet.Droplet_T.SetParent(parent, true);
			}
			return droplet;
		}

		// count droplets popping out one after the other within radius
		public static void CreateDropletBurst(Vector3 position, int count, LootItemTypes type, int areaId, float interval, float radius)
		{
			for (int i = 0; i < count; i++)
			{
				DelayedFunction(() => CreateDroplet(((Vector2)position).RandomCircleOffset(0f, radius), type, areaId), i * interval);
			}
		}

		// the loot not yet secured, laid out as droplets the player can't pick up (they go into the HUD's unclaimed loot)
		public static void SpawnLootDroplets()
		{
			if (currentStats == null || ScreenHUD.instance == null)
			{
				return;
			}
			for (int i = 0; i < currentStats.unsecuredLoot.Count; i++)
			{
				ILootDrop loot = currentStats.unsecuredLoot[i];
				LootDroplet droplet;
				if (loot is GearInstance)
				{
					droplet = CreateGearDroplet(player.CenterPos, loot as GearInstance, -1);
				}
				else
				{
					droplet = CreateDroplet(player.CenterPos, LootItemTypes.chestDroplet, -1);
					droplet.InitChestDroplet(loot as ChestInst);
				}
				droplet.fliesToPlayer = false;
				droplet.canBeClicked = false;
				currentDroplets.Remove(droplet);
				ScreenHUD.instance.unclaimedLootDropInlets.Add(droplet);
			}
		}

		#endregion

		#region Spawning

		public static Monster SpawnEnemy(MonsterDef monsterDef, Vector3 position, int level, int areaId, MonsterStateDef alternateStateDef = null,
			bool useActiveMonsterList = true, bool disableRewards = false, int alternatePalette = -1)
		{
			return ActorFactory.CreateMonster(monsterDef, level, areaId, position, alternateStateDef, useActiveMonsterList, disableRewards, alternatePalette);
		}

		public static EnemyProjectile CreateEnemyProjectile(Vector3 position, Monster monster)
		{
			return CreateEnemyProjectile(position, monster.monsterDef.GetAnims().rangedData.projectileType, monster, monster.GetRangedDamage());
		}

		// useTargetOffset: aimed at the middle of the target player's body rather than at its feet
		public static EnemyProjectile CreateEnemyProjectile(Vector3 position, EnemyProjectileType type, Monster monster, DamageData damage, bool useTargetOffset = false)
		{
			EnemyProjectile projectile = ObjectPooling.Spawn(Def.enemyProjectileDefs.projectilePrefab, position, Quaternion.identity);
			projectile.Init(type, damage, monster, monster != null);
			if (useTargetOffset && monster != null && monster.targetPlayer != null)
			{
				projectile.SetDirection((monster.targetPlayer.CenterPos - (Vector2)position).normalized);
			}
			return projectile;
		}

		public static Obstacle CreateObstacle(Vector3 position, ObstacleType type)
		{
			Obstacle obstacle = ObjectPooling.Spawn(Def.obstacleDefs.obstaclePrefab, position, Quaternion.identity);
			obstacle.Init(type);
			_currentObstacles.Add(obstacle);
			return obstacle;
		}

		public static Pickup CreatePickup(Vector3 position, PickupType type, int areaId)
		{
			Pickup pickup = ObjectPooling.Spawn(Def.pickupDefs.pickupPrefab, position, Quaternion.identity);
			pickup.Init(type, areaId);
			currentPickups.Add(pickup);
			return pickup;
		}

		public static Breakable CreateBreakable(Vector3 position, BreakableNC nodeComponent)
		{
			Breakable breakable = ObjectPooling.Spawn(Def.breakableDefs.breakablePrefab, position, Quaternion.identity);
			breakable.Init(nodeComponent.breakableType, nodeComponent);
			_currentBreakables.Add(breakable);
			return breakable;
		}

		public static Switch CreateSwitch(Vector3 position, SwitchNC nodeComponent)
		{
			Switch newSwitch = ObjectPooling.Spawn(Def.switchDefs.switchPrefab, position, Quaternion.identity);
			newSwitch.Init(nodeComponent);
			_currentSwitches.Add(newSwitch);
			return newSwitch;
		}

		public static AreaSign CreateAreaSign(Vector3 position, SplitAreaChoiceNC nodeComponent)
		{
			AreaSign sign = ObjectPooling.Spawn(Def.areaSignDefs.areaSignPrefab, position, Quaternion.identity);
			sign.Init(nodeComponent);
			_currentAreaSigns.Add(sign);
			return sign;
		}

		public static WarpPortal CreateWarpPortal(Vector3 position, WarpPortalNC nodeComponent)
		{
			WarpPortal portal = ObjectPooling.Spawn(Def.warpPortalDefs.warpPortalPrefab, position, Quaternion.identity);
			portal.Init(nodeComponent);
			_currentWarpPortals.Add(portal);
			return portal;
		}

		public static GameModeChoiceSign CreateGameModeChoiceSign(Vector3 position, GameModeChoiceNC nodeComponent)
		{
			GameModeChoiceSign sign = ObjectPooling.Spawn(Def.gameModeChoiceSignDefs.gameModeChoiceSignPrefab, position, Quaternion.identity);
			sign.Init(nodeComponent);
			_currentGameModeChoiceSigns.Add(sign);
			return sign;
		}

		public static MapTrigger CreateMapTrigger(Vector3 position, TriggerNC nodeComponent)
		{
			MapTrigger trigger = ObjectPooling.Spawn(Def.triggerDefs.mapTriggerPrefab, position, Quaternion.identity);
			trigger.Init(nodeComponent);
			_currentMapTriggers.Add(trigger);
			return trigger;
		}

		public static Trunk CreateTrunk(Vector3 position, TrunkNC nodeComponent)
		{
			Trunk trunk = ObjectPooling.Spawn(Def.trunkDefs.trunkPrefab, position, Quaternion.identity);
			trunk.Init(nodeComponent);
			_currentTrunks.Add(trunk);
			return trunk;
		}

		public static Clickable CreateClickable(Vector3 position, ClickableNC nodeComponent)
		{
			Clickable clickable = ObjectPooling.Spawn(Clickable.GetPrefab(), position, Quaternion.identity);
			clickable.Init(nodeComponent);
			_currentClickables.Add(clickable);
			return clickable;
		}

		public static ClickWarp CreateClickWarp(Vector3 position, ClickWarpNC nodeComponent)
		{
			ClickWarp clickWarp = ObjectPooling.Spawn(ClickWarp.GetPrefab(), position, Quaternion.identity);
			clickWarp.Init(nodeComponent);
			_currentClickWarps.Add(clickWarp);
			return clickWarp;
		}

		// a tutorial prompt lives on its node component's position, not on its own object
		public static TutorialAction CreateTutorialAction(Vector3 position, TutorialActionNC nodeComponent)
		{
			TutorialAction action = new TutorialAction();
			action.Init(nodeComponent);
			_currentTutorialActions.Add(action);
			return action;
		}

		public static void HandleTutorialTouch(FingerAction touch)
		{
			for (int i = 0; i < _currentTutorialActions.Count; i++)
			{
				if (!_currentTutorialActions[i].dead)
				{
					_currentTutorialActions[i].HandleTutorialTouch(touch);
				}
			}
		}

		public static bool EmberprintStationActive()
		{
			return Emberprint.instance != null && Emberprint.instance.state == EmberprintState.Active;
		}

		#endregion

		#region Falling Things

		public static IEnumerator FallingRockCR(Vector3 landingPos, Monster monster, DamageData damageData, float shadowSpawnWaitTime)
		{
			GenEffect shadow = CreateGenEffect(landingPos, GenEffectType.LargeShadow);
			yield return new WaitUntil(shadowSpawnWaitTime, NotPaused);

			Vector3 start = new Vector3(landingPos.x, CameraController.worldBounds.max.y, landingPos.z);
			GenEffect rock = CreateRandomRock(start);
			yield return rock.transform.Move(start, landingPos, ROCK_FALL_TIME, Def.curves.bulgeOut);

			GenEffect.IfNotNullKill(rock);
			GenEffect.IfNotNullKill(shadow);
			CameraController.MediumScreenShake();
			CreateRandomPebble(landingPos, ROCK_PEBBLE_COUNT);
			DamagePlayersInRadius(landingPos, damageData.maximumRadius, monster, damageData);
		}

		public static IEnumerator FallingMonsterEggCR(Vector2 landingPos, EggFallArgs args, int monsterDefId, int level)
		{
			GenEffect shadow = CreateGenEffect(landingPos, args.shadow);
			yield return new WaitUntil(args.shadowShowTime, NotPaused);

			Vector2 start = landingPos.AddY(args.spawnPosY);
			GenEffect egg = CreateGenEffect(start, args.egg);
			yield return egg.transform.Move(start, landingPos, args.fallTime, Def.curves.bulgeOut);

			GenEffect.IfNotNullKill(egg);
			GenEffect.IfNotNullKill(shadow);
			MonsterDef monsterDef = Def.MonsterDefs.GetDefOfId(monsterDefId);
			if (monsterDef != null && player.currentArea != null)
			{
				SpawnEnemy(monsterDef, landingPos, level, player.currentArea.id);
			}
		}

		// Ember flies into the player
		public static IEnumerator EmberMergeCR(GenEffect ember)
		{
			yield return ember.transform.Move(ember.transform.position, player.CenterPos, EMBER_MERGE_TIME, Def.curves.bulgeOut);
			GenEffect.IfNotNullKill(ember);
		}

		// Last Breath: the player stays up at 1 hp and turns the AP left into health
		public static void StartLastBreathEffect(Player playerSource)
		{
			float ap = playerSource.GetCurrentAP();
			playerSource.ModifyAP(-ap, false);
			playerSource.AddStatusEffect(new StatusEffect(StatusEffectType.Invulnverable, playerSource, playerSource.GetLevel()));
			playerSource.HealHP(ap);
			CreateGenEffect(playerSource.transform.position, GenEffectType.LastDitchEffect, -1, playerSource.transform);
		}

		#endregion

		#region Collision

		public static bool CircleWithinCircle(Vector2 centerA, Vector2 centerB, float radiusA, float radiusB)
		{
			float radii = radiusA + radiusB;
			return (centerA - centerB).sqrMagnitude <= radii * radii;
		}

		public static bool PlayerWithinRadius(Player target, Vector3 position, float radius)
		{
			return target != null && CircleWithinCircle(position, target.ColliderCenter, radius, target.Player_CircleCollider2D.radius);
		}

		public static bool PlayerWithinRadius(Vector3 position, float radius)
		{
			return PlayerWithinRadius(player, position, radius);
		}

		public static bool PlayerOverlapCircle(Vector3 position, float radius)
		{
			return PlayerWithinRadius(player, position, radius);
		}

		public static bool CheckCircleCollisionVsPlayer(CircleCollider2D collider, Action onCollision)
		{
			Vector2 center = collider.transform.position.AddOffset(collider.offset);
			bool hit = PlayerWithinRadius(center, collider.radius);
			if (hit)
			{
				onCollision.SafeInvoke();
			}
			return hit;
		}

		// spreads the positions evenly around the circle, starting at rotation degrees
		public static void GetCirclePositions(List<Vector3> positions, Vector3 center, float radius, float rotation)
		{
			float step = 360f / Mathf.Max(1, positions.Count);
			for (int i = 0; i < positions.Count; i++)
			{
				float angle = (rotation + i * step) * Mathf.Deg2Rad;
				positions[i] = new Vector3(center.x + Mathf.Cos(angle) * radius, center.y + Mathf.Sin(angle) * radius, center.z);
			}
		}

		public static int GetNumberOfPlayers()
		{
			return player != null ? 1 : 0;
		}

		// the weapon swing that hits a circle once per swing: hitId remembers the swing
		public static bool HitWithPlayerWeapon(Vector2 position, float radius, int lastHitId, out int hitId)
		{
			hitId = lastHitId;
			if (player == null || player.weaponSwingId == lastHitId)
			{
				return false;
			}
			int count = Physics2D.OverlapCircleNonAlloc(position, radius, genericCollisions);
			for (int i = 0; i < count; i++)
			{
				if (genericCollisions[i] != null && genericCollisions[i].CompareTag(TAG_PLAYER_WEAPON))
				{
					hitId = player.weaponSwingId;
					return true;
				}
			}
			return false;
		}

		public static List<Projectile> ActivePlayerProjectilesHit(Vector2 position, float radius)
		{
			List<Projectile> hits = new List<Projectile>();
			List<Projectile> projectiles = ProjectileManager.currentProjectiles;
			for (int i = 0; i < projectiles.Count; i++)
			{
				Projectile projectile = projectiles[i];
				CircleCollider2D collider = projectile.Projectile_CircleCollider2D;
				if (!projectile.dead && CircleWithinCircle(position, collider.transform.position.AddOffset(collider.offset), radius, collider.radius))
				{
					hits.Add(projectile);
				}
			}
			return hits;
		}

		static bool TryGetClickPosition(out Vector2 clickPos)
		{
			Touch[] touches = GameInput.GetTouches();
			for (int i = 0; i < touches.Length; i++)
			{
				if (touches[i].phase == TouchPhase.Began)
				{
					clickPos = mainCamera.ScreenToWorldPoint(touches[i].position);
					return true;
				}
			}
			clickPos = Vector2.zero;
			return false;
		}

		public static bool ClickingWithinRadius(Vector2 position, float radius)
		{
			Vector2 clickPos;
			return TryGetClickPosition(out clickPos) && (clickPos - position).sqrMagnitude <= radius * radius;
		}

		public static bool ClickingWithinBounds(Bounds bounds, out Vector2 clickPos)
		{
			return TryGetClickPosition(out clickPos) && bounds.Contains(new Vector3(clickPos.x, clickPos.y, bounds.center.z));
		}

		public static bool ClickingWithinBounds(Bounds bounds)
		{
			Vector2 clickPos;
			return ClickingWithinBounds(bounds, out clickPos);
		}

		// attackable: obstacles the player can slash; otherwise the ones to steer clear of
		public static bool ObstaclesWithinRadius(float radius, Vector2 center, out Vector2 position, bool attackable)
		{
			for (int i = 0; i < _currentObstacles.Count; i++)
			{
				Obstacle obstacle = _currentObstacles[i];
				if (!obstacle.dead && obstacle.curHeath > 0 && obstacle.curDef.slashable == attackable
					&& CircleWithinCircle(center, obstacle.Obstacle_T.position, radius, obstacle.curDef.clickRadius))
				{
					position = obstacle.Obstacle_T.position;
					return true;
				}
			}
			position = Vector2.zero;
			return false;
		}

		public static bool BreakablesWithinRadius(float radius, Vector2 center, out Vector2 position)
		{
			for (int i = 0; i < _currentBreakables.Count; i++)
			{
				Breakable breakable = _currentBreakables[i];
				if (breakable.state == Breakable.State.Alive && CircleWithinCircle(center, breakable.Breakable_T.position, radius, breakable.curDef.colliderRadius))
				{
					position = breakable.Breakable_T.position;
					return true;
				}
			}
			position = Vector2.zero;
			return false;
		}

		public static bool PickupsWithinRadius(float radius, Vector2 center, out Vector2 position)
		{
			for (int i = 0; i < currentPickups.Count; i++)
			{
				Pickup pickup = currentPickups[i];
				if (!pickup.isDead && !pickup.isPickedUp && CircleWithinCircle(center, pickup.Pickup_T.position, radius, pickup.curDef.colliderRadius))
				{
					position = pickup.Pickup_T.position;
					return true;
				}
			}
			position = Vector2.zero;
			return false;
		}

		// the lane of a switch the player should step on
		public static bool SwitchesWithinRadius(float radius, Vector2 center, out LanePosition lane)
		{
			for (int i = 0; i < _currentSwitches.Count; i++)
			{
				Switch currentSwitch = _currentSwitches[i];
				if (currentSwitch.dead)
				{
					continue;
				}
				for (int v = 0; v < currentSwitch.visualSwitches.Length; v++)
				{
					VisualSwitch visualSwitch = currentSwitch.visualSwitches[v];
					if (!visualSwitch.hidden && visualSwitch.canPress && visualSwitch.IsCorrectLane()
						&& CircleWithinCircle(center, visualSwitch.transform.position, radius, currentSwitch.curDef.stepOnRadius))
					{
						lane = visualSwitch.lanePosition;
						return true;
					}
				}
			}
			lane = LanePosition.CenterLane;
			return false;
		}

		public static List<Obstacle> GetCurrentObjectsThatPass(Predicate<Obstacle> match)
		{
			List<Obstacle> obstacles = new List<Obstacle>();
			for (int i = 0; i < _currentObstacles.Count; i++)
			{
				if (!_currentObstacles[i].dead && match(_currentObstacles[i]))
				{
					obstacles.Add(_currentObstacles[i]);
				}
			}
			return obstacles;
		}

		#endregion

		#region Damage

		public static void DamagePlayersInRadius(Vector3 position, float radius, Monster monster, DamageData damageData, Action beforeDamage = null, Action playerBlocked = null)
		{
			if (PlayerWithinRadius(player, position, radius))
			{
				DamagePlayer(monster, damageData, beforeDamage, playerBlocked);
			}
		}

		public static void DamagePlayersInBounds(Bounds bounds, Monster monster, DamageData damageData, Action beforeDamage = null, Action playerBlocked = null)
		{
			if (player != null && bounds.Intersects(player.Player_CircleCollider2D.bounds))
			{
				DamagePlayer(monster, damageData, beforeDamage, playerBlocked);
			}
		}

		static void DamagePlayer(Monster monster, DamageData damageData, Action beforeDamage, Action playerBlocked)
		{
			if (monster != null)
			{
				damageData.source = monster;
			}
			beforeDamage.SafeInvoke();
			player.TakeDamage(damageData, playerBlocked);
		}

		// every live monster touching the circle of the damage's radius takes it; onHit for each one it hurt
		public static void DamageMonstersInRadius(Vector3 position, DamageData damageData, float damageMultiplier = 1f, Action<Monster> onHit = null)
		{
			float radius = Mathf.Max(damageData.minimumRadius, damageData.maximumRadius);
			List<Monster> monsters = new List<Monster>(ActorFactory.activeMonsterList);
			for (int i = 0; i < monsters.Count; i++)
			{
				Monster monster = monsters[i];
				if (monster == null || !monster.IsAlive() || !monster.CollidedWithMonster(position, radius))
				{
					continue;
				}
				DamageData damage = damageData.Clone();
				damage.amount *= damageMultiplier;
				if (monster.TakeDamage(damage))
				{
					onHit.SafeInvoke(monster);
				}
			}
		}

		#endregion

		#region Revive

		static int _adReviveReadyUnixTime;
		static int _phoenixPlumeReadyUnixTime;

		public static int GetCurrentGemReviveCost()
		{
			GlobalPlayerDataFile data = DefManager.globalPlayerDataFile;
			return data.reviveGemCost + data.reviveGemGrowth * currentStats.sessionStats.revivePaidCount;
		}

		public static float ReviveHPAmount(Player target)
		{
			return Mathf.Max(def.minReviveHealth, target.GetMaxHP() * DefManager.globalPlayerDataFile.payGemRevivePercent / 100f);
		}

		public static void RevivePlayer(Player target, ReviveType type, int hp)
		{
			float health = hp > 0 ? hp : ReviveHPAmount(target);
			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.revived = true;
				ScreenHUD.instance.reviveHealthAmount = health;
			}
			SetGameState(GameState.Playing);
			StartCR(type == ReviveType.FreeRevive ? target.EmberReviveCR(health) : target.AngleicReviveCR(health));
			target.PlayCurrentMusic();
		}

		public static bool AdReviveReady()
		{
			return ServerManager.CurrentUnixTime >= _adReviveReadyUnixTime;
		}

		public static void AdWatchedForRevive()
		{
			GlobalPlayerDataFile data = DefManager.globalPlayerDataFile;
			_adReviveReadyUnixTime = ServerManager.CurrentUnixTime + data.adRunCooldown + data.reviveAdGrowthSecs * currentStats.sessionStats.reviveAdsWatched;
		}

		public static string AdTimeRemainingFormatted()
		{
			return TimeSpan.FromSeconds(Mathf.Max(0, _adReviveReadyUnixTime - ServerManager.CurrentUnixTime)).ToHMSTimeLeftString();
		}

		public static bool PhoenixPlumeReviveReady()
		{
			return ServerManager.CurrentUnixTime >= _phoenixPlumeReadyUnixTime;
		}

		public static void PhoenixPlumeForRevive()
		{
			GlobalPlayerDataFile data = DefManager.globalPlayerDataFile;
			_phoenixPlumeReadyUnixTime = ServerManager.CurrentUnixTime + data.phoenixPlumeRunCooldown + data.phoenixPlumeGrowthSecs * currentStats.sessionStats.revivePaidCount;
		}

		public static string PhoenixTimeRemainingFormatted()
		{
			return TimeSpan.FromSeconds(Mathf.Max(0, _phoenixPlumeReadyUnixTime - ServerManager.CurrentUnixTime)).ToHMSTimeLeftString();
		}

		#endregion

		#region Updates

		static void TickList<T>(List<T> list, float deltaTime, Func<T, bool> isDead, Action<T, float> tick, Action<T> remove)
		{
			for (int i = 0; i < list.Count; i++)
			{
				T item = list[i];
				if (item == null)
				{
					list.RemoveAt(i--);
				}
				else if (isDead(item))
				{
					list.RemoveAt(i--);
					remove(item);
				}
				else
				{
					tick(item, deltaTime);
				}
			}
		}

		static void Despawn(Component component)
		{
			ObjectPooling.Despawn(component);
		}

		static void UpdateGenEffects(float deltaTime)
		{
			TickList(_currentGenEffects, deltaTime, e => e.dead, (e, t) => e.Tick(t), e => { e.DeathCleanup(); Despawn(e); });
		}

		static void UpdateWorldObjects(float deltaTime)
		{
			TickList(_currentObstacles, deltaTime, o => o.dead, (o, t) => o.Tick(t), o => { o.DeathCleanup(); Despawn(o); });
			TickList(currentPickups, deltaTime, p => p.isDead, (p, t) => p.Tick(t), p => { p.DeathCleanup(); Despawn(p); });
			TickList(_currentBreakables, deltaTime, b => b.state == Breakable.State.Dead, (b, t) => b.Tick(t), b => { b.DeathCleanup(); Despawn(b); });
			TickList(_currentSwitches, deltaTime, s => s.dead, (s, t) => s.Tick(t), s => { s.DeathCleanup(); Despawn(s); });
			TickList(_currentAreaSigns, deltaTime, s => s.dead, (s, t) => s.Tick(t), s => { s.DeathCleanup(); Despawn(s); });
			TickList(_currentWarpPortals, deltaTime, w => w.dead, (w, t) => w.Tick(t), w => { w.DeathCleanup(); Despawn(w); });
			TickList(_currentGameModeChoiceSigns, deltaTime, s => s.dead, (s, t) => s.Tick(t), s => Despawn(s));
			TickList(_currentMapTriggers, deltaTime, m => m.dead, (m, t) => m.Tick(t), m => Despawn(m));
			TickList(_currentClickables, deltaTime, c => c.dead, (c, t) => c.Tick(t), c => { c.DeathCleanup(); Despawn(c); });
			TickList(_currentClickWarps, deltaTime, c => c.dead, (c, t) => c.Tick(t), c => { c.DeathCleanup(); Despawn(c); });
			TickList(_currentTutorialActions, deltaTime, a => a.dead, (a, t) => a.Tick(t), a => a.DeathCleanup());
			TickList(_currentTrunks, deltaTime, t => t.dead, (t, d) => t.Tick(d), t => { t.DeathCleanup(); Despawn(t); });
		}

		static void UpdateMonsters(float deltaTime)
		{
			ActorFactory.UpdateActiveMonstersOnScreen();
			List<Monster> monsters = ActorFactory.activeMonsterList;
			for (int i = 0; i < monsters.Count; i++)
			{
				Monster monster = monsters[i];
				if (monster.CurrentState == MonsterState.Dead && !monster.DoingAction)
				{
					ActorFactory.DespawnMonster(monster, i);
					i--;
				}
				else
				{
					monster.Tick(deltaTime);
				}
			}
		}

		static void UpdateBars()
		{
			TickList(currentHPBars, 0f, b => b.dead, (b, t) => b.SetPosition(), b => b.Despawn());
			TickList(currentEnemyStatusEffectBars, 0f, b => b.dead, (b, t) => b.SetPosition(), b => b.Despawn());
		}

		static void UpdatePaletteAnims(float deltaTime)
		{
			TickList(_paletteAnims, deltaTime, p => p.animDead, (p, t) => p.TickAnim(t), p => { });
		}

		// everything of a run goes away
		static void ClearBattle()
		{
			List<Monster> monsters = ActorFactory.activeMonsterList;
			for (int i = monsters.Count - 1; i >= 0; i--)
			{
				ActorFactory.DespawnMonster(monsters[i], i);
			}
			ProjectileManager.ClearProjectiles();
			EnemyProjectileManager.ClearProjectiles();
			ClearBattleEffects();
			ClearDroplets();
			TickList(_currentGenEffects, 0f, e => true, (e, t) => { }, e => { e.DeathCleanup(); Despawn(e); });
			TickList(_currentObstacles, 0f, o => true, (o, t) => { }, o => { o.DeathCleanup(); Despawn(o); });
			TickList(currentPickups, 0f, p => true, (p, t) => { }, p => { p.DeathCleanup(); Despawn(p); });
			TickList(_currentBreakables, 0f, b => true, (b, t) => { }, b => { b.DeathCleanup(); Despawn(b); });
			TickList(_currentSwitches, 0f, s => true, (s, t) => { }, s => { s.DeathCleanup(); Despawn(s); });
			TickList(_currentAreaSigns, 0f, s => true, (s, t) => { }, s => { s.DeathCleanup(); Despawn(s); });
			TickList(_currentWarpPortals, 0f, w => true, (w, t) => { }, w => { w.DeathCleanup(); Despawn(w); });
			TickList(_currentGameModeChoiceSigns, 0f, s => true, (s, t) => { }, s => Despawn(s));
			TickList(_currentMapTriggers, 0f, m => true, (m, t) => { }, m => Despawn(m));
			TickList(_currentClickables, 0f, c => true, (c, t) => { }, c => { c.DeathCleanup(); Despawn(c); });
			TickList(_currentClickWarps, 0f, c => true, (c, t) => { }, c => { c.DeathCleanup(); Despawn(c); });
			TickList(_currentTutorialActions, 0f, a => true, (a, t) => { }, a => a.DeathCleanup());
			TickList(_currentTrunks, 0f, t => true, (t, d) => { }, t => { t.DeathCleanup(); Despawn(t); });
			currentRewards.Clear();
		}

		#endregion
	}
}
