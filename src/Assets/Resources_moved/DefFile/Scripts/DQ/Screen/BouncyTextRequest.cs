using System;

namespace CALNEVEL
{
	// a text queued for the HUD's bouncy letters
	public class BouncyTextRequest
	{
		public string text;
		public Action onFinished;
		public TweenLetters.AnimationLetterOrder letterOrder;

		public BouncyTextRequest(string text, Action onFinished, TweenLetters.AnimationLetterOrder letterOrder)
		{
			this.text = text;
			this.onFinished = onFinished;
			this.letterOrder = letterOrder;
		}
	}
}
