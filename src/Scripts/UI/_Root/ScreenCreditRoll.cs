using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The credits, one after another, alternately on the right and the left, each fading in and out as
	// Game.Def.creditsData says. When the last is done, or on Skip, the game goes back to the game screen.
	public class ScreenCreditRoll : UIBase
	{
		public CreditDef[] credits;

		[NonSerialized] public Transform Credits_T;
		[NonSerialized] public TinyButton SkipButton_TinyButton;

		List<CmpCredit> _cmpCredits = new List<CmpCredit>();
		int _current;
		bool _finished;

		void Awake()
		{
			InstaFindFields();
			SkipButton_TinyButton.clickCallback = Finish;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UIComponents.CleanupTinyCmpList(_cmpCredits);
			CmpCredit.SetFadeTimes();
			for (int i = 0; i < credits.Length; i++)
			{
				CmpCredit credit = CmpCredit.Spawn(Credits_T);
				credit.SetContent(credits[i]);
				_cmpCredits.Add(credit);
			}
			_current = -1;
			_finished = false;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (_finished || state != State.Active)
			{
				return;
			}
			if (_current >= 0 && _cmpCredits[_current].Tick(dt))
			{
				return;
			}
			_current++;
			if (_current < _cmpCredits.Count)
			{
				_cmpCredits[_current].ShowCredit(_current % 2 == 1);
			}
			else
			{
				Finish();
			}
		}

		void Finish()
		{
			if (_finished)
			{
				return;
			}
			_finished = true;
			Game.focus = GameFocus.MainMenu;
			Game.SetGameState(GameState.Idle);
			UI.ShowScreen(UISubType.ScreenGame);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			UIComponents.CleanupTinyCmpList(_cmpCredits);
		}
	}
}
