// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIEventListener, which passes the touch events of its object to delegates.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
}
