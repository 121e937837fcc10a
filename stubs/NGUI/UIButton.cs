// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIButton, a clickable widget container.
using UnityEngine;

public class UIButton : UIWidgetContainer
{
}
