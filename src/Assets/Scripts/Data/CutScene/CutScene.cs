/*
 * Runs a cut scene asset. Initialize spawns a runtime object for each object definition, groups
 * dialogue, effect, sound and music keyframes by act, collects each act's end times and hands
 * every act its own lists. After that, BeginAct selects the running act and Tick advances it and
 * every spawned object. Dialogue flows through BeginningLine, which opens the popup with
 * DialogueMoveOn as its choice callback; DialogueMoveOn then closes or keeps the popup and
 * force-ends the act. The current act, current line, recorded choices, running time and UI
 * containers are static, so every CutScene shares them and only one scene's state is held at a
 * time.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "CutScene", menuName = "DQ2/Cut Scene")]
    public class CutScene : ScriptableObject
    {
        #region DATA

        public string       sceneName;
        public bool         emberPrint;
        public int          emberNodeId;

        public CutSceneId cutsceneID;

        /// <summary>
        /// Used to determine if Now Entering should play for this cutscene.
        /// </summary>
        public bool disableNowEntering = false;

        [HideAttribute]
        public int              objectId;
        [HideAttribute]
        public int              actId;
        [HideAttribute]
        public int              props = 0;
        [HideAttribute]
        public int              nPCs = 0;
        [HideAttribute]
        public int              monsters = 0;
        [HideAttribute]
        public int              uIProps = 0;
        [HideAttribute]
        public int              keyFrameId;

        public List<CutSceneObjectDef> objects = new List<CutSceneObjectDef>();
        public List<Act> acts;
        public List<ActorDialogueLine> dialogue = new List<ActorDialogueLine>();
        public List<GenEffectKeyFrame> genEffects = new List<GenEffectKeyFrame>();
        public List<SoundKeyFrame> soundFX = new List<SoundKeyFrame>();
        public List<MusicKeyFrame> musicFrames = new List<MusicKeyFrame>();
        public List<ICondition> conditions = new List<ICondition>();

        [System.NonSerialized]
        public bool expandGenEffects = false;
        [System.NonSerialized]
        public bool onlyActGenEffects = false;

        //Used to determine if the cutscene renders the hud
        public bool hideHud = true;

        public float cutSceneCleanupTimer = 10.0f;

        /// <summary>
        /// Built by FillLookup from objects and kept once built, so objects added later are not
        /// found by GetObjectById until this is set back to null.
        /// </summary>
        public Dictionary<int, CutSceneObjectDef> cutSceneObjectLookup;

        private System.Action<CutScene> _onEnd;
        private System.Action<CutScene> _onSuspend;

        [System.NonSerialized]
        public List<CutSceneObject> cutSceneObjects;
        [System.NonSerialized]
        public Dictionary<int, CutSceneObject> cutSceneObjectInstLookup;

        /// <summary>
        /// The line most recently passed to BeginningLine, read by RegisterDialogChoice and
        /// DialogueMoveOn.
        /// </summary>
        private static ActorDialogueLine _currentLine;
        /// <summary>
        /// Choices keyed by act identifier, then by dialogue line id; recreated by every Initialize
        /// call.
        /// </summary>
        private static Dictionary<int, Dictionary<int, int>> _actChoices;
        private static UIPanel   cutScenePanel;
        public static Act currentAct;

        public static float actRunningTime;

        public static Transform cutScenePanel_T;
        public static Transform cutSceneWorldContainer;
        public static bool cutSceneSuspended = false;

        private const float KEEP_DIALOGUE_OPEN_THRESHOLD = 3f;

        /// <summary>
        /// Copies every frame of oldAct into newAct and returns only the copies, leaving frames
        /// untouched so the caller can append them afterwards. Ids come from keyId, advanced
        /// through the reference: starting at 10 with two matching frames gives ids 10 and 11 and
        /// leaves keyId at 12. Each copy keeps the source's OnDef, which also sets its onDefId.
        /// </summary>
        public static List<T> DuplicateKeyFrameListForAct<T>(ref int keyId, int oldAct, int newAct, List<T> frames) where T : CutSceneKeyFrame
        {
            List<T> dupes = new List<T>();

            for (int i = 0; i < frames.Count; i++)
            {
                T frame = frames[i];

                if (frame.act == oldAct)
                {
                    T dupe = (T)frame.Duplicate();
                    dupe.id = keyId++;
                    dupe.act = newAct;
                    dupe.OnDef = frame.OnDef;

                    dupes.Add(dupe);
                }
            }

            return dupes;
        }

        public void FillLookup()
        {
            // Built only when null; a duplicate id in objects makes Dictionary.Add throw.
            if (cutSceneObjectLookup == null)
            {
                cutSceneObjectLookup = new Dictionary<int, CutSceneObjectDef>();
                for (int i = 0; i < objects.Count; i++)
                {
                    cutSceneObjectLookup.Add(objects[i].id, objects[i]);
                }
            }
        }

        /// <summary>
        /// Returns null when no object has the id.
        /// </summary>
        public CutSceneObjectDef GetObjectById(int id)
        {
            FillLookup();
            CutSceneObjectDef objectDef = null;

            if (cutSceneObjectLookup.TryGetValue(id, out objectDef))
            {

            }

            return objectDef;
        }

        public static int CurrentActId
        {
            get
            {
                return currentAct != null ? currentAct.identifier : -1;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Sets up the shared panel and world container, spawns the scene objects and prepares
        /// every act. It must run before BeginAct or Tick, which use the spawned object list, and
        /// before RegisterDialogChoice, which uses the choice table reset here.
        /// </summary>
        public void Initialize(Vector3 worldPos, System.Action<CutScene> onEnd = null, System.Action<CutScene> onSuspend = null)
        {
            // The panel is created once and reused by later scenes; its sorting order of 4000 is
            // set only at that creation.
            if (cutScenePanel == null)
            {
                cutScenePanel_T = CALNEVEL.Utils.GameObjects.Create("CutScenePanel", UI.uiCamera.transform);
                cutScenePanel = cutScenePanel_T.AddComponent<UIPanel>();
                cutScenePanel_T.gameObject.layer = UI.uiRoot.gameObject.layer;
                cutScenePanel_T.localPosition = Vector3.zero;
                cutScenePanel_T.localScale = Vector3.one;
                cutScenePanel.sortingOrder = 4000;
            }

            if (cutSceneWorldContainer == null)
            {
                cutSceneWorldContainer = CALNEVEL.Utils.GameObjects.Create("CutSceneWorldContainer");
            }

            cutSceneWorldContainer.transform.position = worldPos;
            cutSceneWorldContainer.SetActive(true);

            _actChoices = new Dictionary<int, Dictionary<int, int>>();
            _onEnd = onEnd;
            _onSuspend = onSuspend;

            // Spawning has to come first because the loop below reads each spawned object's
            // per-act wrap-up times.
            FillCutscene(objects);

            Dictionary<int, List<float>> actEndTimes = new Dictionary<int, List<float>>();
            Dictionary<int, List<ActorDialogueLine>> dlgLineLookup = new Dictionary<int, List<ActorDialogueLine>>();
            Dictionary<int, List<GenEffectKeyFrame>> genEffectsLookup = new Dictionary<int, List<GenEffectKeyFrame>>();
            Dictionary<int, List<SoundKeyFrame>> soundFXLookup = new Dictionary<int, List<SoundKeyFrame>>();
            Dictionary<int, List<MusicKeyFrame>> musicFrameLookup = new Dictionary<int, List<MusicKeyFrame>>();

            for (int i = 0; i < cutSceneObjects.Count; i++)
            {
                for (int j = 0; j < cutSceneObjects[i].actWrapUpTime.Count; j++)
                {
                    KeyValuePair<int, float> kvp = cutSceneObjects[i].actWrapUpTime.ElementAt(j);
                    if (!actEndTimes.ContainsKey(kvp.Key))
                    {
                        actEndTimes.Add(kvp.Key, new List<float>());
                    }
                    actEndTimes[kvp.Key].Add(kvp.Value);
                }
            }

            // Each call groups one keyframe list by act and appends each frame's EndTime to the
            // same actEndTimes table, so an act's list holds object wrap-up times and keyframe end
            // times together.
            ResolveKeyframeRunningAndEndtimes<ActorDialogueLine>(dialogue, dlgLineLookup, actEndTimes);
            ResolveKeyframeRunningAndEndtimes<GenEffectKeyFrame>(genEffects, genEffectsLookup, actEndTimes);
            ResolveKeyframeRunningAndEndtimes<SoundKeyFrame>(soundFX, soundFXLookup, actEndTimes);
            ResolveKeyframeRunningAndEndtimes<MusicKeyFrame>(musicFrames, musicFrameLookup, actEndTimes);

			//locate the referenced ondefs not every scene will have dialog so we can only do this here and not in the event
			for (int i = 0; i < dialogue.Count; i++)
			{
				ActorDialogueLine dialog = dialogue[i];
				// A line whose onDefId matches no object gets a null OnDef, and the setter then
				// rewrites its onDefId to -1.
				dialog.OnDef = this.GetObjectById(dialog.onDefId);
			}

            for (int i = 0; i < acts.Count; i++)
            {
                List<float> endTimes;
                if (actEndTimes.TryGetValue(acts[i].identifier, out endTimes) && endTimes.Count > 0)
                {
                    endTimes.Sort();
                }

                
                List<GenEffectKeyFrame> genFrames;
                List<ActorDialogueLine> dlgLines;
                // Acts with no frames of a kind get an empty list rather than null, so Act.Init
                // always receives four lists.
                if (!dlgLineLookup.TryGetValue(acts[i].identifier, out dlgLines))
                {
                    dlgLines = new List<ActorDialogueLine>();
                }

                if (!genEffectsLookup.TryGetValue(acts[i].identifier, out genFrames))
                {
                    genFrames = new List<GenEffectKeyFrame>();
                }

                List<SoundKeyFrame> soundFrames;
                if (!soundFXLookup.TryGetValue(acts[i].identifier, out soundFrames))
                {
                    soundFrames = new List<SoundKeyFrame>();
                }

                List<MusicKeyFrame> musicFrames;
                if (!musicFrameLookup.TryGetValue(acts[i].identifier, out musicFrames))
                {
                    musicFrames = new List<MusicKeyFrame>();
                }

                acts[i].Init(this, dlgLines, genFrames, soundFrames, musicFrames);
            }
        }

        /// <summary>
        /// Groups frames by their act field in list order and records each frame's EndTime under
        /// the same act: a frame for act 2 with timeStamp 1.5 and no EndTime override is added to
        /// actLookup[2] and adds 1.5 to actEndTimes[2]. Missing act entries are created in both
        /// tables.
        /// </summary>
        public static void ResolveKeyframeRunningAndEndtimes<T>(List<T> frames, Dictionary<int, List<T>> actLookup, Dictionary<int, List<float>> actEndTimes)
            where T : CutSceneKeyFrame
        {
            for (int i = 0; i < frames.Count; i++)
            {
                T frame = frames[i];

                if (!actLookup.ContainsKey(frame.act))
                {
                    actLookup.Add(frame.act, new List<T>());
                }

                actLookup[frame.act].Add(frame);

                if (!actEndTimes.ContainsKey(frame.act))
                {
                    actEndTimes.Add(frame.act, new List<float>());
                }
                actEndTimes[frame.act].Add(frame.EndTime());
            }
        }

        public void SuspendScene()
        {
            if (_onSuspend != null)
            {
                _onSuspend(this);
            }
        }

        public int ActIdentifier
        {
            get { return actId; }
        }

        /// <summary>
        /// While the shared suspended flag is set nothing advances, actRunningTime included;
        /// otherwise the act ticks before the objects.
        /// </summary>
        public void Tick(float dt)
        {
            if (!cutSceneSuspended)
            {
                actRunningTime += dt;
                if (currentAct != null)
                {
                    currentAct.Tick(dt);
                }

                for (int i = 0; i < cutSceneObjects.Count; i++)
                {
                    cutSceneObjects[i].Tick(dt);
                }
            }
        }

        /// <summary>
        /// act must not be null. Objects are told of the change before the act's own BeginAct runs.
        /// </summary>
        public void BeginAct(Act act)
        {
            currentAct = act;
            actRunningTime = 0;

            for (int i = 0; i < cutSceneObjects.Count; i++)
            {
                cutSceneObjects[i].ActChange(currentAct.identifier);
            }

            currentAct.BeginAct();
        }

        /// <summary>
        /// Stores the line in the shared _currentLine so the popup's choice callback,
        /// DialogueMoveOn, and RegisterDialogChoice act on it; the text is localized here and
        /// passed already translated.
        /// </summary>
        public void BeginningLine(ActorDialogueLine actorLine)
        {
            _currentLine = actorLine;
            DialogueData dialogData = new DialogueData()
            {
                oneShot = false,
                autoNext = false,
                dialogFlag = actorLine.dialogFlag,
                mood = actorLine.mood,
                speaker = actorLine.speakerDef.character,
                choiceCallback = DialogueMoveOn,
                preLocalizedText = LocalizationManager.GetText(actorLine.localizationToken),
                startDelay = actorLine.leadTime,
                itemTurnInFlag = actorLine.itemTurnInId
            };

            // A missing or inactive popup is opened through UI.ShowDialogPopup; an open one is
            // handed the new data directly.
            if (PopupDialog.Instance == null || !PopupDialog.Instance.PopupDialog_T.gameObject.activeSelf)
            {
                UI.ShowDialogPopup(dialogData);
            }
            else
            {
                PopupDialog.Instance.ShowDialogue(dialogData);
            }
        }

        /// <summary>
        /// Runs the end callback before closing the popup and marking the scene as seen in local
        /// data.
        /// </summary>
        public void EndScene()
        {
            if (_onEnd != null)
            {
                _onEnd(this);
            }

            if (PopupDialog.Instance != null && PopupDialog.Instance.gameObject.activeInHierarchy)
            {
                PopupDialog.Instance.Close();
            }

            Game.localDataInstance.SetCutSceneSeen(cutsceneID);
        }

        /// <summary>
        /// Stores the choice for the current line under the current act, overwriting an earlier
        /// choice for the same line, then forwards it to the line. Needs a current act, a current
        /// line and a prior Initialize.
        /// </summary>
        public static void RegisterDialogChoice(int choice)
        {
            if (!_actChoices.ContainsKey(currentAct.identifier))
            {
                _actChoices.Add(currentAct.identifier, new Dictionary<int, int>());
            }

            if (!_actChoices[currentAct.identifier].ContainsKey(_currentLine.id))
            {
                _actChoices[currentAct.identifier].Add(_currentLine.id, choice);
            }
            else
            {
                _actChoices[currentAct.identifier][_currentLine.id] = choice;
            }

            if (_currentLine != null)
            {
                _currentLine.MadeChoice(choice);
            }
        }

        public static int RequestDialogChoice(int act, int dialogId)
        {
            Dictionary<int, int> actDialogChoices = null;
            if (_actChoices.TryGetValue(act, out actDialogChoices))
            {
                int choice = -1;
                if (actDialogChoices.TryGetValue(dialogId, out choice))
                {
                    return _actChoices[act][dialogId];
                }
            }

            return -1;
        }

        /// <summary>
        /// Immediate lines never advance the act here. For other lines, the next act is the one
        /// after the current act in the acts list for Next, the act whose identifier equals gotoAct
        /// for Goto, and none otherwise or after the last act.
        /// </summary>
        public void DialogueMoveOn(int choice)
        {
            if (_currentLine.dialogType != ActorDialogType.Immediate)
            {
                float finalTimeDifference = 0;
                Act nextAct = null;
                if (currentAct.onEnd == ActEndAction.Next)
                {
                    for (int i = 0; i < acts.Count; i++)
                    {
                        Act act = acts[i];
                        if (act.identifier == currentAct.identifier
                            && i + 1 < acts.Count)
                        {
                            nextAct = acts[i + 1];
                            break;
                        }
                    }
                }
                else if (currentAct.onEnd == ActEndAction.Goto)
                {
                    for (int i = 0; i < acts.Count; i++)
                    {
                        Act act = acts[i];
                        if (act.identifier == currentAct.gotoAct)
                        {
                            nextAct = act;
                            break;
                        }
                    }
                }

                if (nextAct != null)
                {
                    bool itemTurnIn = false;

                    // Only the first Dialogue keyframe in the next act's list is checked, and its
                    // timeStamp becomes finalTimeDifference.
                    for (int i = 0; i < nextAct.nonObjectKeyFrames.Count; i++)
                    {
                        CutSceneKeyFrame keyframe = nextAct.nonObjectKeyFrames[i];
                        if (keyframe.KeyFrameType == CutsceneKeyFrameType.Dialogue)
                        {
                            itemTurnIn = true;
                            finalTimeDifference += keyframe.timeStamp;
                            break;
                        }
                    }

                    // The popup stays open only when the next act has a dialogue keyframe starting
                    // under three seconds in: a timeStamp of 1.2 keeps it, 4.0 closes it, and no
                    // dialogue keyframe closes it.
                    if (finalTimeDifference >= KEEP_DIALOGUE_OPEN_THRESHOLD || !itemTurnIn)
                    {
                        PopupDialog.Instance.Close();
                    }
                }
                else
                {
                    PopupDialog.Instance.Close();
                }

                ForceEndCurrentAct();
            }
        }

        /// <summary>
        /// Gives each object the time by which the act has overrun its runningTime, floored at
        /// zero: 7 seconds into an act of 5 gives 2, and 3 seconds in gives 0. The act itself is
        /// ended after its objects.
        /// </summary>
        public void ForceEndCurrentAct()
        {
            float time = Mathf.Max(actRunningTime - currentAct.runningTime, 0);
            for (int i = 0; i < cutSceneObjects.Count; i++)
            {
                cutSceneObjects[i].ForceEndAct(time);
            }

            currentAct.ForceEndAct();
        }

        /// <summary>
        /// Compares timeStamps scaled by 100000 and truncated, so 1.5 against 1.2 gives 30000, and
        /// stamps closer than 0.00001 apart compare equal.
        /// </summary>
        public static int SortKeyFrames(CutSceneKeyFrame frame1, CutSceneKeyFrame frame2)
        {
            return (int)((frame1.timeStamp - frame2.timeStamp) * 100000);
        }

        public static int SortKeyFramesEnding(CutSceneKeyFrame frame1, CutSceneKeyFrame frame2)
        {
            return (int)((frame1.EndTime() - frame2.EndTime()) * 100000);
        }

        /// <summary>
        /// Replaces both runtime collections, spawning one object per definition in order. The
        /// lookup is keyed by the id of the definition in the spawned object's cache, and a
        /// repeated id makes Add throw.
        /// </summary>
        public void FillCutscene(List<CutSceneObjectDef> definitions)
        {
            //serializing in any UnityEngine.Object causes editor serialization issues, use with caution
            cutSceneObjectInstLookup = new Dictionary<int, CutSceneObject>();
            cutSceneObjects = new List<CutSceneObject>();
            for (int i = 0; i < definitions.Count; i++)
            {
                CutSceneObject cutObjInst = CutSceneObject.Spawn(definitions[i]);
                cutSceneObjects.Add(cutObjInst);
                cutSceneObjectInstLookup.Add(cutObjInst.cache.cutsceneObjectDef.id, cutObjInst);
            }
        }

        #endregion
    }

    #region KEYFRAMES

    /// <summary>
    /// Base for every timed cut scene event: a timestamp within an act, the object it targets and a
    /// keyframe type fixed at construction. Subclasses override EndTime when they last past their
    /// timeStamp, and Duplicate so frames can be copied between acts.
    /// </summary>
    public abstract class CutSceneKeyFrame
    {
        #region DATA
        [HideAttribute]
        public int          id;
        public float        timeStamp;
        [HideAttribute]
        public int          act;
        [HideAttribute]
        public int          onDefId;
        /// <summary>
        /// Only _onDef is marked NonSerialized, so after loading just onDefId remains and the
        /// object has to be looked up again, as Initialize does for dialogue lines.
        /// </summary>
        [System.NonSerialized]
        private CutSceneObjectDef _onDef;        private CutsceneKeyFrameType _keyFrameType;
        #endregion

        #region Properties
        /// <summary>
        /// Setting OnDef keeps onDefId in step: the def's id when non-null, -1 when null.
        /// </summary>
        public CutSceneObjectDef OnDef { get { return _onDef; } set { _onDef = value; if (_onDef != null) { onDefId = _onDef.id; } else { onDefId = -1; } } }

        public CutsceneKeyFrameType KeyFrameType { get { return _keyFrameType; } }
        #endregion

        #region Virtual
        public virtual void Validate()
        {
        }

        public virtual void PerformAction(CutSceneComponentCache cache)
        {
        }

        public virtual void ForceEnd(CutSceneComponentCache cache)
        {
        }

        public virtual float EndTime()
        {
            return timeStamp;
        }

        #endregion
        public abstract CutSceneKeyFrame Duplicate();

        #region cinematic KeyFrames:
        [HideAttribute]
        public float duration;
        [HideAttribute]
        public float speedFactor = 1.0f;
        #endregion

        public CutSceneKeyFrame(CutsceneKeyFrameType cskft)
        {
            _keyFrameType = cskft;
        }
    }
    #endregion
}
