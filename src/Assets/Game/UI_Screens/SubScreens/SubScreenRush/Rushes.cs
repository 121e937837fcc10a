using System;
using UnityEngine;

namespace CALNEVEL
{
	public static class Rushes
	{
	}
}
