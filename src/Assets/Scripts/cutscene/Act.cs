/*
 * Models one act of a cutscene and the conditions that decide whether it can play. Init merges the
 * act's dialogue, effect, sound and music keyframes into one sorted list and builds condition
 * objects from the serialized ActConditionDef tree. Init must run before Tick, Evaluate or
 * ForceEndAct, because they read that state. Tick fires keyframes as the shared
 * CutScene.actRunningTime passes their timestamps and ends the act once its running time is
 * reached. EndAct pushes the configured end settings to CutSceneManager, and conditions are
 * checked through ConditionalEvaluator, with container definitions nesting further conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL{
  [System.Serializable]
  public class Act{

    /*********************************************************************/
    /**********************        DATA VARS        **********************/
    /*********************************************************************/

    /*** Identifier for this act ***/
    public int identifier;

    /// <summary>
    /// The act to go to, passed with onEnd to CutSceneManager.ActionOnActEnd; it is -1 by default.
    /// </summary>
    public int gotoAct             = -1;
    public ActEndAction onEnd;
    public ActConditionDef[] conditionDefinitions;
    public string actName;
    public bool onEndPlayerCanWalk    = false;
    public bool onEndPlayerCanAct     = false;
    /// <summary>
    /// This key item, the warp target and goToScreen are handed to CutSceneManager only when onEnd
    /// is EndScene or SuspendScene, and goToScreen only for EndScene; see SetEndConditions.
    /// </summary>
    public KeyItemTypes grantOnComplete = KeyItemTypes.None;

    /*** The keepCamControl value reflects whether the camera ***/
    /*** remains being controlled by the current act when this one is suspended ***/
    public bool keepCameraControlOnSuspend = false;
    /// <summary>
    /// Applied only when onEnd is SuspendScene.
    /// </summary>
    public CutsceneResumeType resumeType   = CutsceneResumeType.FromIdle;

    [NonSerialized]
    private List<ICondition> _conditions;

    /***************************************************************/
    public bool  autoRunTime              = true;
    /// <summary>
    /// Seconds of act time after which Tick ends the act, compared against CutScene.actRunningTime;
    /// it is ignored while indefiniteRunningTime is set.
    /// </summary>
    public float runningTime              = 0.0f;
    public int circleInObjectId    = -1;
    public int circleOutObjectId    = -1;
    public int warpToNode          = -1;
    public int warpToNC            = -1;
    public UISubType goToScreen    = UISubType.None;

    [NonSerialized]
    public List<CutSceneKeyFrame> nonObjectKeyFrames;

    /// <summary>
    /// Init sets this when any dialogue line is a PauseText line. Tick then never ends the act on
    /// time, so the act has to be ended by another call such as EndAct or ForceEndAct.
    /// </summary>
    [NonSerialized]
    public bool indefiniteRunningTime  = false;

    public float editorRunTime        = 0;

    private CutScene               _curScene;

    /// <summary>
    /// Indices produced by ConditionalEvaluator.SetLastRequiredCheck and passed back to
    /// EvaluateConditions; they are assigned only when the act has at least one condition.
    /// </summary>
    private int _lastFalse;
    private int _lastTrue;

    /// <summary>
    /// Index of the next keyframe in nonObjectKeyFrames that has not fired; every frame before it
    /// has already had PerformAction called.
    /// </summary>
    private int _currentKeyFrame;


    public Act(){ identifier = -1; }
    public Act(int id){
      identifier = id;
      actName = "newAct" + id;
      grantOnComplete = KeyItemTypes.None;
     }
    public Act Duplicate(){ return Objects.DeepCopyViaJson( this );  }

    /*** Occurs once prior to the start of the whole cutscene ***/
    public void Init( CutScene parentScene, List<ActorDialogueLine> diag, List<GenEffectKeyFrame> gens, List<SoundKeyFrame> sounds, List<MusicKeyFrame> musics ){

      // Resetting the cursor and rebuilding the list lets a repeated Init replay the act from its
      // first keyframe.
      _currentKeyFrame = 0;
      _curScene        = parentScene;

      nonObjectKeyFrames = new List<CutSceneKeyFrame>();
      for(int i = 0; i < diag.Count; i++ ){
        nonObjectKeyFrames.Add( diag[i] );
        if(diag[i].dialogType == DialogType.PauseText){ indefiniteRunningTime  = true; }
      }
      for(int i = 0; i < gens.Count; i++ ){
        nonObjectKeyFrames.Add( gens[i]  );
      }
      for(int i = 0; i < sounds.Count; i++ ){
        nonObjectKeyFrames.Add( sounds[i] );
      }
      for(int i = 0; i < musics.Count; i++ ){
        nonObjectKeyFrames.Add( musics[i] );
      }

      // Tick only ever checks the keyframe at the cursor, so the order set by
      // CutScene.SortKeyFrames is the firing order; a frame placed after another waits for that
      // one to fire first.
      nonObjectKeyFrames.Sort( CutScene.SortKeyFrames );

      //setup act specific stuff
      _conditions = ActConditionDef.CreateConditionsFromDefinitions(conditionDefinitions);
      // With no conditions the indices stay unset, and Evaluate returns true before reading them.
      if( _conditions.Count > 0 ){
        ConditionalEvaluator.SetLastRequiredCheck(_conditions).AssignValues(out _lastTrue, out _lastFalse);
      }
    }

    /*** Triggered when act first becomes active ***/
    public void BeginAct(){
    }

    /// <summary>
    /// When skipping, only the unfired music frames are force-ended, each with a null cache, so the
    /// act's pending music changes still take effect. Unfired dialogue, effect and sound frames are
    /// dropped, and the act then ends normally.
    /// </summary>
    public void ForceEndAct( ){
      for(int i = _currentKeyFrame; i < this.nonObjectKeyFrames.Count; i++ ){
        CutSceneKeyFrame f = this.nonObjectKeyFrames[i];
        if( f.KeyFrameType == CutsceneKeyFrameType.Music ){
            f.ForceEnd(null);
        }
      }
      EndAct();
    }

    //event that happens when the act timer has reached it's end
    public void EndAct(){
      // End settings are stored on CutSceneManager before the end action itself is dispatched.
      SetEndConditions();
      CutSceneManager.ActionOnActEnd(onEnd, gotoAct, onEndPlayerCanWalk, onEndPlayerCanAct);
    }

    /// <summary>
    /// Other end actions push none of these values. EndScene also sets the screen to move to, while
    /// SuspendScene instead sets camera retention and how the scene resumes.
    /// </summary>
    public void SetEndConditions(){
      if(onEnd == ActEndAction.EndScene || onEnd == ActEndAction.SuspendScene){
        CutSceneManager.SetKeyItemToGrant( grantOnComplete );
        CutSceneManager.SetWarpOnEnd( warpToNode, warpToNC );
        if(onEnd == ActEndAction.SuspendScene){
          CutSceneManager.keepCamControl = keepCameraControlOnSuspend;
          CutSceneManager.SetResumeType(resumeType);
        }
        else if(onEnd == ActEndAction.EndScene){
          CutSceneManager.SetScreenMove( goToScreen );
        }
      }
    }

    /*** Update method for this act ***/
    public void Tick( float dt ){
      // The end check comes before keyframes. With runningTime 3 and an act time of 3.01, EndAct
      // runs and this tick fires no keyframe, even a pending one stamped 3.0.
      if( !indefiniteRunningTime && CutScene.actRunningTime >= runningTime ){
        EndAct();
        return;
      }

      //perform any keyframes that occur on this frame
      if(_currentKeyFrame < nonObjectKeyFrames.Count && CutScene.actRunningTime >= nonObjectKeyFrames[_currentKeyFrame].timeStamp ){
        nonObjectKeyFrames[_currentKeyFrame].PerformAction(null);
        _currentKeyFrame++;
      }
    }

    /// <summary>
    /// An act with no conditions always passes; otherwise the evaluator combines the conditions
    /// using the stored last-true and last-false indices.
    /// </summary>
    public bool Evaluate(){
      return (_conditions.Count == 0 || ConditionalEvaluator.EvaluateConditions(_conditions, _lastFalse, _lastTrue, null));
    }
  }

  /// <summary>
  /// Serialized description of one condition. ConditionalDefField attributes tie each field to the
  /// conditionType it applies to, and Container definitions nest further definitions in
  /// subConditions.
  /// </summary>
  [System.Serializable]
  public class ActConditionDef{
    public ConditionAppending            appending;
    public ActConditionType              conditionType;

    [ConditionalDefField(variableToCheck = "conditionType", watchValue="Container", underCondition=ConditionComparison.Equalto)]
    public ActConditionDef[]             subConditions;


    //MonsterKillCondition
    [ConditionalDefField(variableToCheck = "conditionType", watchValue = "MonsterKills", underCondition = ConditionComparison.Equalto)]
    public int                           monsterId;
    [ConditionalDefField(variableToCheck = "conditionType", watchValue = "MonsterKills", underCondition = ConditionComparison.Equalto)]
    public int                           monsterKills;

    //DialogChoiceCondition
    [ConditionalDefField(variableToCheck = "conditionType", watchValue = "DialogChoice", underCondition = ConditionComparison.Equalto)]
    public int                          actId;
    [ConditionalDefField(variableToCheck = "conditionType", watchValue = "DialogChoice", underCondition = ConditionComparison.Equalto)]
    public int                          dialogId;
    [ConditionalDefField(variableToCheck = "conditionType", watchValue = "DialogChoice", underCondition = ConditionComparison.Equalto)]
    public int                          choice;

    public ActConditionDef(){}

    /// <summary>
    /// Builds one condition per definition, keeping their order; an empty array gives an empty
    /// list, which Act.Evaluate treats as passing.
    /// </summary>
    public static List<ICondition> CreateConditionsFromDefinitions( ActConditionDef[] definitions ){
      List<ICondition> conditions = new List<ICondition>();

      for(int i = 0; i < definitions.Length; i++){
        conditions.Add(CreateConditionFromDefinition(definitions[i]));
      }

      return conditions;
    }

    /// <summary>
    /// DialogChoice and MonsterKills get their own classes; every other type, including Container,
    /// becomes a plain ActCondition that evaluates its sub-conditions.
    /// </summary>
    public static ActCondition CreateConditionFromDefinition( ActConditionDef definition ){
      switch (definition.conditionType) {
        case ActConditionType.DialogChoice: return new DialogChoiceCondition(definition);
        case ActConditionType.MonsterKills: return new MonsterKillCondition(definition);
        default: return new ActCondition(definition);
      }
    }
  }

  public class ActCondition : ICondition{
    private int _lastFalse;
    private int _lastTrue;
    protected ActConditionDef _definition;
    protected List<ICondition> _subConditions;

    public ActCondition(ActConditionDef definition){
      _definition = definition;
    }


    public ConditionAppending Appending{ get{ return _definition.appending; } }

    /// <summary>
    /// Built lazily on first read and then cached: a Container builds its children from
    /// subConditions, and any other type gets an empty list.
    /// </summary>
    public List<ICondition> AppendedConditions {
      get {
        if( _subConditions == null ){
          if(CanAppend){
            _subConditions = ActConditionDef.CreateConditionsFromDefinitions(_definition.subConditions);
          }else {
            _subConditions = new List<ICondition>();
          }
        }
        return _subConditions;
      }
    }

    public bool CanAppend{ get{ return _definition.conditionType == ActConditionType.Container; } }

    public int LastFalse{ get{ return _lastFalse; } set{ _lastFalse = value; } }

    public int LastTrue{ get{ return _lastTrue; } set{ _lastTrue = value; } }

    /// <summary>
    /// Evaluates the appended sub-conditions with this condition's own last-true and last-false
    /// indices, nested inside whatever list holds this condition.
    /// </summary>
    public virtual bool Evaluate(object arg = null) {
      return ConditionalEvaluator.EvaluateConditions(AppendedConditions, _lastFalse, _lastTrue, null);
    }
  }

  public class MonsterKillCondition : ActCondition{
    private int _kills;
    private int _monsterId;

    public MonsterKillCondition(ActConditionDef definition) : base(definition){
      _kills = definition.monsterKills;
      _monsterId = definition.monsterId;
    }

    /// <summary>
    /// Passes once the player's recorded kill count for the monster reaches the target: with
    /// monsterKills 10, a count of 10 passes and 9 fails.
    /// </summary>
    public override bool Evaluate(object arg = null) {
      long kills = PlayerManager.monsterMastery.GetKillCount(_monsterId);
      return kills >= _kills;
    }
  }

  public class DialogChoiceCondition : ActCondition{
    private int _actId;
    private int _dialogId;
    private int _choiceId;

    public DialogChoiceCondition (ActConditionDef definition) : base(definition){
      _actId = definition.actId;
      _dialogId = definition.dialogId;
      _choiceId = definition.choice;
    }

    /// <summary>
    /// Passes only when the choice recorded for that act and dialogue line equals the configured
    /// choice index.
    /// </summary>
    public override bool Evaluate(object arg = null) {
      return CutScene.RequestDialogChoice(_actId, _dialogId) == _choiceId;
    }
  }
}
