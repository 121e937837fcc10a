using System;

namespace CALNEVEL
{
    [Serializable]
    public class BonusEventDef
    {
        public BonusEventType type;
        public ServerTimeSpans timeSpans = new ServerTimeSpans();
    }
}
