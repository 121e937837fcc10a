using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using System.Text;

namespace CALNEVEL
{
	public partial class Game : Singleton<Game>
	{
		#region Constants

		private const string SETTINGS_FILENAME = "settings.json";
		private const string LOCAL_DATA_FILENAME = "localData.json";
		private const string DISPLAY_DATA_FILENAME = "displayData.json";
		private const string FAVOURITE_DATA_FILENAME = "favourites_{0}.json";
		private const string DEF_FOLDER = "DefFiles";
		private const int TAR_BLOCK_SIZE = 512;
		private const int SORT_ORDER_PER_PIXEL = 10;
		private const int MAX_DEBUG_MESSAGES = 10;

		#endregion

		#region Static Variables

		public static bool playerCanUseInput;
		public static List<Action> debugGizmoActions = new List<Action>();

		static Color _globalColor = Color.white;
		static Coroutine _globalColorRoutine;
		static bool _debugOptionsActive;
		static float _totalTime;
		static Dictionary<DQ2SortingLayers, string> _sortingLayers = new Dictionary<DQ2SortingLayers, string>();
		static List<AsyncResRequest> asyncResRequests = new List<AsyncResRequest>();
		static List<string> _debugMessages = new List<string>();

		float syncServerTime;

		#endregion

		#region Coroutines

		public static Coroutine StartCR(IEnumerator routine)
		{
			return instance.StartCoroutine(routine);
		}

		public static Coroutine StartCR(IEnumerator routine, Action onFinished, float delay = 0f)
		{
			return instance.StartCoroutine(RunThenCR(routine, onFinished, delay));
		}

		static IEnumerator RunThenCR(IEnumerator routine, Action onFinished, float delay)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			yield return routine;
			onFinished.SafeInvoke();
		}

		public static Coroutine Run(IEnumerator routine)
		{
			return StartCR(routine);
		}

		public static void StopCR(Coroutine routine)
		{
			if (routine != null)
			{
				instance.StopCoroutine(routine);
			}
		}

		public static void StopCR(ref Coroutine routine)
		{
			StopCR(routine);
			routine = null;
		}

		public static Coroutine DelayedFunction(Action function, float delay)
		{
			return StartCR(DelayedFunctionCR(function, delay));
		}

