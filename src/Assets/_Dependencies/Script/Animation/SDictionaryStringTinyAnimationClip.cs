using System;
using System.Collections.Generic;

namespace PRIDALIN
{
	[Serializable]
	public class SDictionaryStringTinyAnimationClip : Dictionary<string, TinyAnimationClip>
	{
	}
}
