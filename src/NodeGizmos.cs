/*
 * Declares a Unity component class with no fields or methods.
 */
namespace CALNEVEL
{
	public class NodeGizmos : UnityEngine.MonoBehaviour
	{
		
	}
}
