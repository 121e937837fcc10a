/*
 * Base class for plain C# UI components that wrap a GameObject and its Transform. Spawn creates or
 * instantiates the object, subclasses override Destroy to return themselves to a pool, and
 * LocalizationChanged refreshes every TinyLabel below the transform.
 */
using UnityEngine;

namespace CALNEVEL
{
	public abstract class TinyCmp
	{
		public GameObject gameObject;
		public Transform transform;

		public string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		/// <summary>
		/// One of the Spawn overloads must run before name or GetComponent is used, because both
		/// read gameObject.
		/// </summary>
		public void Spawn()
		{
			this.gameObject = new GameObject();
			this.transform = this.gameObject.transform;
		}

		public void Spawn(GameObject prefab)
		{
			this.gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab, Vector3.zero, Quaternion.identity);
			this.transform = this.gameObject.transform;
		}

		public virtual void Destroy()
		{
		}

		public virtual void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			// Unity's bool conversion is false both for a transform that was never set and for a
			// destroyed one, so the refresh is skipped in either case.
			if (this.transform)
			{
				// The true argument also includes inactive children, so hidden labels are correct
				// when they are shown again.
				TinyLabel[] componentsInChildren = this.transform.GetComponentsInChildren<TinyLabel>(true);
				TinyLabel[] array = componentsInChildren;
				for (int i = 0; i < array.Length; i++)
				{
					TinyLabel tinyLabel = array[i];
					tinyLabel.LocalizationChanged();
				}
			}
		}
	}
}
