// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIKeyBinding, which binds a key to the object it sits on.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
}
