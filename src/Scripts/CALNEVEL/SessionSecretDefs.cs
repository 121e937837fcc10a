using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The secrets of a play session: each is made of the map's breakables, switches and triggers marked with its type,
	// and is complete once all of them were found during the session.
	public static class SessionSecretDefs
	{
		static Dictionary<SessionSecretType, int> _progress = new Dictionary<SessionSecretType, int>();
		static GameStats _progressOf;
		static Dictionary<SessionSecretType, int> _required;
		static MapNodesDef _requiredOf;

		static Dictionary<SessionSecretType, int> Progress
		{
			get
			{
				if (_progressOf != Game.currentStats)
				{
					_progressOf = Game.currentStats;
					_progress.Clear();
				}
				return _progress;
			}
		}

		static int GetRequiredCount(SessionSecretType type)
		{
			MapNodesDef map = Map.CurrentMap;
			if (_required == null || _requiredOf != map)
			{
				_requiredOf = map;
				_required = new Dictionary<SessionSecretType, int>();
				for (int i = 0; i < map.nodes.Count; i++)
				{
					List<NodeComponent> cmps = map.nodes[i].Components;
					for (int c = 0; c < cmps.Count; c++)
					{
						SessionSecretType secret = SessionSecretType.None;
						if (cmps[c] is BreakableNC)
						{
							secret = (SessionSecretType)(cmps[c] as BreakableNC).secretType;
						}
						else if (cmps[c] is SwitchNC)
						{
							secret = (cmps[c] as SwitchNC).secretType;
						}
						else if (cmps[c] is TriggerNC)
						{
							secret = (cmps[c] as TriggerNC).secretType;
						}
						if (secret != SessionSecretType.None)
						{
							int count;
							_required.TryGetValue(secret, out count);
							_required[secret] = count + 1;
						}
					}
				}
			}
			int required;
			_required.TryGetValue(type, out required);
			return required;
		}

		public static int GetProgress(SessionSecretType type)
		{
			int progress;
			Progress.TryGetValue(type, out progress);
			return progress;
		}

		public static bool IsComplete(SessionSecretType type)
		{
			int required = GetRequiredCount(type);
			return required > 0 && GetProgress(type) >= required;
		}

		public static void IncrementType(SecretBreakableType type, Transform source, Vector2 uiOffset)
		{
			IncrementType((SessionSecretType)type, source, uiOffset);
		}

		// one more piece of the secret found: show the count over it, and celebrate when the secret is complete
		public static void IncrementType(SessionSecretType type, Transform source, Vector2 uiOffset)
		{
			if (type == SessionSecretType.None || IsComplete(type))
			{
				return;
			}
			int progress = GetProgress(type) + 1;
			Progress[type] = progress;
			int required = GetRequiredCount(type);
			Vector3 labelPos = source.position + (Vector3)uiOffset;
			Game.CreateBuffLabel(labelPos, progress + "/" + required, UIInGameLabelType.Block);
			if (progress >= required)
			{
				Audio.PlaySound(SoundFXType.BattleSecretFound);
			}
		}
	}
}
