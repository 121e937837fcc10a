using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The choose-a-chest minigame, a shell game. Each round the chests (the chest props of the minigame's section) open
	// to show what they hold: coins, maybe a heart, and bombs in the rest. They close and are shuffled, then the player
	// opens them one by one: a coin scores, a heart heals, a bomb costs a heart. Once every coin is found the round is
	// over, the chests left closed earn a bonus, and the next round shuffles more; out of hearts, the game is over.
	public class ChooseChestMinigame : IMiniGame
	{
		public class ChooseChestGameInfo
		{
			public int round = 1;
			public int score;
			public int bestScore;
			public int health;
			public float uiDisplayHealth;
			public bool gameOver;
		}

		enum Content
		{
			Bomb, Coin, Heart
		}

		class Chest
		{
			public GenEffect closed;
			public List<GenEffect> open = new List<GenEffect>();
			public Content content;
			public bool opened;

			public Vector3 Position
			{
				get { return closed.GenEffect_T.position; }
			}

			public void Open()
			{
				closed.SetActive(false);
				open.Add(Game.CreateGenEffect(Position, GenEffectType.ChooseChest_ChestOpenBG));
				GenEffectType shown = content == Content.Coin ? GenEffectType.ChooseChest_ChestContentCoin
					: content == Content.Heart ? GenEffectType.ChooseChest_Heart : GenEffectType.ChooseChest_Bomb;
				open.Add(Game.CreateGenEffect(Position, shown));
				open.Add(Game.CreateGenEffect(Position, GenEffectType.ChooseChest_ChestOpenFG));
			}

			public void Close()
			{
				GenEffect.IfNotNullKill(open);
				open.Clear();
				closed.SetActive(true);
				opened = false;
			}

			public void Cleanup()
			{
				GenEffect.IfNotNullKill(open);
				open.Clear();
				GenEffect.IfNotNullKill(closed);
			}
		}

		const float REVEAL_TIME = 1.5f;

		public static ChooseChestGameInfo info;
		public static ChooseChestMinigameDef chooseChestDef;
		public static MinigameDef miniGameDef;
		public static MapSection currentSection;
		public static Player player;
		public static NPC ludwig;

		static List<Chest> _chests = new List<Chest>();
		static List<Vector3> _chestPositions;
		static bool _choosing;
		static bool _started;
		static int _coinsLeft;
		static int _roundsWithoutHeart;
		static int _roundGen;

		public bool RequiresSceneCleanup()
		{
			return false;
		}

		public bool FadeCielingOut()
		{
			return true;
		}

		public IEnumerator Init(MinigameDef def, MapSection minigameSection, Player player, bool instantStart)
		{
			miniGameDef = def;
			currentSection = minigameSection;
			ChooseChestMinigame.player = player;
			chooseChestDef = DefManager.GetChooseChestDef(def.typeDefId);
			_started = false;
			_choosing = false;
			_roundsWithoutHeart = 0;

			MinigameInst inst = PlayerManager.minigameData.GetInst(def.id);
			info = new ChooseChestGameInfo();
			info.health = chooseChestDef.numHearts;
			info.uiDisplayHealth = info.health;
			info.bestScore = inst != null ? inst.highestScore : 0;

			ludwig = new NPC(GenEffectType.NPC_Ludwig, Character.Ludvig);
			ludwig.PlayAnimation("Cheer");

			// the chests stand where the section's chest props are (on a restart, where they stood)
			List<GenEffect> props = Game.GetCurrentPropsOfType(GenEffectType.ChooseChest_ChestIdle);
			if (props.Count > 0 || _chestPositions == null)
			{
				_chestPositions = new List<Vector3>();
				for (int i = 0; i < props.Count; i++)
				{
					_chestPositions.Add(props[i].GenEffect_T.position);
					props[i].Kill();
				}
				_chestPositions.Sort((a, b) => a.x.CompareTo(b.x));
			}
			for (int i = 0; i < _chestPositions.Count; i++)
			{
				Chest chest = new Chest();
				chest.closed = Game.CreateGenEffect(_chestPositions[i], GenEffectType.ChooseChest_ChestIdle);
				_chests.Add(chest);
				Game.CreateGenEffect(_chestPositions[i], GenEffectType.ChooseChest_ChestDust);
				if (!instantStart)
				{
					Audio.PlaySound(SoundFXType.MinigameChestPoof);
					yield return new WaitUntil(0.1f, Game.NotPaused);
				}
			}
			Audio.PlaySound(SoundFXType.MinigameStart);
			yield return null;
		}

		public void ShowUI()
		{
			ScreenHUD hud = ScreenHUD.instance;
			hud.InitializeChooseChestUI(chooseChestDef);
			hud.ChooseChestRoundContainer_T.SetActive(true);
			hud.ChooseChestBestContainer_T.SetActive(true);
			hud.ChooseChestHeartContainer_T.SetActive(true);
			hud.UpdateChooseChestUI(info);
		}

		public void CurtainsHaveOpened()
		{
			if (!_started)
			{
				_started = true;
				Game.StartCR(RoundCR());
			}
		}

		IEnumerator RoundCR()
		{
			ChooseChestRoundDef roundDef = chooseChestDef.GetRoundDef(info.round - 1);
			int gen = _roundGen;
			bool roundShown = false;
			ScreenHUD.instance.ShowMinigameRound(info.round, () => roundShown = true);
			ScreenHUD.instance.UpdateChooseChestUI(info);
			ScreenHUD.instance.PopChooseChestRoundLabel();
			while (!roundShown)
			{
				yield return null;
			}
			if (gen != _roundGen)
			{
				yield break;
			}
			if (_chests.Count == 0)
			{
				EndGame();
				yield break;
			}

			FillChests(roundDef);
			for (int i = 0; i < _chests.Count; i++)
			{
				_chests[i].Open();
			}
			ludwig.PlayAnimation("Whistle");
			yield return new WaitUntil(REVEAL_TIME / Mathf.Max(0.01f, roundDef.contentRevealSpeedMultiplier), Game.NotPaused);
			if (gen != _roundGen)
			{
				yield break;
			}
			for (int i = 0; i < _chests.Count; i++)
			{
				_chests[i].Close();
			}

			for (int s = 0; s < roundDef.numChestShuffles; s++)
			{
				yield return new WaitUntil(roundDef.shuffleDelay, Game.NotPaused);
				if (gen != _roundGen)
				{
					yield break;
				}
				ShufflePairs(roundDef);
				yield return new WaitUntil(roundDef.shuffleTime, Game.NotPaused);
				if (gen != _roundGen)
				{
					yield break;
				}
			}
			_choosing = true;
		}

		// coins in numCoins chests, maybe a heart (likelier each round without one), bombs in the rest
		void FillChests(ChooseChestRoundDef roundDef)
		{
			List<Chest> order = new List<Chest>(_chests);
			order.Shuffle();
			_coinsLeft = Mathf.Clamp(roundDef.numCoins, 1, order.Count);
			float heartChance = roundDef.chanceForHeart + chooseChestDef.heartLuckChanceIncrease * 100f * _roundsWithoutHeart;
			bool heart = _coinsLeft < order.Count && Random.Range(0f, 100f) < heartChance;
			_roundsWithoutHeart = heart ? 0 : _roundsWithoutHeart + 1;
			for (int i = 0; i < order.Count; i++)
			{
				order[i].content = i < _coinsLeft ? Content.Coin : (heart && i == _coinsLeft ? Content.Heart : Content.Bomb);
				order[i].opened = false;
			}
		}

		// shufflePairs pairs of chests trade places at once
		void ShufflePairs(ChooseChestRoundDef roundDef)
		{
			List<Chest> order = new List<Chest>(_chests);
			order.Shuffle();
			int pairs = Mathf.Clamp(roundDef.shufflePairs, 1, order.Count / 2);
			for (int p = 0; p < pairs; p++)
			{
				Chest a = order[p * 2];
				Chest b = order[p * 2 + 1];
				Vector3 posA = a.Position;
				Vector3 posB = b.Position;
				Game.StartCR(Utils.Coroutines.Move(a.closed.GenEffect_T, posA, posB, roundDef.shuffleTime));
				Game.StartCR(Utils.Coroutines.Move(b.closed.GenEffect_T, posB, posA, roundDef.shuffleTime));
			}
			Audio.PlaySound(SoundFXType.MinigameCartSwipe);
		}

		public void Tick(float dt)
		{
			if (!_choosing || info.gameOver || !Input.GetMouseButtonDown(0))
			{
				return;
			}
			for (int i = 0; i < _chests.Count; i++)
			{
				Chest chest = _chests[i];
				if (!chest.opened && Game.ClickingWithinBounds(chest.closed.Sprite_SpriteRenderer.bounds))
				{
					OpenChest(chest);
					break;
				}
			}
		}

		void OpenChest(Chest chest)
		{
			chest.opened = true;
			chest.Open();
			switch (chest.content)
			{
				case Content.Coin:
					_coinsLeft--;
					info.score += chooseChestDef.pointsPerCoin;
					Game.CreateBuffLabel(chest.Position + Vector3.up, "+" + chooseChestDef.pointsPerCoin, UIInGameLabelType.Block);
					ScreenHUD.instance.PopChooseChestScoreLabel();
					Audio.PlaySound(SoundFXType.MinigameCartCoinCollect);
					break;
				case Content.Heart:
					info.health = Mathf.Min(chooseChestDef.numHearts, info.health + 1);
					ScreenHUD.instance.PopChooseChestHeart(info.health - 1);
					Audio.PlaySound(SoundFXType.MinigameCartRepairCollect);
					break;
				case Content.Bomb:
					info.health--;
					ScreenHUD.instance.PopChooseChestHeart(info.health);
					Game.CreateGenEffect(chest.Position, GenEffectType.ChooseChest_BombExplosion);
					CameraController.CameraShake(0.05f, 0.2f);
					Audio.PlaySound(SoundFXType.BattleExplosion);
					ludwig.PlayAnimation("Laugh");
					break;
			}
			info.uiDisplayHealth = info.health;
			ScreenHUD.instance.UpdateChooseChestUI(info);

			if (info.health <= 0)
			{
				EndGame();
			}
			else if (_coinsLeft <= 0)
			{
				_choosing = false;
				int unopened = _chests.FindAll(x => !x.opened).Count;
				int bonus = unopened * chooseChestDef.pointsPerCoin;
				info.score += bonus;
				ScreenHUD.instance.UpdateChooseChestUI(info);
				ludwig.PlayAnimation("Cheer");
				UI.ShowChooseChestRoundOverPopup(unopened, info.health, info.round, bonus, NextRound);
			}
		}

		void NextRound()
		{
			for (int i = 0; i < _chests.Count; i++)
			{
				_chests[i].Close();
			}
			info.round++;
			ScreenHUD.instance.UpdateChooseChestUI(info);
			Game.StartCR(RoundCR());
		}

		void EndGame()
		{
			_choosing = false;
			info.gameOver = true;
			ScreenHUD.instance.ClearBouncyTextQueue();
			ScreenHUD.instance.ShowBouncyText(LocalizationManager.GetText("ui_common_minigame_game_over"), () =>
			{
				Game.EndMinigame(miniGameDef.id, info.score);
			});
		}

		public bool Quit()
		{
			bool forfeit = false;
			if (!info.gameOver)
			{
				info.health = 0;
				info.uiDisplayHealth = 0;
				EndGame();
				forfeit = true;
			}
			return forfeit;
		}

		public void Restart()
		{
			Cleanup();
			Game.StartCR(Init(miniGameDef, currentSection, player, true), () =>
			{
				ShowUI();
				CurtainsHaveOpened();
			});
		}

		public void Cleanup()
		{
			_choosing = false;
			_roundGen++;
			for (int i = 0; i < _chests.Count; i++)
			{
				_chests[i].Cleanup();
			}
			_chests.Clear();
			ScreenHUD hud = ScreenHUD.instance;
			hud.CleanupChooseChestUI();
			hud.ChooseChestRoundContainer_T.SetActive(false);
			hud.ChooseChestBestContainer_T.SetActive(false);
			hud.ChooseChestHeartContainer_T.SetActive(false);
		}
	}
}
