using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Centers the scroll view of its GameObject on a child through NGUI's UICenterOnChild on the same object,
	/// only while enabled; CenterOn(null) stops centering.
	/// </summary>
	public class TinyCenterOnChild : MonoBehaviour
	{
		UICenterOnChild _center;

		UICenterOnChild Center
		{
			get
			{
				if (_center == null)
				{
					_center = gameObject.GetOrAddComponent<UICenterOnChild>();
				}
				return _center;
			}
		}

		public void CenterOn(Transform target)
		{
			Center.enabled = enabled && target != null;
			if (Center.enabled)
			{
				Center.CenterOn(target);
			}
		}

		void OnDisable()
		{
			if (_center != null)
			{
				_center.enabled = false;
			}
		}
	}
}
