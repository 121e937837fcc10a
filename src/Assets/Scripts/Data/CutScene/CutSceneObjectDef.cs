/*
 * Describes one object placed in a cut scene: its kind, id and sorting, the kind-specific settings
 * exposed by the conditional editor attributes, and one keyframe list per kind of change over
 * time. DuplicateFramesForActToNewId copies every list's frames from one act to another through
 * CutScene.DuplicateKeyFrameListForAct, drawing all new ids from a single counter.
 */
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class CutSceneObjectDef
	{
		#region Data
		public string inSceneName;
		[HideAttribute]
		public CutSceneObjectType type;
		/// <summary>
		/// Keyframes and CutScene lookups refer to the object by this id, through onDefId and
		/// GetObjectById.
		/// </summary>
		[Readonly]
		public int id;
		/// <summary>
		/// Each condition ties a field to the value of type: sortOrder shows only for UIProp, while
		/// the four OR-joined conditions below show their field for NPC, Monster, Prop or Dash.
		/// </summary>
		[ConditionalDefField(variableToCheck="type", watchValue="UIProp", underCondition=ConditionComparison.Equalto)]
		public int sortOrder;
		[ConditionalDefField(variableToCheck="type", watchValue="NPC", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Prop", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Dash", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		public float sortOrderYOffset;
		[ConditionalDefField(variableToCheck="type", watchValue="NPC", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Prop", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		[ConditionalDefField(variableToCheck="type", watchValue="Dash", underCondition=ConditionComparison.Equalto, appendedBy=ConditionAppending.OR)]
		public DQ2SortingLayers sortingLayer;
		[HideAttribute]
		public int monsterId;
		/// <summary>
		/// These four settings are shown only when type is Monster.
		/// </summary>
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto)]
		public int monsterLevel;
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto)]
		public bool levelIsOffset;
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto)]
		public bool enableRewards;
		[ConditionalDefField(variableToCheck="type", watchValue="Monster", underCondition=ConditionComparison.Equalto)]
		public bool spawnUsingOrigin;
		[ConditionalDefField(variableToCheck="type", watchValue="NPC", underCondition=ConditionComparison.Equalto)]
		public Character character;
		[HideAttribute]
		public int          propDefId;
		[HideAttribute]
		public int          uiPropDefId;
		[HideAttribute]
		public List<BlockingFrame> blocking = new List<BlockingFrame>();
		[HideAttribute]
		public List<AnimationFrame> animations = new List<AnimationFrame>();
		[HideAttribute]
		public List<ActivationFrame> activations = new List<ActivationFrame>();
		[HideAttribute]
		public List<FadeFrame> fades = new List<FadeFrame>();
		[HideAttribute]
		public List<TrailFrame> trails = new List<TrailFrame>();
		[HideAttribute]
		public List<ShakeFrame> shakes = new List<ShakeFrame>();
		[HideAttribute]
		public List<TintFrame> tints = new List<TintFrame>();
		
		
		#endregion

		#region METHODS

		/// <summary>
		/// The lists are processed in a fixed order and share keyFrameId by reference, so ids run
		/// across lists: starting at 20 with two blocking frames and one fade frame in oldAct, the
		/// blocking copies get 20 and 21, the fade copy gets 22, and keyFrameId ends at 23. Copies
		/// are appended only after each helper returns, so none are copied twice in one call.
		/// </summary>
		public void DuplicateFramesForActToNewId(ref int keyFrameId, int oldAct, int newAct)
		{
			blocking.AddRange(CutScene.DuplicateKeyFrameListForAct<BlockingFrame>(ref keyFrameId, oldAct, newAct, blocking));
			animations.AddRange(CutScene.DuplicateKeyFrameListForAct<AnimationFrame>(ref keyFrameId, oldAct, newAct, animations));
			activations.AddRange(CutScene.DuplicateKeyFrameListForAct<ActivationFrame>(ref keyFrameId, oldAct, newAct, activations));
			fades.AddRange(CutScene.DuplicateKeyFrameListForAct<FadeFrame>(ref keyFrameId, oldAct, newAct, fades));
			trails.AddRange(CutScene.DuplicateKeyFrameListForAct<TrailFrame>(ref keyFrameId, oldAct, newAct, trails));
			shakes.AddRange(CutScene.DuplicateKeyFrameListForAct<ShakeFrame>(ref keyFrameId, oldAct, newAct, shakes));
			tints.AddRange(CutScene.DuplicateKeyFrameListForAct<TintFrame>(ref keyFrameId, oldAct, newAct, tints));
			
		}

		#endregion
	}
}
