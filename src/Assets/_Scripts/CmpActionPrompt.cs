using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The prompt of a tutorial action (tap left, tap right, charge, swap) shown on the HUD: its sprite is
	/// "prompt_&lt;action&gt;" and it pops every action time until the action is done or ignored.
	/// Prefab Resources/UI/Components/CmpActionPrompt: a UISprite and this component on the root.
	/// </summary>
	public class CmpActionPrompt : MonoBehaviour
	{
		const string CMP_NAME = "CmpActionPrompt";
		static CmpActionPrompt prefab;

		[NonSerialized] public TutorialAction tutAction;

		UISprite _sprite;
		float _actionTime;
		float _timer;

		public static CmpActionPrompt Spawn(Transform parent)
		{
			if (prefab == null)
			{
				prefab = UIComponents.GetPrefabOfName(CMP_NAME).GetComponent<CmpActionPrompt>();
			}
			CmpActionPrompt cmp = ObjectPooling.Spawn(prefab, parent.position, Quaternion.identity);
			cmp.transform.SetParent(parent, false);
			cmp.transform.localScale = Vector3.one;
			return cmp;
		}

		public void SetContent(TutorialActionNC.TutorialActionType type, float actionTime)
		{
			if (_sprite == null)
			{
				_sprite = GetComponent<UISprite>();
			}
			_sprite.spriteName = "prompt_" + type.ToString().ToLower();
			_actionTime = actionTime;
			_timer = 0f;
		}

		void Update()
		{
			_timer += Time.deltaTime;
			if (_actionTime > 0f && _timer >= _actionTime)
			{
				_timer = 0f;
				transform.Pop(0.1f, 0.1f);
			}
		}

		// the player went past without doing the action
		public void IgnoredDestroy()
		{
			tutAction = null;
			ObjectPooling.Despawn(this);
		}
	}
}
