using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class RydianDefDataFile : BaseDataFile
    {
        public RydianNodeDef[] nodes;
        public RydianTradeDef[] trades;

        private Dictionary<int, RydianNodeDef> _nodeLookup;
        private Dictionary<int, RydianTradeDef> _tradeLookup;

        public void Initialize()
        {
            _nodeLookup = new Dictionary<int, RydianNodeDef>();
            for (int i = 0; i < nodes.Length; i++)
            {
                _nodeLookup[nodes[i].id] = nodes[i];
            }

            _tradeLookup = new Dictionary<int, RydianTradeDef>();
            for (int i = 0; i < trades.Length; i++)
            {
                _tradeLookup[trades[i].id] = trades[i];
            }
        }

        public RydianNodeDef GetNodeDef(int id)
        {
            RydianNodeDef def;
            _nodeLookup.TryGetValue(id, out def);
            return def;
        }

        public RydianTradeDef GetTradeDef(int id)
        {
            RydianTradeDef def;
            _tradeLookup.TryGetValue(id, out def);
            return def;
        }
    }
}
