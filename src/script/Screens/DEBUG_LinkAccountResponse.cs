using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_LinkAccountResponse : BaseServerResponse
	{
	}
}
