using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class EmberprintNC : NodeComponent
	{
		public bool loopBonusPrint;

		public override GameObject Spawn()
		{
			Emberprint.instance = Emberprint.GetClone(Game.Def.emberprintDefs.emberprintPrefab);
			Emberprint.instance.currentNodeCmp = this;
			Emberprint.instance.SetState(EmberprintState.Active);
			return null;
		}
	}
}
