using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class BonusEventsDataFile : BaseDataFile
    {
        public BonusEventDef[] bonusEvents;

        private Dictionary<BonusEventType, List<BonusEventDef>> _eventsByType;

        public void Init()
        {
            _eventsByType = new Dictionary<BonusEventType, List<BonusEventDef>>();
            for (int i = 0; i < bonusEvents.Length; i++)
            {
                BonusEventDef def = bonusEvents[i];
                List<BonusEventDef> list;
                if (!_eventsByType.TryGetValue(def.type, out list))
                {
                    list = new List<BonusEventDef>();
                    _eventsByType.Add(def.type, list);
                }
                list.Add(def);
            }
        }

        public bool BonusEventActive(BonusEventType type)
        {
            List<BonusEventDef> list;
            if (_eventsByType.TryGetValue(type, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].timeSpans.IsActive)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
