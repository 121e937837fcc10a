using System;

namespace CALNEVEL
{
	// the skill tree editor's view of a node; the game itself only holds the reference
	[Serializable]
	public class VisualSkillNodeDef
	{
	}
}
