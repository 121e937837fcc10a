/*
 * A dialogue keyframe looks up its localized text when fired and hands itself to CutSceneManager
 * to show. The serialized speech-timing and choice records it uses are defined alongside it, and a
 * chosen option routes its own act-end action through CutSceneManager.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL{
  [System.Serializable]
  public class ActorDialogueLine : CutSceneKeyFrame{
    public const float DIALOG_INIT_DELAY = 0.05f;
    public const float DIALOG_TRANS_COMPENSATION = 0.5f; //PROLOG to adjust for overlap of cutscene window fading in

    [Hide]
    public int speakerObjectId;
    public DialogType dialogType = DialogType.PauseText;
    public DialogMood mood;
    public string localizationToken;
    [Hide]
    private string _localizedLine;
    public float leadTime;
    public int dialogFlag = -1;
    public int itemTurnInId = -1;
    [ConditionalDefField(variableToCheck = "dialogType", watchValue="Pause", underCondition=ConditionComparison.Equalto)]
    public DialogueChoice[] choices;

    [Hide]
    public CharDef speakerDef;

    public ActorDialogueLine():base(CutsceneKeyFrameType.Dialogue){}

    public override void PerformAction(CutSceneComponentCache cache ){
      // The text is looked up when the line fires, not when it is loaded.
      _localizedLine = LocalizationManager.GetText( localizationToken );
      CutSceneManager.BeginLine(this);
    }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson( this ); }

    public void MadeChoice(int i){
      // An index past the last choice is ignored. Otherwise the choice's end action and walk/act
      // flags are sent like an act end, but without the act's end settings.
      if(i >= choices.Length){ return; }
    
      CutSceneManager.ActionOnActEnd(choices[i].onEnd, choices[i].Goto, choices[i].onEndPlayerCanWalk, choices[i].onEndPlayerCanAct); 
    }

    /// <summary>
    /// Adds the fade-in compensation, so a timeStamp of 2 and a duration of 3 give an end of 5.5.
    /// </summary>
    public override float EndTime(){ return timeStamp + duration + DIALOG_TRANS_COMPENSATION; }
  }

  [System.Serializable]
  public class SpeechFrame{
    public float time;
    public bool talking;

    public SpeechFrame(float t, bool talk){
      time    = t;
      talking = talk;
    }
  }

  [System.Serializable]
  public class DialogueChoice{
    public string localizationToken;
    public ChoiceButtonColor buttonColor;
    public ActEndAction onEnd;
    public bool onEndPlayerCanWalk    = false;
    public bool onEndPlayerCanAct     = false;
    public int  Goto;
  }
}
