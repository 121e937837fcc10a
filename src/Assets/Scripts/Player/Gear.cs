using System;
using UnityEngine;

namespace CALNEVEL
{
	public class Gear : MonoBehaviour
	{
	}
}
