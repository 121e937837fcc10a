/*
 * Keeps the player's quest state on the client. ProcessNewData builds the active quest list and
 * the lookup from server data, sorts incoming tasks into their quests, and creates instances for
 * quest definitions the player has not started. Game events call AddQuestProgress, which updates
 * the tracked incomplete tasks of that type; ProcessDirtyQuests then advances every quest whose
 * current step is finished, looping until a pass changes nothing. Finished steps, dirty tasks, new
 * quests and turned-in items go to the server in one request at a time, and the response clears
 * those batches, removes used items and rebuilds task tracking. All shared state sits in static
 * fields, so ProcessNewData must run before the other calls, and GetQuestText separately fills
 * {TYPE_id} placeholders with colored definition names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CALNEVEL
{
	public static class QuestManager
	{
		/// <summary>
		/// Raised at the end of each RebuildQuestNotifs, after the notifier flags are recomputed.
		/// </summary>
		public static event Action QuestsUpdated = null;

		/// <summary>
		/// Holds quests that are started or waiting to start; finished non-repeatable quests are
		/// removed, repeatable ones stay. It is null until ProcessNewData runs.
		/// </summary>
		static List<QuestInstance> _activeQuests;
		/// <summary>
		/// Holds every non-disabled quest by questId, including finished ones; the queries below
		/// read this rather than _activeQuests.
		/// </summary>
		static Dictionary<int,QuestInstance> _questsLookup;
		/// <summary>
		/// Incomplete tasks of listed quests, grouped by task type and rebuilt wholesale by
		/// RefreshTaskTracking; tasks of a step begun since the last rebuild are not in it yet.
		/// </summary>
		static Dictionary<TaskType, List<TaskInstance>> _trackingTasks;

		/// <summary>
		/// Set while an item turn-in request is in flight; TurnInQuestItems returns early while it
		/// is set.
		/// </summary>
		public static bool turningInQuestItems = false;
		/// <summary>
		/// Set while a step-complete request is in flight, so ProcessDirtyQuests only queues; the
		/// response sends again if quests were queued meanwhile.
		/// </summary>
		public static bool sendingInStepComplete = false;
		public static QuestData questData;
		/// <summary>
		/// One flag per QuestNotifier value, recomputed by RebuildQuestNotifs; null until the first
		/// rebuild.
		/// </summary>
		static Dictionary<QuestNotifier, bool> _notificationActive;
		
		/// <summary>
		/// Quests whose current step finished and still need reporting; the list and its lookup by
		/// questId are changed together so a quest is queued once.
		/// </summary>
		static List<QuestInstance> _questsWithCompletedSteps;
		static Dictionary<int, QuestInstance> _questsWithCompletedStepsLookup;
		/// <summary>
		/// Filled by CompileQuestElementsWithMinorUpdates just before each request and cleared
		/// after a successful response.
		/// </summary>
		static List<QuestInstance> _newQuests;
		static List<TaskInstance> _tasksWithProgressAndCleanParents;
		
		/// <summary>
		/// Items copied from turn-in definitions, sent as usedItems and removed from the inventory
		/// when either response arrives; it is appended to, so several turn-ins can accumulate.
		/// </summary>
		static List<ItemIdCountPair> _turnIn;
		/// <summary>
		/// Snapshot of _questsWithCompletedSteps taken when the step-complete request is sent,
		/// letting the response tell sent quests from ones queued afterwards.
		/// </summary>
		static QuestInstance[] _sentCompletedSteps = new QuestInstance[0];

		/// <summary>
		/// For overall tasks (flagged, or of a type that is always overall) reads the absolute
		/// value from player data instead of counting events, so a step started late still credits
		/// earlier play; other tasks keep their progress. Returns whether the task is complete,
		/// which BeginQuestStep uses to decide whether the new step is already finished.
		/// </summary>
		public static bool SyncTaskProgress(TaskDef def, TaskInstance inst, QuestInstance parent)
		{
			if (def.overall || def.type.ImplicitlyOverall())
			{
				switch (def.type)
				{
					case TaskType.DefeatMonsters:
						SyncOverallMonsterProgress(inst, def.defId);
						break;
					
					case TaskType.LevelInClass:
						SyncOverallClassLevelProgress(inst, def.defId);
						break;

					// Completing a quest or owning a key item counts as one unit; UpdateProgress
					// with increment false only raises progress, so a repeated sync never lowers
					// it.
					case TaskType.CompleteQuest:
					{
						if (IsQuestComplete(def.defId))
						{
							inst.UpdateProgress(1, false);
						}

					} break;

					case TaskType.ObtainKeyItem:
						if (PlayerManager.keyItems.keyItemDic.ContainsKey(def.defId))
						{
							inst.UpdateProgress(1, false);
						}

						break;

					case TaskType.ScoreInMinigame:
						SyncOverallMiniGameProgress(inst, def.defId);
						break;
						
					case TaskType.FishingScore:
						SyncFishingProgress(inst, def);
						break;
				}
			}
			return inst.Complete();
		}

		public static void SyncOverallMonsterProgress(TaskInstance task, int monsterId)
		{
			// The kill count becomes progress without capping at goal; Complete compares with >=,
			// so any count at or above the goal finishes the task.
			long count = PlayerManager.monsterMastery.GetKillCount(monsterId);
			task.progress = (int)count;
			task.dirty = true;
		}

		/// <summary>
		/// Progress is reset to 0 first so a minigame with no record yields zero; otherwise the
		/// best score becomes progress.
		/// </summary>
		public static void SyncOverallMiniGameProgress(TaskInstance task, int minigameId)
		{
			task.progress = 0;
			MinigameInst minigame = PlayerManager.minigameData.GetInst(minigameId);
			if (minigame!=null)
			{
				task.progress = minigame.highestScore;
				task.dirty = true;
			}
		}

		/// <summary>
		/// Same pattern as the minigame sync, using how often the dungeon was completed.
		/// </summary>
		public static void SyncOverallDungeonProgress(TaskInstance task, int dungeonId)
		{
			task.progress = 0;
			DungeonInst dungeon = PlayerManager.dungeonData.GetInst(dungeonId);
			if (dungeon!=null)
			{
				task.progress = dungeon.completedTimes;
				task.dirty = true;
			}
		}

		/// <summary>
		/// classId picks the source: zero or more means that class, -1 the current class, and any
		/// other negative the highest level among class ids 0 to 3. Example: levels 5, 12 and 8
		/// with one class missing give progress 12; on a tie the first class found is kept because
		/// the test is strictly greater.
		/// </summary>
		public static void SyncOverallClassLevelProgress(TaskInstance task, int classId)
		{
			task.progress = 0;
			
			CharacterClassInst classInst = null;
			if (classId >= 0)
			{
				classInst = PlayerManager.GetClassInstance((CharacterClass)classId);
			}
			else if (classId == -1)
			{
				classInst = PlayerManager.CurrentClassInst;
			}
			else
			{
				int level = 0;
				for (int i = 0; i < 4; i++)
				{
					CharacterClassInst testClass = PlayerManager.GetClassInstance((CharacterClass)i);
					if (testClass != null && testClass.level > level)
					{
						classInst = testClass;
						level = testClass.level;
					}
				}
			}

			if (classInst != null)
			{
				task.progress = classInst.level;
				task.dirty = true;
			}
		}

		/// <summary>
		/// Total distance stat, truncated to int.
		/// </summary>
		public static void SyncOverallDashProgress(TaskInstance task)
		{
			task.progress = (int)PlayerStatManager.GetStatValue(PlayerStat.TotalDistance);
			task.dirty = true;
		}

		/// <summary>
		/// Only def.overall selects the total fish score; otherwise defId is read as a nook id,
		/// even when the type is implicitly overall but the flag is off.
		/// </summary>
		public static void SyncFishingProgress(TaskInstance task, TaskDef def)
		{
			task.progress = 0;

			if (def.overall)
			{
				task.progress = FishingManager.anglerData.FishScore();
				task.dirty = true;
			}
			else
			{
				FishNookInstance nookInst = FishingManager.anglerData.GetNookInstance(def.defId);
				if (nookInst != null)
				{
					task.progress = nookInst.score;
					task.dirty = true;
				}
			}
		}

		/// <summary>
		/// Copies the definition's items into _turnIn, then credits TurnInItem tasks matching
		/// turnInId. If ProcessDirtyQuests reports no queued steps, a dedicated turn-in request
		/// carries the items; otherwise they travel as usedItems in the step-complete request.
		/// Negative ids and calls made while a turn-in request is pending are ignored.
		/// </summary>
		public static void TurnInQuestItems(int turnInId)
		{
			if (turningInQuestItems) return;

			if (turnInId >= 0)
			{
				if (_turnIn == null)
				{
					_turnIn = new List<ItemIdCountPair>();
				}
				ItemTurnInDef turnIn = DefManager.GetQuestItemTurnInDef(turnInId);
				for (int i =0; i < turnIn.itemDefs.Length; i++)
				{
					ItemIdCountPair item = turnIn.itemDefs[i];
					_turnIn.Add(new ItemIdCountPair{itemDefId = item.itemDefId, count = item.count});
				}

				if (!AddQuestProgress(TaskType.TurnInItem, turnInId, 1))
				{
					turningInQuestItems = true;
					ItemTurnInRequest();
				}
			}
		}

		/// <summary>
		/// A defId below zero matches every tracked task of the type, and a task whose definition
		/// id is below zero accepts any defId. With increment false, count is an absolute value
		/// applied only if higher. For CompleteQuest the result is only whether a task finished,
		/// since ProcessDirtyQuests calls this for that type and running it again here would
		/// re-enter it; other types return ProcessDirtyQuests' result. Throws if
		/// RefreshTaskTracking has not run.
		/// </summary>
		public static bool AddQuestProgress(TaskType task, int defId = -1, int count = 1, bool increment = true)
		{
			bool objectiveComplete = false;
			List<TaskInstance> tasks = _trackingTasks[task];

			for (int i = 0; i < tasks.Count; i++)
			{
				TaskInstance inst = tasks[i];
				if (defId < 0 || inst.Def.defId < 0 || inst.Def.defId == defId)
				{
					bool taskComplete = inst.UpdateProgress(count, increment);
					if (taskComplete)
					{
						objectiveComplete = true;
						OnTaskCompletion();
					}
				}
			}
			
			return task == TaskType.CompleteQuest ? objectiveComplete : ProcessDirtyQuests();
		}

		/// <summary>
		/// Both completion hooks only notify the top info panel, and only when it exists.
		/// </summary>
		public static void OnTaskCompletion()
		{
			CmpTopInfo topInfo = CmpTopInfo.instance;
			if (topInfo != null)
			{
				topInfo.QuestStepOrTaskComplete();
			}
		}

		/// <summary>
		/// Called by MoveToNextStep when a step with an id above 1 finishes and another follows.
		/// </summary>
		public static void OnStepCompleted()
		{
			CmpTopInfo topInfo = CmpTopInfo.instance;
			if (topInfo != null)
			{
				topInfo.QuestStepOrTaskComplete();
			}
		}

		/// <summary>
		/// Rebuilds the index from scratch with one list for each TaskType value 0 to 10, then adds
		/// every incomplete task whose definition resolves. Completed tasks are left out, so
		/// AddQuestProgress never touches them.
		/// </summary>
		public static void RefreshTaskTracking()
		{
			_trackingTasks = new Dictionary<TaskType, List<TaskInstance>>();
			for (int i = 0; i < 11; i++)
			{
				_trackingTasks.Add((TaskType)i,new List<TaskInstance>());
			}


			for (int i = 0; i < _activeQuests.Count; i++)
			{
				QuestInstance q = _activeQuests[i];

				for (int j = 0; j < q.currentStepTasks.Length; j++)
				{
					TaskInstance t = q.currentStepTasks[j];

					if (!t.Complete())
					{
						if (t.Def == null)
						{
							continue;
						}
						_trackingTasks[t.Def.type].Add(t);
					}
				}
			}
		}

		/// <summary>
		/// True only if the definition exists and the player holds at least the listed count of
		/// every item, stopping at the first shortfall; a definition with no items yields true.
		/// </summary>
		public static bool HasTurnInItems(int defId)
		{
			bool hasAll = false;
			
			ItemTurnInDef turnIn = DefManager.GetItemTurnInById(defId);
			
			if (turnIn != null)
			{
				bool foundAll = true;
				for (int i =0; i < turnIn.itemDefs.Length; i++)
				{
					ItemIdCountPair item = turnIn.itemDefs[i];
					if (!PlayerManager.HasItemCount(item.itemDefId, item.count))
					{
						foundAll = false;
						break;
					}
				}
				hasAll = foundAll;
			}
			return hasAll;
		}

		/// <summary>
		/// Gathers changes that are not step completions: quests created locally and not yet on the
		/// server, and dirty tasks of server-known quests whose step is unfinished. Each task's
		/// dirty flag is cleared as it is collected. Quests with completedSteps are skipped because
		/// the step-complete queue reports them.
		/// </summary>
		public static void CompileQuestElementsWithMinorUpdates()
		{
			_tasksWithProgressAndCleanParents = new List<TaskInstance>();
			_newQuests = new List<QuestInstance>();
			for (int i = 0; i < _activeQuests.Count; i++)
			{
				QuestInstance q = _activeQuests[i];
				if (!q.completedSteps)
				{
					if (q.notOnServer)
					{
						_newQuests.Add(q);
					}
					else
					{
						for (int j = 0; j < q.currentStepTasks.Length; j++)
						{
							TaskInstance task = q.currentStepTasks[j];
							if (task.dirty)
							{
								_tasksWithProgressAndCleanParents.Add(task);
								task.dirty = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the request in flight, copies each queued quest's accumulated rewards into
		/// currentStepRewards for serialization, and snapshots the queue before sending. Pending
		/// turn-in items go along as usedItems, or an empty array if there are none.
		/// </summary>
		public static void StepCompleteRequest()
		{
			sendingInStepComplete = true;
			
			CompileQuestElementsWithMinorUpdates();

			for (int i = 0; i < _questsWithCompletedSteps.Count; i++)
			{
				QuestInstance quest = _questsWithCompletedSteps[i];
				quest.currentStepRewards = quest.accumulatedRewards.ToArray();
			}
			_sentCompletedSteps = _questsWithCompletedSteps.ToArray();

			QuestsStepCompleteRequest request = new QuestsStepCompleteRequest()
			{
				function = "QuestService.SubmitStepComplete",
				dirtyTasks = _tasksWithProgressAndCleanParents.ToArray(),
				newQuests = _newQuests.ToArray(),
				stepsCompleteQuestInst = _sentCompletedSteps,
				usedItems = _turnIn?.ToArray() ?? new ItemIdCountPair[0],
			};

			ServerManager.SendRequest(request, StepCompleteResponse);
		}

		/// <summary>
		/// On success the sent quests are reset and dropped from the queue, quests queued after the
		/// snapshot are put back, new quests are marked as on the server and tracking is rebuilt.
		/// Turn-in items are removed locally whether or not the call succeeded, and if quests
		/// remain queued another request goes out at once.
		/// </summary>
		public static void StepCompleteResponse(string responseJSON)
		{
			sendingInStepComplete = false;

			QuestsStepCompleteResponse r = JsonUtility.FromJson<QuestsStepCompleteResponse>(responseJSON);

			if (r.success)
			{
				
				// While the quest-complete popup is showing, rewards are deferred to its close
				// callback.
				if (CmpQuestComplete.instance != null && CmpQuestComplete.showingCmp)
				{
					CmpQuestComplete.onClose = () => {
						Game.HandleRewards(r.rewardData);
					};
				}
				else
				{
					Game.HandleRewards(r.rewardData);
				}

				// These are quests queued after the request was sent; they are lifted out before
				// CleanDirtyCompletedSteps empties the queue, then re-added with their lookup
				// entries. Example: sent [A, B] with the queue now [A, B, C] leaves only C queued.
				List<QuestInstance> pendingSteps = _questsWithCompletedSteps.FindAll(q => Array.IndexOf(_sentCompletedSteps, q) < 0);
				_questsWithCompletedSteps.RemoveAll(q => pendingSteps.Contains(q));
				CleanDirtyCompletedSteps();
				for (int i = 0; i < pendingSteps.Count; i++)
				{
					_questsWithCompletedSteps.Add(pendingSteps[i]);
					_questsWithCompletedStepsLookup.Add(pendingSteps[i].questId, pendingSteps[i]);
				}
				CleanMinorDirtyQuestComponents();
				RefreshTaskTracking();
			}

			if (_turnIn != null)
			{
				for (int i = 0; i < _turnIn.Count; i++)
				{
					ItemIdCountPair item = _turnIn[i];
					PlayerManager.RemoveItemAmount(item.itemDefId, item.count);
				}
				_turnIn.Clear();
			}

			if (r.success && !sendingInStepComplete && _questsWithCompletedSteps.Count > 0)
			{
				StepCompleteRequest();
			}
		}

		/// <summary>
		/// Sends dirty tasks, new quests and _turnIn under the TurnInQuestItems function, reusing
		/// the step-complete request type; it does not set sendingInStepComplete.
		/// </summary>
		public static void ItemTurnInRequest()
		{
			CompileQuestElementsWithMinorUpdates();

			QuestsStepCompleteRequest request = new QuestsStepCompleteRequest()
			{
				function = "QuestService.TurnInQuestItems",
				dirtyTasks = _tasksWithProgressAndCleanParents.ToArray(),
				newQuests = _newQuests.ToArray(),
				usedItems = _turnIn.ToArray(),
			};

			ServerManager.SendRequest(request, ItemTurnInResponse);
		}

		/// <summary>
		/// Clears the guard first; on success marks new quests as on the server and rebuilds
		/// tracking, and in both cases removes the turned-in items from the inventory.
		/// </summary>
		public static void ItemTurnInResponse(string responseJSON)
		{
			turningInQuestItems = false;

			QuestsStepCompleteResponse r = JsonUtility.FromJson<QuestsStepCompleteResponse>(responseJSON);

			if (r.success)
			{
				CleanMinorDirtyQuestComponents();
				RefreshTaskTracking();
			}
			
			if (_turnIn != null)
			{
				for (int i = 0; i < _turnIn.Count; i++)
				{
					ItemIdCountPair item = _turnIn[i];
					PlayerManager.RemoveItemAmount(item.itemDefId, item.count);
				}
				_turnIn.Clear();
			}
		}

		/// <summary>
		/// Repeats passes over the active quests until none begins a step that is already finished
		/// and no quest completion finishes a CompleteQuest task, so chained progress resolves in
		/// one call. A quest with a finished step is queued once, and a request is sent if anything
		/// is queued and none is in flight. Returns true whenever the queue is non-empty, even if
		/// it was queued by an earlier call.
		/// </summary>
		public static bool ProcessDirtyQuests()
		{
			bool questProgress = false; // step or items turned in
			bool noAdditionalChanges = false;
			while (!noAdditionalChanges)
			{
				noAdditionalChanges = true;
				// Walks backwards so that removing a finished non-repeatable quest does not skip
				// the next one.
				for (int i = _activeQuests.Count-1; i >= 0; i--)
				{
					QuestInstance q = _activeQuests[i];
					q.SetIfComplete();
					if (q.completedSteps)
					{
						// MoveToNextStep returns true when the newly begun step is already
						// complete after syncing, which calls for another pass.
						if (q.MoveToNextStep())
						{
							noAdditionalChanges = false;
						}

						if (!_questsWithCompletedStepsLookup.ContainsKey(q.questId))
						{
							_questsWithCompletedSteps.Add(q);
							_questsWithCompletedStepsLookup.Add(q.questId, q);
						}

						if (q.questWasActiveNowComplete)
						{
							// quest complete notification
							CmpQuestComplete.ShowQuestComplete(Game.def.questCompleteParams, Game.TEXT("ui_quest_complete"), q.Def.LocalizedName);

							// A repeatable quest goes back to step -1 with completedSteps set, the
							// same state a newly created quest starts in.
							if (q.Def.repeatable)
							{
								// repeatable quests
								q.currentStepId = -1;
								q.completedSteps = true;
								q.questWasActiveNowComplete = false;
							}
							else
							{
								// non repeatable quests
								_activeQuests[i].completedUnixTimestamp = ServerManager.CurrentUnixTime;
								_activeQuests.RemoveAt(i);
							}

							// Credits CompleteQuest tasks of other quests that wait on this one;
							// any that finish call for another pass.
							if (AddQuestProgress(TaskType.CompleteQuest, q.questId))
							{
								noAdditionalChanges = false;
							}
						}
					}
				}
			}
			if (_questsWithCompletedSteps.Count > 0)
			{
				questProgress = true;
				if (!sendingInStepComplete)
				{
					StepCompleteRequest();
				}
			}

			RebuildQuestNotifs();

			return questProgress;
		}

		/// <summary>
		/// Resets each sent quest's step flags and rewards, then empties the queue and its lookup
		/// together.
		/// </summary>
		public static void CleanDirtyCompletedSteps()
		{
			for (int i = 0; i < _questsWithCompletedSteps.Count; i++)
			{
				QuestInstance q = _questsWithCompletedSteps[i];
				bool questCompleteFlag = q.questWasActiveNowComplete;
				q.completedSteps = false;
				q.currentStepRewards = new RewardDef[0];
				q.accumulatedRewards = new List<RewardDef>();
				q.questWasActiveNowComplete = false;
			}
			_questsWithCompletedStepsLookup.Clear();
			_questsWithCompletedSteps.Clear();
		}

		/// <summary>
		/// Quests sent as new are now known to the server; clearing notOnServer stops them being
		/// sent again.
		/// </summary>
		public static void CleanMinorDirtyQuestComponents()
		{
			for (int i = 0; i < _newQuests.Count; i++)
			{
				_newQuests[i].notOnServer = false;
			}
			_tasksWithProgressAndCleanParents.Clear();
			_newQuests.Clear();
		}

		public static TaskInstance[] GetTasksWithProgressAndCleanParents()
		{
			return _tasksWithProgressAndCleanParents.ToArray();
		}

		public static QuestInstance[] GetNewQuests()
		{
			return _newQuests.ToArray();
		}

		/// <summary>
		/// A notifier is lit when at least one listed quest's current step uses it and every
		/// TurnInItem task in that step has its items in the inventory; a step whose notifier is
		/// Off lights nothing. Flags cover QuestNotifier values 0 to 4.
		/// </summary>
		public static void RebuildQuestNotifs()
		{
			if (_activeQuests != null)
			{
				_notificationActive = new Dictionary<QuestNotifier, bool>();
				
				for (int i = 0; i < 5; i++)
				{
					_notificationActive.Add((QuestNotifier)i,false);
				}
				
				for (int i = 0; i < _activeQuests.Count; i++)
				{
					StepDef active = _activeQuests[i].CurrentStepDef;
					QuestNotifier notif = active.notifier;

					bool pass = true;

					for (int j = 0; j < active.tasks.Length; j++)
					{
						TaskDef task = active.tasks[j];
						if (task.type == TaskType.TurnInItem && !HasTurnInItems(task.turnInItems.id))
						{
							pass = false;
							break;
						}
					}
					
					
					if (notif != QuestNotifier.Off && pass)
					
					{
						_notificationActive[notif] = true;
					}
				}

				if (QuestsUpdated != null)
					QuestsUpdated();
			}
		}
		
		/// <summary>
		/// False before the first rebuild; the dictionary indexer throws for a notifier outside the
		/// five keys.
		/// </summary>
		public static bool ActiveQuestWithNotifier(QuestNotifier notifier)
		{
			if (_notificationActive == null)
				return false;
			
			return _notificationActive[notifier];
		}

		/// <summary>
		/// Picks quests flagged isNew, which is set from a local notification or on entering a step
		/// past 1.
		/// </summary>
		public static List<QuestInstance> GetQuestsWithNewSteps()
		{
			List<QuestInstance> newSteps = new List<QuestInstance>();
			for (int i = 0; i < _activeQuests.Count; i++)
			{
				QuestInstance q = _activeQuests[i];
				if (q.isNew)
				{
					newSteps.Add(q);
				}
			}
			return newSteps;
		}

		public static bool IsOneQuestWithNewSteps()
		{
			bool foundNew = false;
			for (int i = 0; i < _activeQuests.Count; i++)
			{
				QuestInstance q = _activeQuests[i];
				if (q.isNew)
				{
					foundNew = true;
					break;
				}
			}
			return foundNew;
		}


		/// <summary>
		/// Replaces all quest state from server data, keeping non-disabled quests and treating
		/// those with a current step of 0 or more as active, then attaches tasks. activeTasks must
		/// list each quest's tasks as one contiguous run, because a run is written to its quest
		/// when the questId changes; a later run for the same quest replaces the earlier tasks.
		/// Tasks naming an unknown quest are dropped.
		/// </summary>
		public static void ProcessNewData(QuestData questData)
		{
			_activeQuests = new List<QuestInstance>();
			_questsWithCompletedSteps = new List<QuestInstance>();
			_questsWithCompletedStepsLookup = new Dictionary<int, QuestInstance>();
			_questsLookup = new Dictionary<int, QuestInstance>();

			for (int i = 0; i < questData.quests.Length; ++i)
			{
				QuestInstance quest = questData.quests[i];
				QuestDef def = quest.Def;
				if (def != null && !def.disabled)
				{
					_questsLookup.Add(quest.questId, quest);
					if (quest.currentStepId >= 0)
					{
						_activeQuests.Add(quest);
						quest.Init();
					}
				}
			}

			// If there are any active quest tasks, sort them into their quests.
			QuestInstance currentTaskQuest = null;
			List<TaskInstance> currentTaskList = new List<TaskInstance>();
			bool newQuestTaskList = true;
			for (int i = 0; i < questData.activeTasks.Length; ++i)
			{
				TaskInstance task = questData.activeTasks[i];
				// Starts a new run on the first task, after an unknown quest, or on a questId
				// change, first storing the finished run on its quest. Example: tasks for quests
				// 3, 3, 7 give quest 3 two tasks when the third task arrives and quest 7 one after
				// the loop.
				if (newQuestTaskList || currentTaskQuest == null || task.questId != currentTaskQuest.questId)
				{
					if (!newQuestTaskList && currentTaskQuest != null)
					{
						currentTaskQuest.currentStepTasks = currentTaskList.ToArray();
						currentTaskList.Clear();
					}
					if (!_questsLookup.TryGetValue(task.questId, out currentTaskQuest))
					{
						// If the task doesn't set the current quest, the data is bad.
					}
					newQuestTaskList = false;
				}

				if (currentTaskQuest != null)
				{
					task.SetParent(currentTaskQuest);
					currentTaskList.Add(task);
				}
			}
			if (!newQuestTaskList && currentTaskQuest != null)
			{
				currentTaskQuest.currentStepTasks = currentTaskList.ToArray();
				currentTaskList.Clear();
			}

			// Check for any new quests.  Only if the player id is set
			if (PlayerManager.PlayerId > 0)
			{
				// Any enabled definition without an instance becomes a new local quest with
				// notOnServer and completedSteps set, so the ProcessDirtyQuests call below begins
				// its first step and the next request reports it.
				QuestDef[] defs = DefManager.GetQuestDefs();
				for(int i = 0; i < defs.Length; ++i)
				{
					QuestInstance quest = null;
					QuestDef def = defs[i];
					if (!def.disabled)
					{
						if (!_questsLookup.TryGetValue(def.questId, out quest))
						{
							quest = new QuestInstance(def);
							_questsLookup.Add(quest.questId, quest);
							_activeQuests.Add(quest);
						}
						else if (quest.currentStepTasks == null)
						{
							// Known quests that arrived without tasks get an empty array, so later
							// loops over currentStepTasks see an empty step.
							quest.currentStepTasks = new TaskInstance[0];
						}
					}
				}
			}
			// Tracking must exist before ProcessDirtyQuests, which can reach AddQuestProgress.
			RefreshTaskTracking();
			ProcessDirtyQuests();
		}


		/// <summary>
		/// Complete means completeCount is above zero and equals inProgressCount; see State.
		/// </summary>
		public static bool IsQuestComplete(int questId)
		{
			return _questsLookup.ContainsKey(questId) && _questsLookup[questId].State == QuestState.Complete;
		}
		
		public static QuestInstance GetQuestInstanceById(int id)
		{
			QuestInstance quest;
			_questsLookup.TryGetValue(id, out quest);
			return quest;
		}

		public static int GetNumberOfQuestsCompleted()
		{
			int questsCompleted = 0;
			
			foreach (QuestInstance value in _questsLookup.Values)
			{
				if (IsQuestComplete(value.questId))
				{
					questsCompleted++;
				}
			}
			
			return questsCompleted;
		}
		
		public static List<QuestInstance> GetCompletedQuests()
		{
			List<QuestInstance> completedQuests = new List<QuestInstance>();
			
			foreach (QuestInstance value in _questsLookup.Values)
			{
				if (IsQuestComplete(value.questId))
				{
					completedQuests.Add(value);
				}
			}
			
			return completedQuests;
		}

		/// <summary>
		/// Filters by State, so it returns only unfinished quests past step 1, unlike the internal
		/// _activeQuests list.
		/// </summary>
		public static List<QuestInstance> GetActiveQuests()
		{
			List<QuestInstance> quests = new List<QuestInstance>();

			foreach (QuestInstance value in _questsLookup.Values)
			{
				if (value.State == QuestState.Active)
				{
					quests.Add(value);
				}
			}

			return quests;
		}

		public static bool IsQuestActive(int id)
		{
		    QuestInstance quest = GetQuestInstanceById(id);
		    bool isActive = false;
		    if (quest != null)
		    {
				isActive = quest.State == QuestState.Active;
		    }
		    return isActive;
		}

	    public static bool IsQuestAtStepId(int questId, int stepId)
	    {
		    QuestInstance quest = GetQuestInstanceById(questId);
		    if (quest != null && quest.currentStepId == stepId)
		    {
			    return true;
		    }

		    return false;
	    }

		// Text replacement
		
		public static string GetQuestText(string textToParse, string colorHex = "[fad213]")
		{
			string[] types = new string[]{"KEYITEM", "AREA", "MONSTER", "TOOL", "SKILL", "ITEM", "CHAR", "ABILITY", "TOOLMOD", "CLASS", "MINIGAME", "NAME", "GEAR", "RARITY"};
			foreach (string type in types)
			{
				textToParse = ReplaceWithDefName(textToParse, type, colorHex);
			}

			return textToParse;
		}
		
		/// <summary>
		/// Finds only the first token starting with {type and parses the text between its first
		/// underscore and the closing brace, returning -1 when the token is absent or the text is
		/// not numeric. Example: in "Take the {KEYITEM_3} home" the id text is 3.
		/// </summary>
		static int GetDefIDFromText(string textToParse, string type)
		{
			// ex = "Return the {KEYITEM_3} to the {MONSTER_1_14} guarding the {AREA_1}."
			
			int startIndex = textToParse.IndexOf("{" + type);
			if (startIndex != -1)
			{
				int idStartIndex = textToParse.IndexOf("_", startIndex) + 1;
				int idEndIndex = textToParse.IndexOf("}", idStartIndex);

				string id = textToParse.Substring(idStartIndex, idEndIndex - idStartIndex);

				int ret = -1;
				if (int.TryParse(id, out ret))
				{
					return ret;
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Only the first id of each type is resolved, but String.Replace then swaps every copy of
		/// that exact token; for example both {ITEM_5} in a text become the item name while a later
		/// {ITEM_6} is left as is. Names are wrapped in colorHex and a closing [-] tag, and an
		/// unknown definition leaves the token in place.
		/// </summary>
		static string ReplaceWithDefName(string textToParse, string type, string colorHex)
		{
			if (type == "NAME")
			{
				textToParse = textToParse.Replace("{NAME}", PlayerManager.DisplayName);
			}
			else
			{
				int id = GetDefIDFromText(textToParse, type);
				if (id != -1)
				{
					switch (type)
					{
						case "KEYITEM":
							KeyItemDef keyitemDef = DefManager.GetKeyItemDef(id);
							if (keyitemDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + keyitemDef.Name + "[-]");
							break;

						case "AREA":
							MapAreaDef areaDef = Game.def.AdventureMap.GetMapArea(id);
							if (areaDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + areaDef.Name + "[-]");
							break;

						case "MONSTER":
							MonsterDef monsterDef = Game.def.MonsterDefs.GetDefOfId(id);
							if (monsterDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + monsterDef.Name + "[-]");
							break;

						case "TOOL":
							ToolDef toolDef = DefManager.GetToolDef(id);
							if (toolDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + toolDef.LocalizedName + "[-]");
							break;

						case "SKILL":
							SkillDef skillDef = DefManager.GetSkillDef((Skill)id);
							if (skillDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + skillDef.LocalizedName + "[-]");
							break;

						case "ITEM":
							ItemDef itemDef = DefManager.GetItemDef(id);
							if (itemDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + itemDef.LocalizedName + "[-]");
							break;

						case "CHAR":
							CharDef charDef = Game.def.charDefs.GetChar((Character)id);
							if (charDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + charDef.Name + "[-]");
							break;

						case "ABILITY":
							AbilityDef abilityDef = DefManager.GetAbilityDef(id);
							if (abilityDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + abilityDef.LocalizedName + "[-]");
							break;

						case "TOOLMOD":
							ToolModDef toolmodDef = DefManager.GetToolModDef<ToolModDef>(id);
							if (toolmodDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + toolmodDef.Name + "[-]");
							break;

						case "CLASS":
							CharacterClassDef classDef = DefManager.GetCharacterDefForClass((CharacterClass)id);
							if (classDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + classDef.Name + "[-]");
							break;

						case "MINIGAME":
							MinigameDef minigameDef = DefManager.GetMiniGameDef(id);
							if (minigameDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + minigameDef.Name + "[-]");
							break;

						case "GEAR":
							GearDef gearDef = DefManager.GetGearDef(id);
							if (gearDef != null)
								textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", colorHex + gearDef.Name + "[-]");
							break;

						// Rarity takes its color from Colors.HEX_Rarity by id and its text from
						// the localized key ui_common_rarity_ plus the id, ignoring colorHex.
						case "RARITY":
							Rarity rarity = (Rarity)id;
							string hex = "[" + Colors.HEX_Rarity[id] + "]";
							textToParse = textToParse.Replace("{" + type + "_" + id.ToString() + "}", hex+Game.TEXT("ui_common_rarity_"+id.ToString())+"[-]");
							break;
					}
				}
			}

			return textToParse;
		}
    	
	}

	/// <summary>
	/// Server payload read by ProcessNewData: quest instances plus the tasks of their current
	/// steps.
	/// </summary>
	[Serializable]
	public class QuestData
	{
		public QuestInstance[] quests;
		public TaskInstance[] activeTasks;
	}

	/// <summary>
	/// Serialized progress of one quest, plus client-only flags that drive ProcessDirtyQuests.
	/// </summary>
	[Serializable]
	public class QuestInstance
	{
		public int questId;
		public int currentStepId;
		/// <summary>
		/// These two counts decide State: inProgressCount rises when a step above 1 is entered from
		/// step 1 or below, and finishing copies it into completeCount. Example: a first run ends
		/// with 1 and 1, which reads Complete; a repeat that passes step 1 raises inProgressCount
		/// to 2, so the quest reads Active until it finishes again.
		/// </summary>
		public int completeCount;
		public int inProgressCount;
		public int completedUnixTimestamp;
		[Hide] public bool notOnServer = false; // flags new data to be batch posted to the server
		/// <summary>
		/// True when every task of the current step is done, or for a quest not yet started; either
		/// case makes ProcessDirtyQuests advance it.
		/// </summary>
		[Hide] public bool completedSteps = false;
		/// <summary>
		/// Set when the last step finishes; ProcessDirtyQuests then shows the completion popup and
		/// resets or removes the quest.
		/// </summary>
		[Hide] public bool questWasActiveNowComplete = false;
		public bool isNew = false;

		public TaskInstance[] currentStepTasks = new TaskInstance[0];
		/// <summary>
		/// accumulatedRewards gathers rewards of steps finished since the last report and is not
		/// serialized; StepCompleteRequest copies it into currentStepRewards, which is.
		/// </summary>
		[Hide]public RewardDef[] currentStepRewards = new RewardDef[0];
		[NonSerialized]public List<RewardDef> accumulatedRewards = new List<RewardDef>();

		StepDef _curStep;
		QuestDef _def;
		
		/// <summary>
		/// Creates a quest the server has not seen: notOnServer for the next request, plus step -1
		/// and completedSteps so the first pass of ProcessDirtyQuests begins its first step.
		/// </summary>
		public QuestInstance(QuestDef def)
		{
			if (def.disabled)
			{
			}
			notOnServer = true;
			_def = def;
			questId = _def.questId;
			currentStepId = -1;
			completedSteps = true;
		}
		
		public void Init()
		{
			if (Game.localDataInstance.CheckForNotification(questId, NotificationType.Quest))
			{
				isNew = true;
			}
			
		}

		/// <summary>
		/// Checked in order: disabled, complete, then by step id, where 0 or less is Unavailable, 1
		/// is Available and higher is Active.
		/// </summary>
		public QuestState State
		{
			get
			{
				if (Def.disabled)
				{
					return QuestState.Disabled;
				}
				if (completeCount > 0 && completeCount == inProgressCount)
				{
					return QuestState.Complete;
				}
				if (currentStepId <= 0)
				{
					return QuestState.Unavailable;
				}
				if (currentStepId == 1)
				{
					return QuestState.Available;
				}
				return QuestState.Active;
			}
		}

		/// <summary>
		/// Entering any step with an id above 1 sets isNew and saves local data; inProgressCount
		/// grows only when coming from step 1 or below, so later steps of the same run do not count
		/// again. Fresh TaskInstances are made for every task and synced at once, and the result is
		/// true only if all are already complete, as is also the case for a step without tasks.
		/// </summary>
		public bool BeginQuestStep(StepDef step)
		{

			bool flagProgression = true;
			if (step.stepId > 1) // we have moved beyond the starting step, this is an active quest
			{
				isNew = true;
				Game.SaveLocalDataToDisk();
				if (currentStepId <= 1) // ignore if its the same step
				{
					inProgressCount ++;
				}
			}

			List<TaskInstance> newTasks = new List<TaskInstance>();
			currentStepId = step.stepId;

			for (int i = 0; i < step.tasks.Length; i ++)
			{
				newTasks.Add(new TaskInstance(step.tasks[i], this));
			}

			currentStepTasks = newTasks.ToArray();
			
			for (int i = 0; i < step.tasks.Length; i++)
			{
				if (!QuestManager.SyncTaskProgress(step.tasks[i], currentStepTasks[i], this))
				{
					flagProgression = false;
				}
			}

			return flagProgression;

		}


		/// <summary>
		/// Adds the current step's rewards before the quest moves on; does nothing if the step
		/// cannot be resolved.
		/// </summary>
		public void AddCurrentStepReward()
		{
			if (CurrentStepDef != null)
			{
				if (accumulatedRewards == null)
				{
					accumulatedRewards = new List<RewardDef>();
				}
				accumulatedRewards.AddRange(CurrentStepDef.rewards);
			}
		}

		/// <summary>
		/// Cached step definition, reloaded whenever currentStepId differs from the cached step's
		/// id.
		/// </summary>
		public StepDef CurrentStepDef
		{
			get
			{
				if (_curStep == null || currentStepId != _curStep.stepId)
				{
					_curStep = this.Def.GetStepById(currentStepId);
				}
				return _curStep;
			}
		}

		public QuestDef Def
		{
			get
			{
				if (_def == null)
				{
					_def = DefManager.GetQuestDef(questId);
				}
				return _def;
			}
		}

		/// <summary>
		/// Applies only to started quests; a step with no tasks counts as complete.
		/// </summary>
		public void SetIfComplete()
		{
			if (currentStepId > -1)
			{
				bool complete = true;
				for (int i = 0; i < currentStepTasks.Length; ++i)
				{
					if (!currentStepTasks[i].Complete())
					{
						complete = false;
					}
				}
				completedSteps = complete;
			}
		}

		public int StepIndex()
		{
			for (int i = 0; i < Def.allSteps.Count; i++)
			{
				StepDef step = Def.allSteps[i];
				if (step.stepId == currentStepId)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// From step -1, begins the first step that has tasks, skipping empty ones. Otherwise finds
		/// the current step, banks its rewards and begins the following one, notifying the UI first
		/// when the finished step is past 1. After the last step it marks the quest finished,
		/// copies inProgressCount into completeCount and empties the tasks. Returns
		/// BeginQuestStep's result, or false when the quest finished.
		/// </summary>
		public bool MoveToNextStep()
		{
			bool flagProgression = false;
			if (currentStepId == -1)
			{
				for (int i = 0; i < Def.allSteps.Count; i++)
				{
					StepDef next = Def.allSteps[i];
					if (next.tasks.Length > 0)
					{
						flagProgression = BeginQuestStep(next);
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < Def.allSteps.Count; i++)
				{
					if (Def.allSteps[i].stepId == currentStepId)
					{
						AddCurrentStepReward();
						if (i + 1 < Def.allSteps.Count)
						{
							if (currentStepId > 1)
							{
								QuestManager.OnStepCompleted();
							}

							flagProgression = BeginQuestStep(Def.allSteps[i + 1]);
							break;
						}
						else
						{
							completedSteps = true;
							questWasActiveNowComplete = true;
							completeCount = inProgressCount;
							currentStepTasks = new TaskInstance[0];
						}
					}
				}
			}

			return flagProgression;
		}
		
	}
	
	/// <summary>
	/// Progress of one task toward goal; dirty marks changes that still need sending.
	/// </summary>
	[Serializable]
	public class TaskInstance
	{
		public int defId;
		public int progress;
		public int goal;
		public int questId;
		[Hide]public ItemIdCountPair[] turnedInItems;

		[NonSerialized]public bool dirty;

		private QuestInstance parentQuest;
		
		/// <summary>
		/// goal is the definition's count only for types that support counts, otherwise 1; new
		/// tasks start dirty so their first state gets sent.
		/// </summary>
		public TaskInstance(TaskDef def, QuestInstance parent)
		{
			dirty = true;
			progress = 0;
			goal = def.type.SupportsCount() ? def.count : 1;
			_def = def;
			defId = _def.taskId;
			SetParent(parent);
		}

		TaskDef _def;


		/// <summary>
		/// Resolved lazily through the parent quest's current step, so SetParent must have run and
		/// the quest must still be on the step that owns the task.
		/// </summary>
		public TaskDef Def
		{
			get
			{

				if (_def == null)
				{
					_def = parentQuest.Def.GetStepById(parentQuest.currentStepId).GetTaskById(defId);
				}

				return _def;
			}
		}


		public void SetParent(QuestInstance parentQ)
		{
			parentQuest = parentQ;
			questId = parentQ.questId;
		}

		/// <summary>
		/// With increment, adds amnt capped at goal; otherwise treats amnt as an absolute value
		/// taken only if higher. Example with goal 10 and progress 4: increment 3 gives 7, absolute
		/// 3 changes nothing, absolute 15 gives 10. Returns Complete, which stays true on later
		/// calls once finished.
		/// </summary>
		public bool UpdateProgress(int amnt = 1, bool increment = true)
		{
			if (increment)
			{
				dirty = true;
				progress = Mathf.Min (progress + amnt, goal);
			}
			else if (amnt > progress)
			{
				dirty = true;
				progress = Mathf.Min (amnt, goal);
			}
			return Complete ();
		}
		
		public bool Complete()
		{
			return progress >= goal;
		}

	}
	
	// Server Models
	[Serializable]
	public class QuestsStepCompleteRequest : AuthenticatedServerRequest
	{
		/// <summary>
		/// Carries the _sentCompletedSteps snapshot with currentStepRewards filled; the turn-in
		/// request leaves it unset.
		/// </summary>
		public QuestInstance[] stepsCompleteQuestInst;
		public TaskInstance[] dirtyTasks;
		public QuestInstance[] newQuests;
		public ItemIdCountPair[] usedItems;
	}
	
	[Serializable]
	public class QuestsStepCompleteResponse : BaseServerResponse
	{
		/// <summary>
		/// Both response handlers use success to decide whether to clean up queues and tracking;
		/// rewardData goes to Game.HandleRewards.
		/// </summary>
		public bool success;
		public RewardData rewardData;
	}
	
	[Serializable]
	public class QuestsItemTurnInRequest : AuthenticatedServerRequest
	{
		public ItemIdCountPair[] turnInitems;
		public TaskInstance[] dirtyTasks;
		public QuestInstance[] newQuests;
	}
	
	[Serializable]
	public class QuestsItemTurnInResponse : BaseServerResponse
	{
		public bool success;
	}
}
