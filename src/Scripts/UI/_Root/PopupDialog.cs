using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The popup where a character speaks: its portrait talks while the text types out, a tap shows the whole text,
	/// the next tap ends the line (the line's callbacks run; a one-shot line closes the popup). A line with choices shows
	/// a button per choice once its text is out, and ends when one is picked. A chain request shows its messages one
	/// after another, then closes.
	/// </summary>
	public class PopupDialog : UIBase
	{
		static PopupDialog _instance;
		public static PopupDialog Instance { get { return _instance; } }

		[NonSerialized] public Transform PopupDialog_T;
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UISprite Portrait_UISprite;
		[NonSerialized] public UITinyAnimator Portrait_UITinyAnimator;
		[NonSerialized] public UILabel SpeakerName_UILabel;
		[NonSerialized] public UILabel Text_UILabel;
		[NonSerialized] public Transform ContinueArrow_T;
		[NonSerialized] public TinyButton TapArea_TinyButton;
		[NonSerialized] public UIGrid ChoiceGrid_UIGrid;

		DialogueData _data;
		CharDef _charDef;
		bool _typing;
		Coroutine _lineRoutine;
		List<CmpDialogButton> _choiceButtons = new List<CmpDialogButton>();

		void Awake()
		{
			_instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			PopupDialog_T = InstaFinderUtils.SetField<Transform>("PopupDialog", "PopupDialog_T", d);
			BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("PopupDialog", "BGDim_UISprite", d);
			Window_T = InstaFinderUtils.SetField<Transform>("PopupDialog", "Window_T", d);
			Portrait_UISprite = InstaFinderUtils.SetField<UISprite>("PopupDialog", "Portrait_UISprite", d);
			Portrait_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>("PopupDialog", "Portrait_UITinyAnimator", d);
			SpeakerName_UILabel = InstaFinderUtils.SetField<UILabel>("PopupDialog", "SpeakerName_UILabel", d);
			Text_UILabel = InstaFinderUtils.SetField<UILabel>("PopupDialog", "Text_UILabel", d);
			ContinueArrow_T = InstaFinderUtils.SetField<Transform>("PopupDialog", "ContinueArrow_T", d);
			TapArea_TinyButton = InstaFinderUtils.SetField<TinyButton>("PopupDialog", "TapArea_TinyButton", d);
			ChoiceGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("PopupDialog", "ChoiceGrid_UIGrid", d);
			TapArea_TinyButton.clickCallback = Tapped;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			PopupDialogRequest single = request as PopupDialogRequest;
			PopupDialogChainRequest chain = request as PopupDialogChainRequest;
			if (single != null)
			{
				ShowDialogue(single.data);
			}
			else if (chain != null)
			{
				ShowChainMessage(chain, 0);
			}
		}

		void ShowChainMessage(PopupDialogChainRequest chain, int index)
		{
			if (index >= chain.messages.Length)
			{
				Close();
				if (chain.onFinish != null)
				{
					chain.onFinish();
				}
				return;
			}
			ShowDialogue(new DialogueData
			{
				speaker = chain.character,
				mood = chain.mood,
				preLocalizedText = chain.messages[index],
				oneShot = false,
				onEnd = () => ShowChainMessage(chain, index + 1)
			});
		}

		public void ShowDialogue(DialogueData data)
		{
			_data = data;
			if (_lineRoutine != null)
			{
				StopCoroutine(_lineRoutine);
			}
			_lineRoutine = StartCoroutine(LineCR(data));
		}

		IEnumerator LineCR(DialogueData data)
		{
			ContinueArrow_T.gameObject.SetActive(false);
			ClearChoices();
			Text_UILabel.text = string.Empty;
			if (data.startDelay > 0f)
			{
				yield return new WaitForSeconds(data.startDelay);
			}
			_charDef = Game.def.charDefs.GetChar(data.speaker);
			if (_charDef != null)
			{
				Portrait_UISprite.atlas = _charDef.atlas;
				_charDef.FillAnimatorWithClips(Portrait_UITinyAnimator);
				_charDef.PlayTalkAnim(Portrait_UITinyAnimator, data.mood);
				SpeakerName_UILabel.text = _charDef.Name;
			}
			string text = data.preLocalizedText ?? string.Empty;
			float secondsPerLetter = 1f / Mathf.Max(1, Game.def.charDefs.lettersPerSec);
			_typing = true;
			for (int shown = 0; shown < text.Length && _typing; shown++)
			{
				Text_UILabel.text = text.Substring(0, shown + 1);
				if (_charDef != null && !char.IsWhiteSpace(text[shown]))
				{
					Audio.PlaySound(_charDef.speechSound);
				}
				yield return new WaitForSeconds(secondsPerLetter);
			}
			TextShown(text);
			if (data.autoNext)
			{
				yield return new WaitForSeconds(Game.def.charDefs.talkTimePerLetter * text.Length);
				EndLine();
			}
		}

		void TextShown(string text)
		{
			_typing = false;
			Text_UILabel.text = text;
			bool hasChoices = _data != null && _data.choices != null && _data.choices.Count > 0;
			ContinueArrow_T.gameObject.SetActive(!hasChoices);
			if (hasChoices)
			{
				for (int i = 0; i < _data.choices.Count; i++)
				{
					CmpDialogButton button = CmpDialogButton.Spawn(ChoiceGrid_UIGrid.transform);
					button.SetContent(_data.choices[i].buttonColor, _data.choices[i].localizationToken, i);
					_choiceButtons.Add(button);
				}
				ChoiceGrid_UIGrid.Reposition();
			}
			if (_charDef != null && _data != null)
			{
				_charDef.PlayIdleAnim(Portrait_UITinyAnimator, _data.mood);
			}
		}

		void Tapped()
		{
			if (_data == null || state != State.Active)
			{
				return;
			}
			if (_typing)
			{
				_typing = false;
				return;
			}
			if (_choiceButtons.Count == 0)
			{
				EndLine();
			}
		}

		void EndLine()
		{
			DialogueData data = _data;
			if (data == null)
			{
				return;
			}
			_data = null;
			if (data.oneShot)
			{
				Close();
			}
			if (data.choiceCallback != null)
			{
				data.choiceCallback(0);
			}
			if (data.onEnd != null)
			{
				data.onEnd();
			}
		}

		// a choice button of the line was picked
		public void ChoiceMade(int choiceId)
		{
			DialogueData data = _data;
			_data = null;
			ClearChoices();
			if (data != null && data.oneShot)
			{
				Close();
			}
			if (data != null && data.choiceCallback != null)
			{
				data.choiceCallback(choiceId);
			}
			if (data != null && data.onEnd != null)
			{
				data.onEnd();
			}
		}

		void ClearChoices()
		{
			for (int i = 0; i < _choiceButtons.Count; i++)
			{
				_choiceButtons[i].Destroy();
			}
			_choiceButtons.Clear();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(Window_T);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(Window_T);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			// a last line whose popup another request closed (a quest's reward) ends as a tap would have ended it
			if (_data != null && _data.oneShot)
			{
				EndLine();
			}
			_data = null;
			_typing = false;
			ClearChoices();
		}
	}
}
