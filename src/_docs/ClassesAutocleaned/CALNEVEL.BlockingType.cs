/*
 * Void is 0, so it is the default, and Walk is 1.
 */
using System;

namespace CALNEVEL
{
	public enum BlockingType
	{
		Void = 0,
		Walk = 1
	}
}
