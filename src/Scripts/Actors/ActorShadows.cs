using UnityEngine;

namespace CALNEVEL
{
	// the round shadows drawn under actors and thrown things; their sprites are Resources/Sprites/Shadows/<ActorShadowType>
	public static class ActorShadows
	{
		const string SHADOW_FOLDER = "Sprites/Shadows/";

		// position is local to parent when there is one
		public static GameObject GetShadow(ActorShadowType type, Vector3 position, Transform parent = null)
		{
			GameObject shadow = new GameObject(type.ToString());
			if (parent != null)
			{
				shadow.transform.SetParent(parent, false);
				shadow.transform.localPosition = position;
			}
			else
			{
				shadow.transform.position = position;
			}

			SpriteRenderer renderer = shadow.AddComponent<SpriteRenderer>();
			renderer.sortingLayerName = Game.GetSortingLayerName(DQ2SortingLayers.Shadows);
			if (type != ActorShadowType.None)
			{
				renderer.sprite = Game.LoadRes<Sprite>(SHADOW_FOLDER + type.ToString());
			}
			return shadow;
		}
	}
}
