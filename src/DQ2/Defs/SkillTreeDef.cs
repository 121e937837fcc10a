using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class SkillTreeDef
    {
        public int classDefId;
        public SkillTreeNodeDef[] nodes;

        private Dictionary<int, SkillTreeNodeDef> _nodeLookup;

        public void Initialize()
        {
            _nodeLookup = new Dictionary<int, SkillTreeNodeDef>();
            for (int i = 0; i < nodes.Length; i++)
            {
                _nodeLookup[nodes[i].skillDefId] = nodes[i];
            }

            for (int i = 0; i < nodes.Length; i++)
            {
                SkillTreeNodeDef node = nodes[i];
                List<SkillTreeNodeDef> children = new List<SkillTreeNodeDef>();
                for (int j = 0; j < nodes.Length; j++)
                {
                    if (nodes[j].parentSkillDefId == node.skillDefId)
                    {
                        children.Add(nodes[j]);
                    }
                }
                node.childSkills = children.ToArray();
            }
        }

        public SkillTreeNodeDef GetNodeDef(int skillDefId)
        {
            SkillTreeNodeDef def;
            _nodeLookup.TryGetValue(skillDefId, out def);
            return def;
        }
    }
}
