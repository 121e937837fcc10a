using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// One line shown in the dialog popup: who says it and how, its text, and what happens when it ends. A one-shot
	// line closes the popup when it ends. choices are the buttons to offer; choiceCallback gets the index of the one
	// picked, or 0 when the line is tapped away.
	public class DialogueData
	{
		public Character speaker;
		public DialogMood mood = DialogMood.Normal;
		public string preLocalizedText;
		public float startDelay;
		public bool oneShot = true;
		public bool autoNext;
		public int dialogFlag = -1;
		public int itemTurnInFlag = -1;
		public List<DialogueChoice> choices;
		public Action onEnd;
		public Action<int> choiceCallback;
	}
}
