/*
 * Builds a debug button that spawns one monster type during play. Populate makes one button for
 * each entry in monsterDefs.monsterDefs, sets the label to the id followed by the name, and binds
 * the click to SpawnInMonster.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpDebugSpawnEnemy
	{
		public static GameObject prefab;
		public GameObject obj;
		public Transform transform;
		public UILabel label;
		public TinyButton button;
		public MonsterDef monsterDef;
		public static string name = "CmpDebugSpawnEnemy";

		public CmpDebugSpawnEnemy(Transform parent, MonsterDef monsterDef)
		{
			this.obj = UIComponents.ObjFromPrefab(ref CmpDebugSpawnEnemy.prefab, name, parent);
			this.transform = this.obj.transform;
			this.transform.name = name;
			this.monsterDef = monsterDef;
			this.label = this.transform.Find("cmpDebugSpawnEnemy_LBL").GetComponent<UILabel>();
			this.button = this.transform.GetComponentInChildren<TinyButton>();
			this.button.clickCallback = new System.Action(this.SpawnInMonster);
			this.SetContent(monsterDef.id + " " + monsterDef.Name);
		}

		public void SpawnInMonster()
		{
			if (this.monsterDef != null)
			{
				// The spawn point is horizontally centred on the camera's world bounds and one
				// unit above their top edge, at z zero.
				Bounds worldBounds = CameraController.worldBounds;
				// The level comes from ScreenDebug.enemySpawnLevel and the area from the player's
				// current area, so this relies on a player already existing.
				Game.SpawnEnemy(this.monsterDef, new Vector3(worldBounds.center.x, worldBounds.max.y + 1f, 0f), ScreenDebug.enemySpawnLevel, Game.player.currentArea.id, null, true, false, -1);
			}
		}

		public static void Populate(List<CmpDebugSpawnEnemy> list, Transform parent, MonsterDefs monsterDefs)
		{
			// Sibling indices follow list order, so the buttons keep the order of the definitions.
			for (int i = 0; i < monsterDefs.monsterDefs.Count; i++)
			{
				MonsterDef monsterDef = monsterDefs.monsterDefs[i];
				CmpDebugSpawnEnemy cmpDebugSpawnEnemy = new CmpDebugSpawnEnemy(parent, monsterDef);
				cmpDebugSpawnEnemy.transform.SetSiblingIndex(i);
				list.Add(cmpDebugSpawnEnemy);
			}
		}

		public void SetContent(string content)
		{
			this.label.text = content;
		}

		public void Destroy()
		{
			ObjectPooling.Despawn(this.obj, CmpDebugSpawnEnemy.name);
		}
	}
}
