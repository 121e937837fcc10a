using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_LinkAccountRequest : AuthenticatedServerRequest
	{
	}
}
