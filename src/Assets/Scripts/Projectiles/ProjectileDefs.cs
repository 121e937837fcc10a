using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	[CreateAssetMenu(fileName = "ProjectileDefs", menuName = "DQ2/Defs/ProjectileDefs")]
	public class ProjectileDefs : TinyData
	{
		public Projectile projectilePrefab;
		public ProjectileDef[] data;

		private Dictionary<ProjectileType, ProjectileDef> _projectileDefs;

		public ProjectileDef GetDef(ProjectileType type)
		{
			if (_projectileDefs == null)
			{
				OnEnable();
			}
			ProjectileDef def;
			_projectileDefs.TryGetValue(type, out def);
			return def;
		}

		private void OnEnable()
		{
			_projectileDefs = new Dictionary<ProjectileType, ProjectileDef>();
			if (data != null)
			{
				for (int i = 0; i < data.Length; i++)
				{
					if (!_projectileDefs.ContainsKey(data[i].type))
					{
						_projectileDefs.Add(data[i].type, data[i]);
					}
				}
			}
		}
	}
}
