using System;

namespace CALNEVEL
{
	// A fishing nook: the map node it is on and the node left by, the water's current and sound, and its ambience.
	[Serializable]
	public class FishNookDef
	{
		public int id;
		public int areaId;
		public int nookNodeId;
		public int exitNodeId;
		public float currentX;
		public float currentY;
		public float waterVolume = 1f;
		public FishAmbienceDef[] ambienceDef = new FishAmbienceDef[0];

		public string NookName
		{
			get { return LocalizationManager.GetText("fishing_nook_name_" + id); }
		}
	}
}
