using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A row of hearts filled by a health ratio (the minecart's health). Prefab Resources/UI/Components/CmpHearts:
	/// a UIGrid on the root and an inactive child "Heart" (UISprite, filled) copied for each heart.
	/// </summary>
	public class CmpHearts : TinyCmp
	{
		public class CmpHeartsConfig
		{
			public int heartCount;
			public UIAtlas heartAtlas;
		}

		const string CMP_NAME = "CmpHearts";
		static GameObject prefab;

		[NonSerialized] public UIGrid grid;
		[NonSerialized] public GameObject heartTemplate;
		List<UISprite> _hearts = new List<UISprite>();

		public static CmpHearts Spawn(Transform parent)
		{
			CmpHearts cmp = UIComponents.ObjFromPrefab<CmpHearts>(ref prefab, CMP_NAME, parent) as CmpHearts;
			if (cmp.grid == null)
			{
				cmp.grid = cmp.gameObject.GetComponent<UIGrid>();
				cmp.heartTemplate = cmp.transform.Find("Heart").gameObject;
				cmp.heartTemplate.SetActive(false);
			}
			return cmp;
		}

		public void Init(CmpHeartsConfig config)
		{
			while (_hearts.Count < config.heartCount)
			{
				GameObject heart = UnityEngine.Object.Instantiate(heartTemplate, transform);
				_hearts.Add(heart.GetComponent<UISprite>());
			}
			for (int i = 0; i < _hearts.Count; i++)
			{
				_hearts[i].gameObject.SetActive(i < config.heartCount);
				_hearts[i].atlas = config.heartAtlas;
				_hearts[i].fillAmount = 1f;
			}
			grid.Reposition();
		}

		// each heart holds an equal share of the ratio
		public void UpdateHeartFill(float ratio)
		{
			int count = 0;
			for (int i = 0; i < _hearts.Count; i++)
			{
				if (_hearts[i].gameObject.activeSelf)
				{
					count++;
				}
			}
			for (int i = 0; i < count; i++)
			{
				_hearts[i].fillAmount = Mathf.Clamp01(ratio * count - i);
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
