/*
 * Each rate is its own bit, so rates combine: for example, Low | Mid is 6. Indifferent is 0, with
 * no bit set.
 */
using System;

namespace CALNEVEL
{
	[Flags]
	public enum BobberMovementRates
	{
		Indifferent = 0,
		Still = 1,
		Low = 2,
		Mid = 4,
		High = 8,
		Constant = 16
	}
}
