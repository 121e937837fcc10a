/*
 * Value struct carrying a title, body, animation type, show time, body transparency and two
 * callbacks; unset Action fields are null.
 */
using System;

namespace CALNEVEL
{
	public struct CmpEventContent
	{
		public string title;
		public string body;
		public UIAnimationType animType;
		public float showTime;
		public Action OnDoneShowingEvent;
		public Action finishedCallback;
		public float bodyTransparency;
	}
}
