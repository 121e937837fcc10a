/*
 * Defines the concrete cutscene keyframes for movement, fade, particle trail, animation,
 * activation, generated effect, sound, music, shake and tint. Each sets its keyframe type in its
 * constructor and overrides PerformAction, which starts the effect when the timeline reaches the
 * frame. Several also override ForceEnd, which jumps straight to the final state when the scene is
 * skipped. Object frames act on their target's CutSceneComponentCache and branch on its object
 * type. Timed changes run as coroutines through Game.StartCR over duration, shaped by an
 * AnimationCurve, while effect, sound and music frames never read the cache.
 */
using System;
using System.Linq;
using UnityEngine;
using CALNEVEL.Utils;
using PRIDALIN;

namespace CALNEVEL{
  [System.Serializable]
  public class BlockingFrame : CutSceneKeyFrame{
    private const float ANGLE_THRESHOLD     = 50;
    private const float BEZIER_STEP_SIZE    = 15f;
    private const float OBJECT_RADIUS       = 0.5f;
    public  const float PATH_POINT_RADIUS   = 0.2f;

    /// <summary>
    /// The target position; a skip snaps the object here whichever path mode is used.
    /// </summary>
    public Vector3 endPoint;
    public bool    asBezier;

    /// <summary>
    /// Middle point of the three-point Bezier path, read only when asBezier is true.
    /// </summary>
    [ConditionalDefField(variableToCheck = "asBezier", watchValue="True", underCondition=ConditionComparison.Equalto)]
    public Vector3 controlPoint;

    public AnimationCurve curve;
    [Hide]
    public BlockingType blockingType;

    [Hide]
    public Bezier2            bezierMovement;
    /// <summary>
    /// Where the movement starts; PerformAction moves from here rather than from the transform's
    /// current position.
    /// </summary>
    [Readonly]
    public Vector3            startPoint;
    [Readonly]
    public float              speed = 1;

    [Hide]
    public AnimationFrame[]   generatedFrames;

    [System.NonSerialized]
    public bool hide;

    private const  float          SAFE_MIN_SPEED = 0.0001f;

    public BlockingFrame():base(CutsceneKeyFrameType.Blocking){ }

    /// <summary>
    /// Keeps speedFactor strictly positive, so 0 or a negative value becomes Mathf.Epsilon.
    /// </summary>
    public override void Validate(){
      speedFactor = Mathf.Max(Mathf.Epsilon,speedFactor);
    }

    /// <summary>
    /// After the JSON copy, a new curve is built from this frame's keys, so the copy holds its own
    /// AnimationCurve instance.
    /// </summary>
    public override CutSceneKeyFrame Duplicate(){
      BlockingFrame a = Objects.DeepCopyViaJson(this);
      a.curve = new AnimationCurve(this.curve.keys);
      return  a;
    }

    /// <summary>
    /// The Bezier is built at fire time, so the current startPoint, controlPoint and endPoint are
    /// used. Both branches move cache.transform over duration, eased by curve.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache ){

      if(asBezier){
        bezierMovement = new Bezier2(startPoint, controlPoint, endPoint);
        Game.StartCR(Coroutines.MoveAlongBezier(
          cache.transform, 
          bezierMovement, 
          duration, 
          curve));
      } else{
        Game.StartCR(Coroutines.Move(
          cache.transform, 
          startPoint, 
          endPoint, 
          duration, 
          curve));
      }
    }

    /// <summary>
    /// Places the object at endPoint at once instead of waiting for the movement coroutine.
    /// </summary>
    public override void ForceEnd(CutSceneComponentCache cache){
      cache.transform.position = endPoint;
    }

