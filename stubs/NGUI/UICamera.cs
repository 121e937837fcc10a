// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): UICamera, the event settings of the UI camera and the delivery of touch events to objects.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType
	{
		UI_2D,
	}

	public enum ProcessEventsIn
	{
		Update,
	}

	internal static UICamera first;

	// The object the finger is on while it is down (set by the OnPress events Notify sends).
	public static GameObject hoveredObject;

	public EventType eventType;
	public LayerMask eventReceiverMask;
	public bool eventsGoToColliders;
	public ProcessEventsIn processEventsIn;
	public bool allowMultiTouch;
	public float mouseClickThreshold;
	public float mouseDragThreshold;
	public float touchClickThreshold;
	public float touchDragThreshold;
	public bool useMouse;
	public bool useTouch;
	public bool useKeyboard;
	public bool useController;

	void Awake()
	{
		if (first == null)
		{
			first = this;
		}
	}

	void OnDestroy()
	{
		if (first == this)
		{
			first = null;
		}
	}

	// Sends a touch event (OnPress, OnClick, ...) to every script on the object, as a touch on it would.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (funcName == "OnPress")
		{
			hoveredObject = (bool)obj ? go : null;
		}
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}
}
