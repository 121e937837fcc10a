using System.Collections.Generic;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The UI flavour of TinyAnimationClip: a list of frames naming sprites of the UISprite's atlas,
	/// played by UITinyAnimator (and TinyUIAnim).
	/// </summary>
	[CreateAssetMenu(fileName = "UITinyAnimClip", menuName = "DQ2/UI Tiny Animation Clip")]
	public class UITinyAnimClip : ScriptableObject
	{
		public List<UITinyAnimFrame> frames = new List<UITinyAnimFrame>();
		public bool loop = true;

		public string Name { get { return name; } }

		public float TotalTime
		{
			get
			{
				float total = 0f;
				for (int i = 0; i < frames.Count; i++)
				{
					total += frames[i].time;
				}
				return total;
			}
		}
	}
}
