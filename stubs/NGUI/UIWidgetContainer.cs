// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIWidgetContainer, the base of scripts that hold widgets (grids, bars, buttons).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
