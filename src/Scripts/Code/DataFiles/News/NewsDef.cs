using System;

namespace CALNEVEL {
    [Serializable]
    public class NewsDef {
        public int id;
        public SerializableDateTime showTime;

        public bool Available() {
            return showTime.ToDateTime <= ServerManager.CurrentDateTime;
        }
    }
}
