// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIWidgetContainer, the base of scripts that hold widgets
// (grids, bars, buttons), also put on its own on an object that holds widgets (the game finds a window by it).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