    public override float EndTime(){ return timeStamp + duration; }
  }

  [System.Serializable]
  public class FadeFrame : CutSceneKeyFrame{
    public float endAlpha;
    public bool loop;
    public AnimationCurve curve;

    public FadeFrame():base(CutsceneKeyFrameType.Fade){}

    /// <summary>
    /// The JSON copy is followed by a new curve built from the source keys.
    /// </summary>
    public override CutSceneKeyFrame Duplicate(){ 
      FadeFrame f = Objects.DeepCopyViaJson(this);
      f.curve = new AnimationCurve(curve.keys);
        return f;
      }

    /// <summary>
    /// Clamps a negative duration to 0 and endAlpha into 0..1, so 1.4 becomes 1.
    /// </summary>
    public override void Validate(){
      duration = Mathf.Max(0, duration);
      endAlpha = Mathf.Clamp01(endAlpha);
    }

    /// <summary>
    /// A UI sprite takes priority over a renderer. The fade starts from the current alpha, and an
    /// object with neither is left alone.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache){
      if(cache.uiSprite != null){
        Game.StartCR(Coroutines.Fade(cache.uiSprite, cache.uiSprite.color.a, endAlpha, duration, curve, 0));
      } else if(cache.renderer != null){
        Game.StartCR(Coroutines.Fade(cache.renderer, cache.renderer.color.a, endAlpha, duration, curve, 0));
      }
    }

    /// <summary>
    /// Uses the same priority as PerformAction; the renderer path rebuilds the colour, keeping its
    /// RGB and replacing only alpha.
    /// </summary>
    public override void ForceEnd(CutSceneComponentCache cache){
      if(cache.uiSprite != null){
        cache.uiSprite.alpha = endAlpha;
      } else if(cache.renderer != null){
        Color tmp = cache.renderer.color;
        cache.renderer.color = new Color(tmp.r, tmp.g, tmp.b, endAlpha); 
      }
    }

    public override float EndTime(){ return timeStamp + duration; }
  }

  [System.Serializable]
  public class TrailFrame : CutSceneKeyFrame{
    public ParticleTrail trailData;
    public int particleSortOrder;

    /// <summary>
    /// Index into cache.trailEmitters of the emitter this frame switches on. It is not serialized,
    /// and PerformAction indexes with whatever value it holds, 0 by default.
    /// </summary>
    [NonSerialized]
    public int trailId;

    public TrailFrame():base(CutsceneKeyFrameType.Trail){}

    /// <summary>
    /// Clamps duration, emit length and emit count so none is negative.
    /// </summary>
    public override void Validate(){
      duration                 = Mathf.Max     ( 0, duration    );
      trailData.emitLength     = Mathf.Max     ( 0, trailData.emitLength );
      trailData.emitCount      = (int)Mathf.Max( 0, trailData.emitCount  );
    }

    /// <summary>
    /// With a positive duration, a delayed call switches the same emitter off after duration
    /// seconds; a duration of 0 leaves it on.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache ){
      cache.trailEmitters[trailId].gameObject.SetActive(true);

      //when the frame ends, deactivate it's associated trail (a bit inefficient)
      if(duration > 0){ Game.DelayedFunction(() => { cache.trailEmitters[trailId].gameObject.SetActive(false); }, duration); }
    }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson( this ); }
  }

  [System.Serializable]
  public class AnimationFrame : CutSceneKeyFrame{
    [Hide]
    public string            animName;

    public bool              loop;

    [Hide]
    public bool              useLegacyAnimation;

    [Hide]
    public UIAnimationType   legacyType;

    [ConditionalDefField(variableToCheck = "loop", watchValue="True", underCondition=ConditionComparison.Equalto)]
    public bool              loopUntilEnd;

    [ConditionalDefField(variableToCheck = "loopUntilEnd", watchValue="False", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.AND)]
    [ConditionalDefField(variableToCheck = "loop", watchValue="True", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.AND)]
    public float             loopDuration;

    [Hide]
    public BlockingFrame     generatedBy;

    [Hide]
    public bool              nullAnimation;
    

    [Readonly]
    public AnimationFrame():base(CutsceneKeyFrameType.Animation){}


    public override void Validate(){
      speedFactor = Mathf.Max(Mathf.Epsilon, speedFactor);
    }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson( this ); }

    /// <summary>
    /// Props, NPCs and monsters play animName on their tiny animator. UI props look the name up in
    /// mixedLookup and use either the tiny UI animator or the legacy animator type from
    /// legacyLookup, doing nothing for unknown names. The Dash object gets animName along with
    /// PlayerManager.displayData, and other types are ignored.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache ){

      switch(cache.cutsceneObjectDef.type){
        case CutSceneObjectType.Prop:
        case CutSceneObjectType.NPC:
        case CutSceneObjectType.Monster:
          TinyAnimationClip clip;
          cache.tinyAnimator.PlayAnimationName(animName, out clip);
          break;
        case CutSceneObjectType.UIProp:
            UIAnimator legacyType;
            if(cache.uiPropDef.mixedLookup.TryGetValue(animName, out legacyType)){
              if(legacyType == UIAnimator.TINY){
                UITinyAnimClip tempClip;
                cache.uiTinyAnimator.PlayAnimationName(animName, out tempClip);
              } else {
                cache.legacyUIAnimator.AnimationType  = cache.uiPropDef.legacyLookup[animName];
              }
            }
          break;
        case CutSceneObjectType.Dash:
          cache.displayPlayer.SetDisplayData(PlayerManager.displayData, animName);
        break;
      }
    }

    /// <summary>
    /// Plays the same animation, then for a non-looping clip jumps to its last frame, so a clip of
    /// 8 frames rests on index 7; looping clips keep playing.
    /// </summary>
    public override void ForceEnd(CutSceneComponentCache cache){
      switch(cache.cutsceneObjectDef.type){
        case CutSceneObjectType.Prop:
        case CutSceneObjectType.NPC:
        case CutSceneObjectType.Monster:
          TinyAnimationClip clip;
          cache.tinyAnimator.PlayAnimationName(animName, out clip);
          if(!clip.loop){
            cache.tinyAnimator.SetFrame(clip.frames.Count - 1);
          }
          break;
        case CutSceneObjectType.UIProp:
          UIAnimator legacyType;
            if(cache.uiPropDef.mixedLookup.TryGetValue(animName, out legacyType)){
              if(legacyType == UIAnimator.TINY){
                UITinyAnimClip tempClip;
                cache.uiTinyAnimator.PlayAnimationName(animName, out tempClip);
                if(!tempClip.loop){
                 cache.uiTinyAnimator.SetFrame(tempClip.frames.Count - 1); 
              }
              } else {
                cache.legacyUIAnimator.AnimationType  = cache.uiPropDef.legacyLookup[animName];
              }
            }
          break;
        case CutSceneObjectType.Dash:
          cache.displayPlayer.SetDisplayData(PlayerManager.displayData, animName);
        break;
      }
    }

    public override float EndTime(){ return timeStamp + duration; }
  }

  [System.Serializable]
  public class ActivationFrame : CutSceneKeyFrame{
    public bool autoExtendToEnd = true;

    public ActivationFrame():base(CutsceneKeyFrameType.Activation){}

    public override float EndTime(){ return timeStamp + duration; }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson(this); }

    /// <summary>
    /// The object is activated first. The Dash object then takes over the player, and the camera
    /// object takes over the camera at speedFactor.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache ){ 

      cache.gameobject.SetActive(true);
      switch(cache.cutsceneObjectDef.type){
          case CutSceneObjectType.Dash:
            CutSceneManager.OverridePlayer( cache ); break;
          case CutSceneObjectType.Camera:
            CutSceneManager.OverrideCamera( cache.transform, speedFactor ); break;
          default: 
            // Other objects stay active past the act when this frame ends later than the act. With
            // timeStamp 2, duration 5 and an act running time of 6, the end is 7 > 6, so
            // activation is indefinite; deactivateTime stores the duration.
            cache.cutsceneObject.indefiniteActivation = EndTime() > CutScene.currentAct.runningTime;
            cache.cutsceneObject.deactivateTime       = duration; break;
      }
    }
  }

  [System.Serializable]
  public class GenEffectKeyFrame : CutSceneKeyFrame{
    public Vector2 position;
    public GenEffectType effect;
    [Hide]
    public bool hide;
    public int palletOverride   = -1;
    public float speedMultiplier       = 1;
    [Tooltip("All but impossible to know automatically how long a genEffect will last. This lets it at least be roughed in")]
    public float fakeDuration = 0.25f; 


    public GenEffectKeyFrame():base(CutsceneKeyFrameType.GenEffect){
    }

    public override void PerformAction(CutSceneComponentCache cache ){
      // position is relative to the cutscene's world container: a container at (10, 0) and a
      // position of (1, 2) give (11, 2).
      Vector2 pos = (Vector2)CutScene.cutSceneWorldContainer.position + position;
      GenEffectType et = effect;
      int po = palletOverride;
      float sm = speedMultiplier;
      Game.CreateGenEffect(pos, et, po, null, sm);
    }

    /// <summary>
    /// The timeline extent uses fakeDuration instead of duration.
    /// </summary>
    public override float EndTime(){ return timeStamp + fakeDuration; }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson(this); }
  }

  [System.Serializable]
  public class SoundKeyFrame : CutSceneKeyFrame{
    public SoundFXType sound;
    public float pitchOffset;
    public float pitchDelta;

    public SoundKeyFrame():base(CutsceneKeyFrameType.SoundEffect){}

    public override void PerformAction(CutSceneComponentCache cache ){
      // Plays once with the given pitch offset and delta; no end time or force-end behaviour is
      // defined here.
      Audio.PlaySound( sound, pitchOffset, pitchDelta );
    }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson(this); }
  }

  [System.Serializable]
  public class MusicKeyFrame : CutSceneKeyFrame{
    public CutsceneMusicAction action;

    [ConditionalDefField(variableToCheck = "action", watchValue="Play", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "action", watchValue="CrossFadeIn", underCondition=ConditionComparison.Equalto)]
    public MusicType music;

    [ConditionalDefField(variableToCheck = "action", watchValue="CrossFadeIn", underCondition=ConditionComparison.Equalto)]
    public bool stopCurrent = true;

    /// <summary>
    /// The default of -1 is passed straight to the audio calls when left unset.
    /// </summary>
    [ConditionalDefField(variableToCheck = "action", watchValue="CrossFadeIn", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "action", watchValue="FadeOut", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
    [ConditionalDefField(variableToCheck = "action", watchValue="FadeBack", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
    public float crossFadeTime = -1f;

    public MusicKeyFrame():base(CutsceneKeyFrameType.Music){}

    public override void PerformAction(CutSceneComponentCache cache){
      switch(action){
        case CutsceneMusicAction.Play:        Audio.PlayMusic(music); break;
        case CutsceneMusicAction.CrossFadeIn: Audio.PlayMusic(music, true, crossFadeTime, stopCurrent); break;
        case CutsceneMusicAction.FadeOut:     Audio.FadeOutMusic(crossFadeTime); break;
        case CutsceneMusicAction.FadeBack:    Audio.CrossFadeBack(crossFadeTime); break;
        case CutsceneMusicAction.Stop:        Audio.StopMusic(); break;
      }
    }

    /// <summary>
    /// Repeats the action with a near-zero fade of 0.001 so the end state applies at once. This is
    /// the only ForceEnd that Act.ForceEndAct calls, and it never reads the null cache passed
    /// there.
    /// </summary>
    public override void ForceEnd(CutSceneComponentCache cache){
      switch(action){
        case CutsceneMusicAction.Play:        Audio.PlayMusic(music, false, -1, true, 1, false); break;
        case CutsceneMusicAction.CrossFadeIn: Audio.PlayMusic(music, true, 0.001f, stopCurrent); break;
        case CutsceneMusicAction.FadeOut:     Audio.FadeOutMusic(0.001f); break;
        case CutsceneMusicAction.FadeBack:    Audio.CrossFadeBack(0.001f); break;
        case CutsceneMusicAction.Stop:        Audio.StopMusic(); break;
      }
    }

    /// <summary>
    /// Music frames take no time on the timeline and end where they start.
    /// </summary>
    public override float EndTime(){ return timeStamp; }

    public override CutSceneKeyFrame Duplicate(){ return Objects.DeepCopyViaJson(this); }
  }

  [System.Serializable]
  public class ShakeFrame : CutSceneKeyFrame{
    public float  magnitude;
    public float  frequency = 1;
    public AnimationCurve magnitudeCurve;
    public AnimationCurve frequencyCurve;


    public ShakeFrame():base(CutsceneKeyFrameType.Shake){}

    /// <summary>
    /// A camera shake moves the camera's first child, not its own transform. The Dash object shakes
    /// its body, armour, weapon, helmet and shadow together. Other objects shake sprite and shadow,
    /// only the sprite when there is no shadow, and nothing when neither exists.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache){
      switch(cache.cutsceneObjectDef.type){
        case CutSceneObjectType.Camera:
          Game.StartCR(Coroutines.Shake(
            cache.transform.GetChild(0), 
            magnitude, 
            frequency,
            duration, 
            magnitudeCurve, 
            frequencyCurve, 
           0));
          break;
        case CutSceneObjectType.Dash:
          Transform[] all = new Transform[]{cache.body_T, cache.armor_T, cache.weapon_T, cache.helmet_T, cache.disShadow_T};
          Game.StartCR(Coroutines.Shake(
            all, 
            magnitude, 
            frequency,
            duration, 
            magnitudeCurve, 
            frequencyCurve, 
            0));
          break;
        default:
          if(cache.shadowTransform != null){
            Transform[] arry = new Transform[]{cache.spriteTransform, cache.shadowTransform};
            Game.StartCR(Coroutines.Shake(
              arry,
              magnitude, 
              frequency,
              duration, 
              magnitudeCurve, 
              frequencyCurve, 
              0));
          } else if(cache.spriteTransform != null){
            Game.StartCR(Coroutines.Shake(cache.spriteTransform, 
              magnitude, 
              frequency,
              duration, 
              magnitudeCurve, 
              frequencyCurve, 
              0));
          }
          break;
      }
    }

    /// <summary>
    /// Both curves are rebuilt from their keys, so the copy has its own curve instances.
    /// </summary>
    public override CutSceneKeyFrame Duplicate(){ 
      ShakeFrame c =  Objects.DeepCopyViaJson(this);
      c.magnitudeCurve = new AnimationCurve(this.magnitudeCurve.keys);
      c.frequencyCurve = new AnimationCurve(this.frequencyCurve.keys);
      return c;
    }
  }

  [System.Serializable]
  public class TintFrame : CutSceneKeyFrame{
    public AnimationCurve curve;
    public bool flashInstead;
    public Color tint               = Color.white;

    public TintFrame():base(CutsceneKeyFrameType.ColorTint){}

    /// <summary>
    /// lastFlashColor and lastTintColor on the cache record the colour each change ends at, so the
    /// next tint or flash on the same object starts from it. The camera instead changes the global
    /// colour over duration. For props, NPCs and monsters, flashInstead takes effect only when a
    /// palette renderer exists; otherwise a normal tint runs.
    /// </summary>
    public override void PerformAction(CutSceneComponentCache cache){
      switch(cache.cutsceneObjectDef.type){
        case CutSceneObjectType.Camera:
          Game.GlobalColorChange(tint, duration);
          break;
        case CutSceneObjectType.Dash:
          cache.displayPlayer.FlashPlayer(cache.lastFlashColor, tint, duration, this.curve);
          cache.lastFlashColor = new Color(tint.r, tint.g, tint.b, tint.a);
          //end color is handled on the scene exit
          break;
        case CutSceneObjectType.UIProp:
          Game.StartCR(Coroutines.Tint(cache.uiSprite, cache.lastTintColor, tint, duration, this.curve));
          cache.lastTintColor = new Color(tint.r, tint.g, tint.b, tint.a);
          //end color is handled on the scene exit
          break;
        case CutSceneObjectType.Prop:
        case CutSceneObjectType.NPC:
        case CutSceneObjectType.Monster:
          if(flashInstead && cache.paletteRenderer != null){
            CALNEVEL.Utils.Coroutines.FlashRenderer(cache.paletteRenderer, cache.lastFlashColor, tint, duration, curve);
            cache.lastFlashColor = new Color(tint.r, tint.g, tint.b, tint.a);
          } else {
            Game.StartCR(Coroutines.Tint(cache.renderer, cache.lastTintColor, tint, duration, curve));
            cache.lastTintColor = new Color(tint.r, tint.g, tint.b, tint.a);
          }
          break;
      }
    }

    /// <summary>
    /// Applies the tint at once, the camera with a 0.001 fade, and updates the same tracking colour
    /// so later frames continue from this final colour.
    /// </summary>
    public override void ForceEnd(CutSceneComponentCache cache){
      switch(cache.cutsceneObjectDef.type){
        case CutSceneObjectType.Camera:
          Game.GlobalColorChange(tint, 0.001f);
          break;
        case CutSceneObjectType.Dash:
          cache.displayPlayer.ApplyColorOffset(new Vector4(tint.r, tint.g, tint.b, tint.a));
          cache.lastFlashColor = new Color(tint.r, tint.g, tint.b, tint.a);
          break;
        case CutSceneObjectType.UIProp:
          cache.uiSprite.color = tint;
          cache.lastTintColor = new Color(tint.r, tint.g, tint.b, tint.a);
          break;
        case CutSceneObjectType.Prop:
        case CutSceneObjectType.NPC:
        case CutSceneObjectType.Monster:
          if(flashInstead && cache.paletteRenderer != null){
            cache.paletteRenderer.ApplyColorOffset(new Vector4(tint.r, tint.g, tint.b, tint.a));
            cache.lastFlashColor = new Color(tint.r, tint.g, tint.b, tint.a);
          } else {
            cache.renderer.color = tint;
            cache.lastTintColor = new Color(tint.r, tint.g, tint.b, tint.a);
          }
          break;
      }
    }

    /// <summary>
    /// The curve is rebuilt from its keys after the JSON copy.
    /// </summary>
    public override CutSceneKeyFrame Duplicate(){ 
      TintFrame f = Objects.DeepCopyViaJson(this);
      f.curve = new AnimationCurve(curve.keys);
      return f;
    }
  }
}
