using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A banner of the top bar that counts down to a server time (maintenance, new version): it slides down once when
	/// the time is set, and again each time the time left passes one of the warning intervals (seconds).
	/// </summary>
	public class BannerShowInfo
	{
		public const float SLIDE_TIME = 0.3f;
		public const float SHOW_TIME = 4f;

		public List<int> warningIntervals;
		public float hiddenY;
		public float showingY;
		public bool shownInitial;
		public Dictionary<int, bool> shownTimeWarnings;
		public Coroutine coroutine;
		public Transform containerTransform;
		public UILabel label;
		public string localizationToken;

		int _startTimeUnix;

		public void SetStartTime(int startTimeUnix)
		{
			_startTimeUnix = startTimeUnix;
			shownInitial = false;
			shownTimeWarnings.Clear();
			containerTransform.localPosition = containerTransform.localPosition.SetY(hiddenY);
		}

		public void Tick(float dt)
		{
			if (_startTimeUnix <= 0)
			{
				return;
			}
			TimeSpan left = ServerManager.GetTimeSpanUntil(_startTimeUnix);
			if (left.TotalSeconds <= 0)
			{
				return;
			}
			label.text = LocalizationManager.GetText(localizationToken).Replace("{TIME}", left.ToHMSTimeLeftString());
			bool show = !shownInitial;
			shownInitial = true;
			for (int i = 0; i < warningIntervals.Count; i++)
			{
				int interval = warningIntervals[i];
				if (left.TotalSeconds <= interval && !shownTimeWarnings.ContainsKey(interval))
				{
					shownTimeWarnings[interval] = true;
					show = true;
				}
			}
			if (show && coroutine == null)
			{
				coroutine = Game.StartCR(ShowCR());
			}
		}

		IEnumerator ShowCR()
		{
			Vector3 pos = containerTransform.localPosition;
			yield return Coroutines.Move(containerTransform, pos.SetY(hiddenY), pos.SetY(showingY), SLIDE_TIME);
			yield return new WaitForSeconds(SHOW_TIME);
			yield return Coroutines.Move(containerTransform, pos.SetY(showingY), pos.SetY(hiddenY), SLIDE_TIME);
			coroutine = null;
		}
	}
}