		static IEnumerator DelayedFunctionCR(Action function, float delay)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			function.SafeInvoke();
		}

		// counts a timer down; true on the frame it runs out
		public static bool DecrementTimer(ref float timer, float dt)
		{
			if (timer > 0)
			{
				timer -= dt;
				if (timer <= 0)
				{
					timer = 0;
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Game State

		public static void SetGameState(GameState newState)
		{
			state = newState;
		}

		public static bool IsPaused()
		{
			return state == GameState.Paused;
		}

		public static bool NotPaused()
		{
			return state != GameState.Paused;
		}

		public static void GlobalColorChange(Color to, float time)
		{
			if (_globalColorRoutine != null)
			{
				StopCR(ref _globalColorRoutine);
			}
			_globalColorRoutine = StartCR(GlobalColorChangeCR(_globalColor, to, time));
		}

		static IEnumerator GlobalColorChangeCR(Color from, Color to, float time)
		{
			float t = 0;
			while (t < time)
			{
				t += dt;
				SetGlobalColor(Color.Lerp(from, to, Mathf.Clamp01(t / time)));
				yield return null;
			}
			SetGlobalColor(to);
			_globalColorRoutine = null;
		}

		static void SetGlobalColor(Color color)
		{
			_globalColor = color;
			if (onGlobalColorChange != null)
			{
				onGlobalColorChange(color);
			}
		}

		#endregion

		#region Text

		public static string TEXT(string token)
		{
			return LocalizationManager.GetText(token);
		}

		public static string[] TEXT(string[] tokens)
		{
			string[] texts = new string[tokens.Length];
			for (int i = 0; i < tokens.Length; i++)
			{
				texts[i] = TEXT(tokens[i]);
			}
			return texts;
		}

		// the numbered texts token_0, token_1, ... (all there are, or the first count of them)
		public static string[] TEXTNS(string token, int count = -1)
		{
			List<string> texts = new List<string>();
			string numberedToken = token + "_" + texts.Count;
			while ((count < 0 || texts.Count < count) && LocalizationManager.GetText(numberedToken) != numberedToken)
			{
				texts.Add(LocalizationManager.GetText(numberedToken));
				numberedToken = token + "_" + texts.Count;
			}
			return texts.ToArray();
		}

		#endregion

		#region Debug

		public static bool SanityCheck(bool condition, string message = null)
		{
			if (!condition)
			{
				Debug.LogWarning(ATTENTION_PREFIX + " Sanity check failed" + (message != null ? ": " + message : string.Empty));
			}
			return condition;
		}

		public static void Log(string message, LogType type = LogType.Log)
		{
			switch (type)
			{
				case LogType.Warning:
					Debug.LogWarning(message);
					break;
				case LogType.Error:
					Debug.LogError(message);
					break;
				default:
					Debug.Log(message);
					break;
			}
		}

		public static void Log(bool isError, string message = null, object context = null)
		{
			string text = (message ?? "Unexpected state") + (context != null ? " (" + context + ")" : string.Empty);
			Log(ATTENTION_PREFIX + " " + text, isError ? LogType.Error : LogType.Log);
		}

		// the recent battle procs, shown in the HUD's debug log
		public static void AddDebugMessage(string message, bool important = false)
		{
			_debugMessages.Add(important ? "[" + message + "]" : message);
			if (_debugMessages.Count > MAX_DEBUG_MESSAGES)
			{
				_debugMessages.RemoveAt(0);
			}
			if (ScreenHUD.instance != null && ScreenHUD.instance.DebugLogLabel_UILabel != null)
			{
				ScreenHUD.instance.DebugLogLabel_UILabel.text = string.Join("\n", _debugMessages);
			}
		}

		void OnDrawGizmos()
		{
			for (int i = 0; i < debugGizmoActions.Count; i++)
			{
				debugGizmoActions[i]();
			}
		}

		public static void MemoryCleanup()
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		#endregion

		#region Sorting

		public static int GetSortOrderDepending(Transform trans, float offset = 0f)
		{
			float camY = CameraController.camTransform != null ? CameraController.camTransform.position.y : 0f;
			return -Mathf.RoundToInt((trans.position.y + offset - camY) * PixelsPerUnit) * SORT_ORDER_PER_PIXEL;
		}

		public static void SetSortOrderDepending(SpriteRenderer renderer, Transform trans, float offset = 0f)
		{
			renderer.sortingOrder = GetSortOrderDepending(trans, offset);
		}

		public static int SortLoot(ILootDrop a, ILootDrop b)
		{
			int result = b.GetLootDropRarity().CompareTo(a.GetLootDropRarity());
			if (result == 0)
			{
				result = a.GetLootDropType().CompareTo(b.GetLootDropType());
			}
			if (result == 0)
			{
				result = string.CompareOrdinal(a.GetLootDropName(), b.GetLootDropName());
			}
			return result;
		}

		public static int SortLootDroplets(LootDroplet a, LootDroplet b)
		{
			if (a.lootDrop == null || b.lootDrop == null)
			{
				return (a.lootDrop == null).CompareTo(b.lootDrop == null);
			}
			return SortLoot(a.lootDrop, b.lootDrop);
		}

		public static int SortItemsForGearTab(IInventoryItem a, IInventoryItem b)
		{
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			int result = b.IsEquipped(classInst).CompareTo(a.IsEquipped(classInst));
			if (result == 0)
			{
				result = b.GetRarity().CompareTo(a.GetRarity());
			}
			if (result == 0)
			{
				result = b.GetBaseLevel(classInst).CompareTo(a.GetBaseLevel(classInst));
			}
			if (result == 0)
			{
				result = b.GetCreationUnixTime().CompareTo(a.GetCreationUnixTime());
			}
			return result;
		}

		public static int SortItems(IInventoryItem a, IInventoryItem b)
		{
			int result = b.GetRarity().CompareTo(a.GetRarity());
			if (result == 0 && a is ItemInst && b is ItemInst)
			{
				result = (a as ItemInst).itemDefId.CompareTo((b as ItemInst).itemDefId);
			}
			return result;
		}

		public static int SortTools(IInventoryItem a, IInventoryItem b)
		{
			return (a as ToolInst).toolDefId.CompareTo((b as ToolInst).toolDefId);
		}

		public static int SortKeyItems(IInventoryItem a, IInventoryItem b)
		{
			return (a as KeyItemInst).Def.sortOrder.CompareTo((b as KeyItemInst).Def.sortOrder);
		}

		// unlocked abilities first (their displaySortUnlocked is a large negative bonus), then by ability id
		public static int SortAbilities(IInventoryItem a, IInventoryItem b)
		{
			AbilityInventoryItem abilityA = a as AbilityInventoryItem;
			AbilityInventoryItem abilityB = b as AbilityInventoryItem;
			int sortA = abilityA.availableAbility.displaySortUnlocked + abilityA.def.id;
			int sortB = abilityB.availableAbility.displaySortUnlocked + abilityB.def.id;
			return sortA.CompareTo(sortB);
		}

		#endregion

		#region Save Data

		public static string GetSaveLocation()
		{
			return Application.persistentDataPath;
		}

		public static string GetDefFolderLocation()
		{
			return Path.Combine(Application.dataPath, DEF_FOLDER);
		}

		public static string GetDefFilePath(string filename)
		{
			return Path.Combine(GetDefFolderLocation(), filename);
		}

		public static string GetFavouriteDataFilename()
		{
			return Path.Combine(GetSaveLocation(), string.Format(FAVOURITE_DATA_FILENAME, PlayerManager.PlayerId));
		}

		// serializable data is kept as a binary file, the rest as json text
		public static T LoadDataFile<T>(string path, bool isSerializable = false) where T : class
		{
			if (!File.Exists(path))
			{
				return null;
			}
			try
			{
				string json;
				if (isSerializable)
				{
					using (BinaryReader reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
					{
						json = reader.ReadString();
					}
				}
				else
				{
					json = File.ReadAllText(path);
				}
				return JsonUtility.FromJson<T>(json);
			}
			catch (Exception e)
			{
				Debug.LogWarning(ATTENTION_PREFIX + " Could not read " + path + ": " + e.Message);
				return null;
			}
		}

		public static void SaveDataFile<T>(string path, T data, bool isSerializable = false) where T : class
		{
			if (data == null)
			{
				return;
			}
			string json = JsonUtility.ToJson(data);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (isSerializable)
			{
				using (BinaryWriter writer = new BinaryWriter(File.Create(path), Encoding.UTF8))
				{
					writer.Write(json);
				}
			}
			else
			{
				File.WriteAllText(path, json);
			}
		}

		public static GameSettingsData LoadGameSettingsDataFromDisk()
		{
			return LoadDataFile<GameSettingsData>(Path.Combine(GetSaveLocation(), SETTINGS_FILENAME)) ?? new GameSettingsData();
		}

		public static void SaveGameSettingsToDisk()
		{
			SaveDataFile(Path.Combine(GetSaveLocation(), SETTINGS_FILENAME), gameSettings);
		}

		public static LocalData LoadNotificationDataFromDisk()
		{
			return LoadDataFile<LocalData>(Path.Combine(GetSaveLocation(), LOCAL_DATA_FILENAME)) ?? new LocalData();
		}

		public static void SaveLocalDataToDisk()
		{
			SaveDataFile(Path.Combine(GetSaveLocation(), LOCAL_DATA_FILENAME), localDataInstance);
		}

		public static void SaveCharacterDisplayDataToDisk(PlayerDisplayData displayData)
		{
			SaveDataFile(Path.Combine(GetSaveLocation(), DISPLAY_DATA_FILENAME), displayData);
		}

		public static void DEBUG_RemoveDataFiles()
		{
			string[] files = { GetSaveFileLocation(), Path.Combine(GetSaveLocation(), SETTINGS_FILENAME), Path.Combine(GetSaveLocation(), LOCAL_DATA_FILENAME), Path.Combine(GetSaveLocation(), DISPLAY_DATA_FILENAME), GetFavouriteDataFilename() };
			for (int i = 0; i < files.Length; i++)
			{
				if (File.Exists(files[i]))
				{
					File.Delete(files[i]);
				}
			}
		}

		// the def json files of the server's data.tar, by class name
		public static Dictionary<string, string> ReadDataZipFile(byte[] bytes)
		{
			Dictionary<string, string> filesByName = new Dictionary<string, string>();
			int offset = 0;
			while (offset + TAR_BLOCK_SIZE <= bytes.Length && bytes[offset] != 0)
			{
				string name = Encoding.ASCII.GetString(bytes, offset, 100).TrimEnd('\0');
				string sizeText = Encoding.ASCII.GetString(bytes, offset + 124, 12).Trim('\0', ' ');
				int size = sizeText.Length > 0 ? Convert.ToInt32(sizeText, 8) : 0;
				char type = (char)bytes[offset + 156];
				offset += TAR_BLOCK_SIZE;
				if ((type == '0' || type == '\0') && name.EndsWith(".json"))
				{
					filesByName[Path.GetFileNameWithoutExtension(name)] = Encoding.UTF8.GetString(bytes, offset, size);
				}
				offset += (size + TAR_BLOCK_SIZE - 1) / TAR_BLOCK_SIZE * TAR_BLOCK_SIZE;
			}
			return filesByName;
		}

		#endregion

		#region Login

		// PlatformManager.Login's answer: the player's data, or null for a new player
		void ProcessPlayerData(PlayerData playerData, bool platformAccountFound, string guid, bool mismatch)
		{
			if (playerData == null)
			{
				playerDataNotFound = true;
			}
			else
			{
				SetPlayerData(playerData);
				UpdateDisplayPlayer();
				SaveCharacterDisplayDataToDisk(PlayerManager.displayData);
			}
			_loginProcessed = true;
		}

		#endregion
	}
}
