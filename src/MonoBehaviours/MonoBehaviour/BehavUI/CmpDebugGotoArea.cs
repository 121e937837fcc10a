/*
 * Builds a debug button that leaves the current session and starts an adventure at a chosen map
 * area. Populate makes one button for each area in array order, and each button's click calls
 * GoToArea for its own area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpDebugGotoArea
	{
		public static GameObject prefab;
		public GameObject obj;
		public Transform transform;
		public UILabel label;
		public TinyButton button;
		public MapAreaDef area;
		public static string name = "CmpDebugGotoArea";

		public CmpDebugGotoArea(Transform parent, MapAreaDef area)
		{
			this.obj = UIComponents.ObjFromPrefab(ref CmpDebugGotoArea.prefab, name, parent);
			this.transform = this.obj.transform;
			this.transform.name = name;
			this.area = area;
			this.label = this.transform.Find("CmpDebugGotoArea_LBL").GetComponent<UILabel>();
			this.button = this.transform.GetComponentInChildren<TinyButton>();
			this.button.clickCallback = new System.Action(this.GoToArea);
			// The label shows the area name followed by its id in parentheses, for example "Forest
			// (12)".
			this.SetContent(area.Name + " (" + area.id + ")");
		}

		public void GoToArea()
		{
			if (this.area != null)
			{
				UI.ShowDebugScreen(false);
				// A session is ended only when one is playing or paused, so from any other state
				// the game goes straight to the delayed start.
				if (Game.state == GameState.Playing || Game.state == GameState.Paused)
				{
					Game.EndGame(BattleSessionEndType.Unknown, true, UISubType.None, false);
				}
				// The start call runs 0.2 seconds later and reads area.startingNodeId at that
				// point, after the optional EndGame has been called.
				Game.DelayedFunction(delegate ()
				{
					Game.StartGame(new StartGameParams(StartGameType.Adventure, this.area.startingNodeId, 0, StartGameEntryPoint.Main));
				}, 0.2f);
			}
		}

		public static void Populate(List<CmpDebugGotoArea> list, Transform parent, MapAreaDef[] mapAreas)
		{
			// Each entry's sibling index equals its array index, so the order on screen matches
			// mapAreas.
			for (int i = 0; i < mapAreas.Length; i++)
			{
				MapAreaDef mapAreaDef = mapAreas[i];
				CmpDebugGotoArea cmpDebugGotoArea = new CmpDebugGotoArea(parent, mapAreaDef);
				cmpDebugGotoArea.transform.SetSiblingIndex(i);
				list.Add(cmpDebugGotoArea);
			}
		}

		public void SetContent(string content)
		{
			this.label.text = content;
		}

		public void Destroy()
		{
			ObjectPooling.Despawn(this.obj, name);
		}
	}
}
