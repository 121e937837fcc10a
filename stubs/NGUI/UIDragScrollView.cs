// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UIDragScrollView, which marks an item as dragging its scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
